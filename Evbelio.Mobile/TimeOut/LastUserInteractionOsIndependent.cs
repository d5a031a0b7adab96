/*
 * Reads the last user interaction time from the platform ITimeOutCheck service, resolved through
 * DependencyService on every call.
 */
using System;
using Xamarin.Forms;

namespace Evbelio.Mobile.TimeOut
{
    public class LastUserInteractionOsIndependent
    {
        public static DateTime GetLastUserInteractionDateTime()
        {
            return DependencyService.Get<ITimeOutCheck>().LastUserInteractionDateTime;
        }
    }
}
