/*
 * Converts a nullable DateTime to local time, leaving null as null.
 */
using System;
using System.Collections.Generic;

namespace Evbelio.Mobile.FrontFacing
{
    public static class TimeConverter
    {
        public static DateTime? GetLocalTime(DateTime? dateTime)
        {
            if(!dateTime.HasValue) {
                return null;
            }

            // ToLocalTime leaves values already marked Local unchanged and treats Unspecified
            // values as UTC.
            return dateTime.GetValueOrDefault().ToLocalTime();

        }
    }
}
