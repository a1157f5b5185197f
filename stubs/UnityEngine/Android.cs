// Stand-in for UnityEngine's Android bridge (Unity engine): AndroidJavaObject/AndroidJavaClass answering as the phone's Java side.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    // Answers what the project asks the activity: the network type (STANDIN_NET_TYPE, default 2 =
    // Wi-Fi), enough free space, WeChat installed and a WeChat login code; the last two come back a
    // frame later as SendMessage to the object "UserInfoController". A network change (the "net"
    // command) is reported to "NativeDataController" the same way. Every call is recorded.
    public class AndroidJavaObject : IDisposable
    {
        // "className.method(arg, ...)" for each call, oldest first.
        public static readonly List<string> Calls = new List<string>();
        static int loginCount;

        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
            // a device action (copy, dial, settings...): on the log, so a run can see it
            Debug.Log("Android: " + methodName + "(" + string.Join(", ", args ?? new object[0]) + ")");
            switch (methodName)
            {
                case "isWXAppInstalled":
                    Answer("receiveWXCode", "INSTALL");
                    break;
                case "loginByWeChat":
                    Answer("receiveWXCode", "standin-code-" + Interlocked.Increment(ref loginCount));
                    break;
            }
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            Record(methodName, args);
            object result = null;
            switch (methodName)
            {
                case "getNetworkType":
                    result = int.TryParse(Environment.GetEnvironmentVariable("STANDIN_NET_TYPE"), out int net) ? net : 2;
                    break;
                case "hasEnoughMemory":
                    result = true;
                    break;
                case "getWindow":
                    result = new AndroidJavaObject("android.view.Window");
                    break;
            }
            return result is ReturnType r ? r : default;
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            object result = fieldName == "currentActivity" ? new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity") : null;
            return result is FieldType r ? r : default;
        }

        public void Dispose() { }

        void Record(string methodName, object[] args)
        {
            string line = className + "." + methodName + "(" + string.Join(", ", args ?? new object[0]) + ")";
            lock (Calls) Calls.Add(line);
        }

        /// <summary>
        /// The phone's network changes to a type (0 none, 1 or 3 carrier data, 2 Wi-Fi): getNetworkType
        /// answers it from now on and the Java side reports it to the object "NativeDataController".
        /// </summary>
        public static void ChangeNetwork(string type)
        {
            Environment.SetEnvironmentVariable("STANDIN_NET_TYPE", type);
            Answer("receiveNativeNetWorkState", type, "NativeDataController");
        }

        // Like UnitySendMessage from Java: delivered on the main thread at the next frame.
        static void Answer(string method, string arg, string objectName = "UserInfoController")
        {
            FrameLoop.Post(() =>
            {
                var target = GameObject.Find(objectName);
                if (target == null) Debug.LogWarning("Android: no object " + objectName + " for " + method + "(" + arg + ")");
                else target.SendMessage(method, arg);
            });
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Android
{
    // Only the namespace is imported by the project; nothing in it is used.
    public struct Permission { }
}
