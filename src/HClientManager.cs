/*
 * Sends game requests to a single HTTP host. The CmdUp dictionary is serialised to JSON,
 * XXTEA-encrypted to Base64 and posted through HClientSender with a 5 second timeout; the reply is
 * then decrypted and parsed into CmdDown<T>. Init must run first, since it creates the sender
 * object. The Send overloads refuse to post when no player id is stored. The overloads that take a
 * MonoBehaviour route the reply through HDelegateReference, so the reply is dropped once that
 * owner is destroyed.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Xxtea;



public class HClientManager : Singleton<HClientManager> {

    private static string _host = "https://app.game-server.example";

    private HClientSender _sender;

    private string _xxteaKey = "XXTEA_KEY_PLACEHOLDER";

    public delegate void ClientCallHandler<T>(bool isSuccess, CmdDown<T> data);

    public HClientSender sender {
        get {
            return _sender;
        }
    }

    public void Init() {
        var go = new GameObject();
        _sender = go.AddComponent<HClientSender>();

        GameObject.DontDestroyOnLoad(go);
    }

    /// <summary>
    /// Same as Send with an owner, but without the player id check, so it also posts when no player
    /// id is stored.
    /// </summary>
    public void SendPublic<TDown>(string url, CmdUp msg, ClientCallHandler<TDown> handler, MonoBehaviour mono) {

        var hDelegateRef = HDelegateReference.Build<ClientCallHandler<TDown>>(handler, mono);

        _Send<TDown>(url, msg, (isSuccess, down) => {
            hDelegateRef.Call(isSuccess, down);
        });
    }

    public void Send<TDown>(string url, CmdUp msg, ClientCallHandler<TDown> handler, MonoBehaviour mono) {
        if (!string.IsNullOrEmpty(PlayerPrefsManager.PlayerID)) {

            var hDelegateRef = HDelegateReference.Build<ClientCallHandler<TDown>>(handler, mono);

            _Send<TDown>(url, msg, (isSuccess, down) => {
                hDelegateRef.Call(isSuccess, down);
            });
        }
        else {
            if(handler != null) {
                // Code -3 signals a missing player id. No request is made and the handler runs
                // synchronously, before Send returns.
                handler(false, new CmdDown<TDown> { code = -3, msg = "ERR_PLAYER_ID_EMPTY_ERROR" });
            }
        }
    }

    public void SendPublic<TDown>(string url, CmdUp msg, ClientCallHandler<TDown> handler) {
        _Send(url, msg, handler);
    }

    public void Send<TDown>(string url, CmdUp msg, ClientCallHandler<TDown> handler) {
        if (!string.IsNullOrEmpty(PlayerPrefsManager.PlayerID)) {
            _Send(url, msg, handler);
        }
        else {
            if (handler != null) {
                handler(false, new CmdDown<TDown> { code = -3, msg = "ERR_PLAYER_ID_EMPTY_ERROR" });
            }
        }
    }

    private void _Send<TDown>(string url, CmdUp msg, ClientCallHandler<TDown> handler) {
        string json = JsonMapper.ToJson(msg);

        json = XXTEAUtils.EncryptToBase64String(json, _xxteaKey);

        _sender.Send(new WWW(_host + url, Encoding.UTF8.GetBytes(json)), (WWW www) => {
            // HClientSender passes null on timeout or with no network. Both cases, like an HTTP
            // error, give the handler code -2.
            if (www != null && string.IsNullOrEmpty(www.error)) {
                bool isSuccess = false;
                CmdDown<TDown> down = null;
                // Any failure while decrypting or parsing gives code -1 and is reported to Bugly.
                // isSuccess true only means the body parsed, so callers must still check the
                // server's code.
                try {
                    string utf8Txt = www.text;
                    utf8Txt = XXTEAUtils.DecryptBase64StringToString(utf8Txt, _xxteaKey);
                    down = JsonMapper.ToObject<CmdDown<TDown>>(utf8Txt);
                    isSuccess = true;
                }
                catch (Exception e) {
                    down = new CmdDown<TDown> { code = -1, msg = "ERR_NET_DESCRYPT_ERROR" };
                    isSuccess = false;

                    BuglyAgent.ReportException("WWWDeserializeError", e.Message, e.StackTrace);
                }

                if (handler != null) {
                    handler(isSuccess, down);
                }
            }
            else {
                if (handler != null) {
                    handler(false, new CmdDown<TDown> { code = -2, msg = "ERR_NET_STATUS_ERROR" });
                }
            }
        }, 5f);
    }
}

/// <summary>
/// Every request carries the client version, added in the constructor, so callers add only their
/// own fields; adding an existing key again throws.
/// </summary>
public class CmdUp : Dictionary<string, object> {
    public CmdUp() {
        Add("client_version", SDKUnityCore.instance.VersionName());
    }
}
/// <summary>
/// Callers treat code 0 as success. The codes -1, -2 and -3 are produced locally by HClientManager,
/// not by the server.
/// </summary>
public class CmdDown<T> {
    public int code;
    public string msg;
    public T data;
}
