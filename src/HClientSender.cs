/*
 * Runs WWW requests as coroutines and enforces a deadline on each. Send records the request with
 * its deadline, the coroutine passes the finished WWW to onComplete, and Update checks the list
 * every half second, passing null for requests past their deadline. The isComplete flag on each
 * request makes onComplete run at most once, whichever path reaches it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class HClientSender : MonoBehaviour {

    public const float CHECK_INTERVAL = 0.5f;
    public const float RETRY_TIMEOUT = 10f;

    public int maxRetryTimes;

    private float _time;

    private class HRequest {
        public WWW www;
        public float timeoutTime;
        public bool isComplete;
        public Action<WWW> onComplete;
    }

    private List<HRequest> _requests = new List<HRequest>();

    public void Send(WWW www, Action<WWW> onComplete, float timeout = 5f) {
        // With no network the callback gets null at once and nothing is queued.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            if (onComplete != null)
                onComplete(null);
            return;
        }

        HRequest req = new HRequest();
        req.www = www;
        req.timeoutTime = timeout + Time.time;
        req.isComplete = false;
        req.onComplete = onComplete;


        _requests.Add(req);

        StartCoroutine(_Send(req));
    }


    private IEnumerator _Send(HRequest req) {
        while (!req.www.isDone) {
            yield return req.www;
        }

        if (!req.isComplete) {
            req.isComplete = true;

            req.onComplete(req.www);
        }

        // The WWW is disposed even after a timeout, once the download ends; onComplete has already
        // received null by then.
        req.www.Dispose();
    }

    void Update() {
        this._time += Time.deltaTime;
        // Subtracting rather than zeroing keeps the checks on a steady half-second beat, so a
        // deadline can be overrun by up to about that much before it fires.
        if (this._time > CHECK_INTERVAL) {
            this._time -= CHECK_INTERVAL;
            if (this._requests.Count > 0) {
                this._CheckTimeout();
            }
        }
    }


    private void _CheckTimeout() {
        var now = Time.time;

        // Walks backwards so RemoveAt does not skip entries; requests that finished through the
        // coroutine are pruned here too.
        for (int i = _requests.Count - 1; i >= 0; --i) {
            if (_requests[i].isComplete) {
                _requests.RemoveAt(i);
                continue;
            }

            if (now > _requests[i].timeoutTime) {
                _requests[i].isComplete = true;
                _requests[i].onComplete(null);
                _requests.RemoveAt(i);
            }
        }
    }
}
