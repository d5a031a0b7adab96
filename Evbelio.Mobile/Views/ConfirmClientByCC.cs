/*
 * A Xamarin.Forms view that carries a bindable Uri string and holds one callback at a time: a
 * caller registers an action, InvokeAction passes data to it, and Cleanup drops it.
 */
using System;
using Xamarin.Forms;

namespace Evbelio.Mobile.Views
{
    public class ConfirmClientByCC : View
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            propertyName: "Uri", 
            returnType: typeof(string), 
            declaringType: typeof(ConfirmClientByCC));

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        /// <summary>
        /// Registering again replaces the earlier callback rather than adding a second one.
        /// </summary>
        private Action<string> action;
        public void RegisterAction(Action<string> callback)
        {
            this.action = callback;
        }

        public void Cleanup()
        {
            this.action = null;
        }

        public void InvokeAction(string data)
        {
            // Null data, or no callback registered yet or since Cleanup, is ignored, so such calls
            // do nothing.
            if (this.action == null || data == null)
                return;

            this.action.Invoke(data);
        }
    }
}
