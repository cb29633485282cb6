// Stand-in of the phone's native (Java) side: ads, WeChat sign-in and share, device and withdrawal
// info. It receives NativeHelper's calls through the engine stand-in's Android bridge and answers
// the way the Java side does, by a message to the object NativeHelperCallBack. Banners and
// interstitials are only logged. The values it answers with are settings.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NativeSide
{
    public static class Phone
    {
        const string Receiver = "NativeHelperCallBack";
        public static string WeChatCode = "wx-code-061a7Z";
        public static string AdSpaceId = "945872301";
        public static string DeviceInfo = "{\"imei\":\"861234050012345\",\"mac\":\"02:00:00:00:00:00\",\"oaid\":\"6f1c2a9e-0b3d-4e8f-9a21-5c7d3e4b2a10\",\"andriodId\":\"9774d56d682e549c\"}";
        public static string SystemInfo = "Android 13; Pixel 6";
        /// <summary>Every call received, as "Method(arg, ...)".</summary>
        public static readonly List<string> Calls = new List<string>();

        public static void Install()
        {
            AndroidBridge.Java = Receive;
        }

        static object Receive(string javaObject, string method, object[] args)
        {
            string call = method + "(" + string.Join(", ", args) + ")";
            lock (Calls)
                Calls.Add(call);
            Console.WriteLine("[native] " + call);
            switch (method)
            {
                case "OnWeChatLogin":
                    AndroidBridge.UnitySendMessage(Receiver, "getWeChatCodeCallBack", WeChatCode);
                    break;
                case "OnReportDeviceInfo":
                case "OnGetDeviceInfo":
                    AndroidBridge.UnitySendMessage(Receiver, "getDeviceInfoCallBack", DeviceInfo);
                    break;
                case "OnGetTixianInfo":
                    AndroidBridge.UnitySendMessage(Receiver, "OnTixianCallBack", SystemInfo);
                    break;
                case "OnShowRewardVideo":
                    Console.WriteLine("[native] reward video " + AdSpaceId + " played and closed");
                    AndroidBridge.UnitySendMessage(Receiver, "showVideoCallBack", AdSpaceId);
                    break;
                case "OnWechatShare":
                    AndroidBridge.UnitySendMessage(Receiver, "shareToChatCallBack", "");
                    break;
            }
            return null;
        }
    }
}
