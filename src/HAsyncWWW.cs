/*
 * Runs a callback once a WWW request finishes by placing this component on its own persistent
 * GameObject. The component's coroutine waits for the request, calls back, disposes the request
 * and destroys the object. The static wwws list holds each request still being waited on.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


public class HAsyncWWW : MonoBehaviour {
    WWW www;
    Action<WWW> callback;

    IEnumerator Start() {

        // Start runs after WhenDone has set www and callback, because Unity calls it later than
        // AddComponent returns.
        _wwws.Add(www);

        while (!www.isDone) {
            yield return www;
        }

        callback(www);

        www.Dispose();

        Destroy(gameObject);
    }

    void OnDestroy() {
        // Removal happens on destroy rather than after the callback, so the list is also cleared
        // when the object is destroyed early.
        _wwws.Remove(www);
    }

    public static WWW WhenDone(WWW www, Action<WWW> callback) {
        if (www == null) {
            throw new ArgumentException("Parameter 'www' must not be null.");
        }
        if (callback == null) {
            throw new ArgumentException("Parameter 'callback' must not be null.");
        }

        GameObject gObj = new GameObject();
        HAsyncWWW async = gObj.AddComponent<HAsyncWWW>();

        // Kept across scene loads so a pending request still reaches its callback.
        DontDestroyOnLoad(gObj);

        async.www = www;
        async.callback = callback;

        return www;
    }

    public static WWW WhenDone(string url, Action<WWW> callback) {
        return WhenDone(new WWW(url), callback);
    }

    private static List<WWW> _wwws = new List<WWW>();
    public static List<WWW> wwws {
        get {
            return _wwws;
        }
    }
}
