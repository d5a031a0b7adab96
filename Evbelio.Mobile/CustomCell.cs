/*
 * A list cell that keeps the messages page it belongs to and exposes two context-action commands.
 * Each command takes the item from the tapped MenuItem's CommandParameter and awaits an alert on
 * that page showing the item's subject.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Evbelio.Mobile
{
    public class CustomCell : ViewCell
    {
        /// <summary>
        /// Set only by the constructor; alerts are shown through this page.
        /// </summary>
        MessagesPage MainParent { get; set; }
        public System.Windows.Input.ICommand MoreCommand { get; protected set; }
        public System.Windows.Input.ICommand DeleteCommand { get; protected set; }

        public CustomCell(MessagesPage parent)
        {
            this.MainParent = parent;

            // The command receives the MenuItem itself, so any other parameter makes the cast
            // throw.
            MoreCommand = new Command<object>(async (e) =>
            {
                var evbelioObj = ((MenuItem)e).CommandParameter;
                await this.MainParent.DisplayAlert("More Context Action", ((EvbelioMsgItem)evbelioObj).Subject + " more context action", "OK");
            });

            DeleteCommand = new Command<object>(async (e) =>
            {
                var evbelioObj = ((MenuItem)e).CommandParameter;
                await this.MainParent.DisplayAlert("More Context Action", ((EvbelioMsgItem)evbelioObj).Subject + " more context action", "OK");
            });
        }

        public void OnMore(object sender, EventArgs e)
        {
 
        }
    }
}
