/*
 * Shared margin values for layouts and view cells, parsed from invariant strings and exposed as
 * object, the type the converter returns.
 */
using Xamarin.Forms;

namespace Evbelio.Mobile.FrontFacing
{
    public static class DisplayAdjustmentContstants
    {
        public readonly static object LayoutAllAroundDefaultMargins = new ThicknessTypeConverter().ConvertFromInvariantString("5,5,5,5");
        /// <summary>
        /// The four values are left, top, right and bottom: 5 on the left and 2 on the other sides.
        /// </summary>
        public readonly static object ViewCellAllAroundDefaultMargins = new ThicknessTypeConverter().ConvertFromInvariantString("5,2,2,2");

        
        
    }
}
