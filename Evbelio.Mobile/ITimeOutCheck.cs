/*
 * Contract exposing the read-only time of the user's last interaction.
 */
using System;

namespace Evbelio.Mobile
{
    public interface ITimeOutCheck
    {
        DateTime LastUserInteractionDateTime { get; }
    }
}
