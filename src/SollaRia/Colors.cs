/*
 * Fixed switch colours, each parsed once from a hex string when the class is first used.
 */
using Xamarin.Forms;

namespace SollaRia
{
    public static class Colors
    {
        public static readonly Color SwitchThumbColor = Color.FromHex("#FFFFFF");
        public static readonly Color SwitchOnColor = Color.FromHex("#E94041");
        public static readonly Color iOSSwitchOnColor = Color.FromHex("#E94041");
    }
}
