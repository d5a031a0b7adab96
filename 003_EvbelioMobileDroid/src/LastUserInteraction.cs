using System;
using Evbelio.Mobile.Constants;

namespace Evbelio.Mobile.Droid
{
    public class LastUserInteraction : ITimeOutCheck
    {
        public DateTime LastUserInteractionDateTime => MainActivity.LastUserInteraction;
    }
}
