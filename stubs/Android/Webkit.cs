// Stand-in for Mono.Android's Android.Webkit: only the members the Android head calls. The web view
// fetches its page and keeps it as text; of JavaScript it knows what the head's pages use: a script
// that defines "function NAME(ARG){OBJECT.METHOD(ARG);}", whose OBJECT is a Java object added with
// AddJavascriptInterface and METHOD one of its [Export] methods. The phone calls such a function
// for the page (CallFunction), as the page's own script would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Host;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }

    public class MimeTypeMap : Java.Lang.Object
    {
        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        static readonly Dictionary<string, string> Types = new Dictionary<string, string>
        {
            ["txt"] = "text/plain", ["html"] = "text/html", ["htm"] = "text/html", ["pdf"] = "application/pdf",
            ["png"] = "image/png", ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["gif"] = "image/gif",
            ["zip"] = "application/zip", ["json"] = "application/json", ["xml"] = "text/xml", ["csv"] = "text/csv",
            ["doc"] = "application/msword", ["mp3"] = "audio/mpeg", ["mp4"] = "video/mp4"
        };

        public string GetMimeTypeFromExtension(string extension) =>
            Types.TryGetValue((extension ?? "").TrimStart('.').ToLowerInvariant(), out string type) ? type : null;
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public interface IValueCallback { }

    public class WebView : Views.View
    {
        readonly Dictionary<string, object> Interfaces = new Dictionary<string, object>();
        readonly Dictionary<string, (string Argument, string Target, string Method)> Functions = new Dictionary<string, (string, string, string)>();
        WebViewClient Client = new WebViewClient();

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        /// <summary>The page as the phone shows it: its text without markup.</summary>
        public string PageText { get; private set; } = "";

        public WebView(Context context) { }

        public void SetWebViewClient(WebViewClient client) => Client = client;

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => Interfaces[interfaceName] = obj;

        public void RemoveJavascriptInterface(string interfaceName) => Interfaces.Remove(interfaceName);

        public void LoadUrl(string url)
        {
            Url = url;
            Task.Run(async () =>
            {
                string html = await Fetch(url);
                Phone.Post(() =>
                {
                    PageText = TextOf(html);
                    Client.OnPageFinished(this, url);
                });
            });
        }

        /// <summary>The page at url, or a line saying it is not available.</summary>
        public static async Task<string> Fetch(string url)
        {
            try { using (var http = new HttpClient()) return await http.GetStringAsync(url); }
            catch (Exception e) { return "Web page not available: " + e.Message; }
        }

        /// <summary>A page's text as the phone shows it: without markup, spaces folded.</summary>
        public static string TextOf(string html) => Regex.Replace(Regex.Replace(html ?? "", "<[^>]+>", " "), @"\s+", " ").Trim();

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            if (!Settings.JavaScriptEnabled)
                return;
            foreach (Match m in Regex.Matches(script, @"function\s+(\w+)\s*\(\s*(\w+)\s*\)\s*\{\s*(\w+)\.(\w+)\(\s*(\w+)\s*\)\s*;?\s*\}"))
                Functions[m.Groups[1].Value] = (m.Groups[2].Value, m.Groups[3].Value, m.Groups[4].Value);
        }

        /// <summary>The page's script calls one of the functions evaluated into it, with a string; false when it has none of that name.</summary>
        public bool CallFunction(string name, string argument)
        {
            if (!Functions.TryGetValue(name, out var function) || !Interfaces.TryGetValue(function.Target, out object target))
                return false;
            var method = target.GetType().GetMethods().First(m => m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == function.Method
                && m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null);
            method.Invoke(target, new object[] { argument });
            return true;
        }
    }
}
