/*
 * The named colours of Xamarin.Forms.Color, for the list-binding test page.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Evbelio.Mobile
{
    class NamedColor
    {
        public string Name { get; private set; }
        public string FriendlyName { get; private set; }
        public Color Color { get; private set; }

        public ObservableCollection<NamedColor> All { get; private set; }

        /// <summary>
        /// Each instance built this way fills All by reflection with every public static Color
        /// field of Color; the entries are made by the private constructor, so their own All stays
        /// null.
        /// </summary>
        public NamedColor()
        {
            All = new ObservableCollection<NamedColor>(typeof(Color).GetRuntimeFields()
                .Where(f => f.IsPublic && f.IsStatic && f.FieldType == typeof(Color))
                .Select(f => new NamedColor(f.Name, (Color)f.GetValue(null))));
        }

        NamedColor(string name, Color color)
        {
            Name = name;
            // Inserts a space where a lowercase letter meets an uppercase one, so "AliceBlue"
            // becomes "Alice Blue"; a run of capitals is not split.
            FriendlyName = Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " ");
            Color = color;
        }
    }
}
