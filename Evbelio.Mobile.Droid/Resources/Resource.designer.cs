// The ids of the resources under Resources/ that the code names (as Android's resource build makes them).
namespace Evbelio.Mobile.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int icon = 0x7f020000;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f030000;
            public const int Toolbar = 0x7f030001;
        }

        public partial class Mipmap
        {
            public const int ic_shortcut = 0x7f040000;
        }

        public partial class String
        {
            public const int ChannelNewMessageName = 0x7f050000;
        }

        public partial class Style
        {
            public const int MainTheme = 0x7f060000;
        }
    }
}
