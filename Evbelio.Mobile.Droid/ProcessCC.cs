/*
 * Android renderer that shows a ConfirmClientByCC in a JavaScript-enabled WebView loading the
 * element's Uri. After every page load it injects an invokeCSharpAction function that forwards its
 * argument to the object registered as "jsBridge". When the element changes, the old bridge is
 * removed and the old element cleaned up before a new bridge is added and the new page loaded.
 */
using Android.Content;
using Android.Webkit;
using Evbelio.Mobile.Droid;
using Evbelio.Mobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ConfirmClientByCC), typeof(ProcessCC))]
namespace Evbelio.Mobile.Droid
{
    /// <summary>
    /// Shows a ConfirmClientByCC in an Android WebView: the page's invokeCSharpAction(data) reaches
    /// the view's registered action through the "jsBridge" JsBridge.
    /// </summary>
    public class ProcessCC : ViewRenderer<ConfirmClientByCC, Android.Webkit.WebView>
    {
        /// <summary>
        /// The name jsBridge here must match the interface name used when the bridge is added and
        /// removed below.
        /// </summary>
        const string JavascriptFunction = "function invokeCSharpAction(data){jsBridge.invokeAction(data);}";

        public ProcessCC(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ConfirmClientByCC> e)
        {
            base.OnElementChanged(e);

            // The WebView is built once, and later element changes reuse it.
            if (Control == null)
            {
                var webView = new Android.Webkit.WebView(Context);
                webView.Settings.JavaScriptEnabled = true;
                // The "javascript: " prefix is added here, so the constant holds only the bare
                // function.
                webView.SetWebViewClient(new JavascriptWebViewClient("javascript: " + JavascriptFunction));
                SetNativeControl(webView);
            }
            if (e.OldElement != null)
            {
                Control.RemoveJavascriptInterface("jsBridge");
                e.OldElement.Cleanup();
            }
            if (e.NewElement != null)
            {
                Control.AddJavascriptInterface(new JsBridge(this), "jsBridge");
                Control.LoadUrl(Element.Uri);
            }
        }

        class JavascriptWebViewClient : WebViewClient
        {
            readonly string Javascript;

            public JavascriptWebViewClient(string javascript)
            {
                Javascript = javascript;
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                base.OnPageFinished(view, url);
                // This runs on every finished load, so each page the view navigates to gets the
                // function again; the null callback discards the result.
                view.EvaluateJavascript(Javascript, null);
            }
        }
    }
}
