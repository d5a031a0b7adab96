/*
 * Reports to shared code the time of the last user touch or key event, which MainActivity updates
 * in OnUserInteraction, for idle time-out checks.
 */
using System;
using Evbelio.Mobile.Constants;

[assembly: Xamarin.Forms.Dependency(typeof(Evbelio.Mobile.Droid.LastUserInteraction))]
namespace Evbelio.Mobile.Droid
{
    public class LastUserInteraction : ITimeOutCheck
    {
        public DateTime LastUserInteractionDateTime => MainActivity.LastUserInteraction;
    }
}
