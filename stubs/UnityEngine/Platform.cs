// Part of the stand-in for the Unity engine: the platform services. Stands in for Unity Analytics (each
// event is logged as "[analytics] <event> key=value ...") and for the Android OS reached through
// AndroidJavaClass/AndroidJavaObject: the calls are kept on the objects, and startActivity logs the intent
// as "[android] startActivity action=... data=... type=... extras={...}". Nothing is sent or opened.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>
        /// Nothing is sent and the result is always Ok, where Unity Analytics can return other
        /// AnalyticsResult values such as NotInitialized.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            StringBuilder line = new StringBuilder("[analytics] " + customEventName);
            if (eventData != null)
                foreach (KeyValuePair<string, object> pair in eventData)
                    line.Append(' ').Append(pair.Key).Append('=').Append(pair.Value == null ? "null" : Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            Host.Write(line.ToString());
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            Dictionary<string, object> data = new Dictionary<string, object> { { "productId", productId }, { "amount", amount }, { "currency", currency } };
            if (receiptPurchaseData != null)
                data.Add("receipt", receiptPurchaseData);
            if (signature != null)
                data.Add("signature", signature);
            return CustomEvent("Transaction", data);
        }
    }
}

namespace UnityEngine
{
    // A Java object or class of the Android stand-in. setX(v) keeps v as "x", putExtra(k, v) adds an extra;
    // statics: Uri.parse, Intent.createChooser, Intent.ACTION_*/EXTRA_* and UnityPlayer.currentActivity.
    public class AndroidJavaObject
    {
        readonly string className;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly List<string> extras = new List<string>();

        /// <summary>
        /// The constructor arguments are ignored, unlike Unity, which passes them on to the Java
        /// constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args) { Call<AndroidJavaObject>(methodName, args); }

        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "startActivity")
            {
                Host.Write("[android] startActivity " + ((AndroidJavaObject)args[0]).Describe());
                return default(T);
            }
            if (methodName == "putExtra")
                extras.Add(args[0] + "=" + args[1]);
            else if (methodName.StartsWith("set") && args.Length == 1)
                values[methodName.Substring(3).ToLowerInvariant()] = args[0];
            else
                throw new NotSupportedException("Android stand-in: " + className + "." + methodName);
            return (T)(object)this;
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            AndroidJavaObject made = new AndroidJavaObject(className);
            if (methodName == "parse")
                made.values["uri"] = args[0];
            else if (methodName == "createChooser")
            {
                made.values["intent"] = args[0];
                made.values["title"] = args[1];
            }
            else
                throw new NotSupportedException("Android stand-in: " + className + "." + methodName);
            return (T)(object)made;
        }

        public T GetStatic<T>(string fieldName)
        {
            if (fieldName == "currentActivity")
                return (T)(object)new AndroidJavaObject("android.app.Activity");
            if (fieldName.StartsWith("ACTION_"))
                return (T)(object)("android.intent.action." + fieldName.Substring(7));
            if (fieldName.StartsWith("EXTRA_"))
                return (T)(object)("android.intent.extra." + fieldName.Substring(6));
            throw new NotSupportedException("Android stand-in: " + className + "." + fieldName);
        }

        object Value(string key)
        {
            values.TryGetValue(key, out object value);
            return value;
        }

        // A Uri reads as its text.
        public override string ToString() { return values.ContainsKey("uri") ? (string)values["uri"] : className; }

        string Describe()
        {
            if (Value("intent") is AndroidJavaObject wrapped)
                return wrapped.Describe() + " title=" + Value("title");
            return "action=" + Value("action") + " data=" + Value("data") + " type=" + Value("type") + " extras={" + string.Join(", ", extras) + "}";
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
