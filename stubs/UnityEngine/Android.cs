// Stand-in for the Unity engine (UnityEngine): AndroidJavaClass, AndroidJavaObject over a plain stand-in device (Intent, Uri, the current activity and its package manager).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        // The stand-in device (not Unity API): its installed packages are the start's setting, a
        // comma-separated list; the activities it started are read by tests.
        public const string PackagesVariable = "INSTALLED_PACKAGES";
        public static readonly List<AndroidJavaObject> StartedActivities = new List<AndroidJavaObject>();

        static AndroidJavaObject currentActivity;

        static AndroidJavaObject()
        {
            Engine.Resetting += () => { StartedActivities.Clear(); currentActivity = null; };
        }

        readonly string className;
        string action, type, value, package;
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            if (className == "android.content.Intent" && args.Length > 0) action = (string)args[0];
        }

        public void Call(string methodName, params object[] args) => Invoke(methodName, args);
        public T Call<T>(string methodName, params object[] args) => (T)Invoke(methodName, args);

        object Invoke(string methodName, object[] args)
        {
            switch (className + "." + methodName)
            {
                case "android.content.Intent.setAction": action = (string)args[0]; return this;
                case "android.content.Intent.setType": type = (string)args[0]; return this;
                case "android.content.Intent.putExtra": extras[(string)args[0]] = args[1]; return this;
                case "android.content.Intent.getAction": return action;
                case "android.content.Intent.getType": return type;
                case "android.content.Intent.getPackage": return package;
                case "android.content.Intent.getStringExtra": return extras.TryGetValue((string)args[0], out object s) ? s as string : null;
                case "android.content.Intent.getParcelableExtra": return extras.TryGetValue((string)args[0], out object p) ? p as AndroidJavaObject : null;
                case "android.net.Uri.toString": return value;
                case "android.app.Activity.getPackageManager": return new AndroidJavaObject("android.content.pm.PackageManager");
                // Nothing is launched: the intent is only added to StartedActivities and logged,
                // where Android would start the matching activity.
                case "android.app.Activity.startActivity":
                    var intent = (AndroidJavaObject)args[0];
                    StartedActivities.Add(intent);
                    Engine.Log("[android] startActivity " + intent);
                    return null;
                case "android.content.pm.PackageManager.getLaunchIntentForPackage":
                    // Android answers null for a package that is not installed.
                    var installed = (Environment.GetEnvironmentVariable(PackagesVariable) ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    if (!installed.Contains((string)args[0])) return null;
                    return new AndroidJavaObject("android.content.Intent", "android.intent.action.MAIN") { package = (string)args[0] };
            }
            // Methods not listed here throw a plain Exception carrying the Java error text, where
            // Unity raises an AndroidJavaException from the Java side.
            throw new Exception("java.lang.NoSuchMethodError: no method " + methodName + " in " + className);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className + "." + methodName == "android.net.Uri.parse")
                return (T)(object)new AndroidJavaObject("android.net.Uri") { value = (string)args[0] };
            throw new Exception("java.lang.NoSuchMethodError: no static method " + methodName + " in " + className);
        }

        public T GetStatic<T>(string fieldName)
        {
            switch (className + "." + fieldName)
            {
                case "android.content.Intent.ACTION_SEND": return (T)(object)"android.intent.action.SEND";
                case "android.content.Intent.EXTRA_STREAM": return (T)(object)"android.intent.extra.STREAM";
                case "android.content.Intent.EXTRA_TEXT": return (T)(object)"android.intent.extra.TEXT";
                case "android.content.Intent.EXTRA_SUBJECT": return (T)(object)"android.intent.extra.SUBJECT";
                case "com.unity3d.player.UnityPlayer.currentActivity":
                    return (T)(object)(currentActivity ?? (currentActivity = new AndroidJavaObject("android.app.Activity")));
            }
            throw new Exception("java.lang.NoSuchFieldError: no static field " + fieldName + " in " + className);
        }

        public override string ToString()
        {
            if (className == "android.net.Uri") return value;
            if (className != "android.content.Intent") return className;
            return "Intent { act=" + action + (type != null ? " typ=" + type : "") + (package != null ? " pkg=" + package : "") +
                   (extras.Count > 0 ? " extras={" + string.Join(", ", extras.Select(e => e.Key + "=" + e.Value)) + "}" : "") + " }";
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
