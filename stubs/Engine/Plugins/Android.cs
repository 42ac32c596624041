// Stands in for Unity's Java bridge (AndroidJavaClass/AndroidJavaObject) and the Android device with its sign-in, ad and analytics SDKs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    /// <summary>A Java object of the device stand-in; calls on it go to AndroidDevice.</summary>
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string _className;

        /// <summary>
        /// No Java instance is created here. Unity's public AndroidJavaObject constructor builds a
        /// new Java object from the given arguments, but this one is internal.
        /// </summary>
        internal AndroidJavaObject(string className, bool isClass)
        {
            if (!AndroidDevice.HasClass(className)) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            _className = className;
        }

        public void Call(string methodName, params object[] args) { AndroidDevice.Call(_className, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return (T)AndroidDevice.Call(_className, methodName, args); }
        public void CallStatic(string methodName, params object[] args) { AndroidDevice.Call(_className, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return (T)AndroidDevice.Call(_className, methodName, args); }
        /// <summary>
        /// A static field read goes through the same switch as a method call with no arguments, so
        /// only names listed there answer. Unity reads the Java field itself.
        /// </summary>
        public T GetStatic<T>(string fieldName) { return (T)AndroidDevice.Call(_className, fieldName, new object[0]); }
        /// <summary>
        /// Dispose does nothing in this stub, while in Unity it releases the object's reference on
        /// the Java side.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }

    /// <summary>
    /// The phone: the Unity activity and the bridge singletons answer at once where Java returns a value;
    /// answers the SDKs send later reach the callback object's HandleCallbacks one frame later, as JSON
    /// with the msgID the game gave.
    /// </summary>
    static class AndroidDevice
    {
        const string UnityPlayer = "com.unity3d.player.UnityPlayer", Activity = "com.unity3d.player.UnityPlayerActivity";
        const string Phone = "com.velnovan.bridge.PhoneManager", Ads = "com.velnovan.bridge.IDSAdManager";
        const string CallbackObject = "HUnityCallbacks", CallbackMethod = "HandleCallbacks";
        static bool _certified;

        static AndroidDevice() { PlayerLoop.OnReset += () => _certified = false; }

        internal static bool HasClass(string name) { return name == UnityPlayer || name == Activity || name == Phone || name == Ads; }

        static bool Online { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

        static string DeviceId
        {
            get
            {
                // One install: its own data folder.
                var hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName + "/" + Application.persistentDataPath));
                return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
            }
        }

        internal static object Call(string cls, string method, object[] a)
        {
            string S(int i) { return a != null && a.Length > i ? Convert.ToString(a[i]) : ""; }
            switch (cls + "." + method)
            {
                case UnityPlayer + ".currentActivity": return new AndroidJavaObject(Activity, false);
                case Phone + ".GetInstance": return new AndroidJavaObject(Phone, false);
                case Ads + ".GetInstance": return new AndroidJavaObject(Ads, false);

                case Activity + ".GetChannelID": return "android";
                case Activity + ".HideSplash": return null;
                case Activity + ".DLogUp":
                    Debug.Log("DLog " + string.Join(" | ", a.Select(x => Convert.ToString(x))));
                    return null;
                case Activity + ".InitSDK":
                    // A channel account id is a number, the player's uid on the game server.
                    return Answer(S(0), "OK", "ID", "1" + string.Concat(DeviceId.Select(c => (char)('0' + Convert.ToInt32(c.ToString(), 16) % 10))).Substring(0, 11));
                case Activity + ".LoginWX":
                    return Answer(S(0), "OK", "WXOPID", "guest_" + DeviceId, "WXNICK", "Guest", "WXICON", "");
                case Activity + ".ShowProtocolView":
                case Activity + ".PullChannelCertPanel":
                case Activity + ".ShowExit":
                    Debug.Log("Device " + method + ": confirmed");
                    return Answer(S(0), "OK");
                case Activity + ".VerifyID":
                    bool valid = S(1).Trim().Length > 0 && (S(2).Length == 15 || S(2).Length == 18);
                    _certified |= valid;
                    return valid ? Answer(S(0), "OK") : Answer(S(0), "Error", "REASON", "Invalid ID");
                case Activity + ".GetChannelCertInfo":
                    return Answer(S(0), "OK", "DATA", _certified ? "1" : "-1");

                case Phone + ".GetDeviceID": return DeviceId;
                case Phone + ".getCurrentNetType": return Online ? "WIFI" : "NONE";
                case Phone + ".getPhoneIp": return Online ? "127.0.0.1" : "";
                case Phone + ".getIMEI": return string.Concat(DeviceId.Select(c => (char)('0' + Convert.ToInt32(c.ToString(), 16) % 10))).Substring(0, 15);
                case Phone + ".getSystemModel": return "Desktop";
                case Phone + ".getSystemVersion": return Environment.OSVersion.VersionString;
                case Phone + ".getVersionCode": return 1;
                case Phone + ".getVersionName": return Application.version;

                case Ads + ".Init":
                case Ads + ".mLoadCSJAdVertical":
                    return null;
                case Ads + ".IsReady": return true;
                case Ads + ".mShowCSJAd":
                    Debug.Log("Video ad " + S(1) + " played to the end");
                    return Answer(S(0), "OK");
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + cls + "." + method);
        }

        /// <summary>Sends {"msgID", "STATUS", extra key/value pairs} to the callback object next frame.</summary>
        static object Answer(string msgID, string status, params string[] pairs)
        {
            var data = new Dictionary<string, string> { { "msgID", msgID }, { "STATUS", status } };
            for (int i = 0; i + 1 < pairs.Length; i += 2) data[pairs[i]] = pairs[i + 1];
            var json = JsonConvert.SerializeObject(data);
            PlayerLoop.NextFrame(() =>
            {
                var go = GameObject.Find(CallbackObject);
                if (go != null) go.SendMessage(CallbackMethod, json);
                else Debug.LogWarning("Device answer dropped, no " + CallbackObject + ": " + json);
            });
            return null;
        }
    }
}
