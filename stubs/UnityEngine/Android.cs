// Stand-in of the Unity engine's Android bridge (AndroidJavaClass, AndroidJavaObject) and of the
// Java side's UnitySendMessage. There is no Java here: each call is handed to AndroidBridge.Java,
// which the native side's stand-in sets; a message back reaches the named object's method on the
// main thread.
using System;

namespace UnityEngine
{
    public static class AndroidBridge
    {
        /// <summary>Receives (Java object, method, arguments) and gives the Java result.</summary>
        public static Func<string, string, object[], object> Java;

        /// <summary>As the Java side's UnityPlayer.UnitySendMessage(object, method, message).</summary>
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            Engine.Post(() =>
            {
                GameObject go = GameObject.Find(objectName);
                if (go == null)
                    Debug.LogError("UnitySendMessage: object " + objectName + " not found!");
                else
                    go.SendMessage(methodName, message);
            });
        }

        internal static object Call(string javaObject, string method, object[] args)
        {
            if (Java == null)
            {
                Debug.LogError("AndroidJavaObject: no Java side for " + javaObject + "." + method);
                return null;
            }
            return Java(javaObject, method, args);
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly string javaName;

        public AndroidJavaObject(string className, params object[] args) { javaName = className; }

        public void Call(string methodName, params object[] args) { AndroidBridge.Call(javaName, methodName, args); }

        /// <summary>A static field holding a Java object (e.g. UnityPlayer.currentActivity).</summary>
        public FieldType GetStatic<FieldType>(string fieldName) where FieldType : AndroidJavaObject
        {
            return (FieldType)new AndroidJavaObject(javaName + "." + fieldName);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
