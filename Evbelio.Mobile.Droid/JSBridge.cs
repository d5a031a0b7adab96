/*
 * Exposes an invokeAction function to JavaScript running in a WebView and forwards its string
 * argument to the element of the ProcessCC renderer that created the bridge.
 */
using Android.Webkit;
using Java.Interop;
using System;

namespace Evbelio.Mobile.Droid
{
    public class JsBridge : Java.Lang.Object
    {
        /// <summary>
        /// A weak reference stops the bridge, which the WebView holds, from keeping the renderer
        /// alive; calls that arrive after the renderer is collected are dropped.
        /// </summary>
        readonly WeakReference<ProcessCC> ProcessCCRenderer;

        public JsBridge(ProcessCC procRenderer)
        {
            ProcessCCRenderer = new WeakReference<ProcessCC>(procRenderer);
        }

        /// <summary>
        /// Both attributes are needed: JavascriptInterface allows script to call the method, and
        /// Export gives it the Java name that script uses.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export("invokeAction")]
        public void InvokeAction(string data)
        {
            if (ProcessCCRenderer != null && ProcessCCRenderer.TryGetTarget(out var hybridRenderer))
            {
                hybridRenderer.Element.InvokeAction(data);
            }
        }
    }
}
