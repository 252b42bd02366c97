// Stand-in for the outside library ZalriTra.KzdLib, which this project cannot have: only the one
// member PlanowClient calls.
using System.Globalization;

namespace ZalriTra.KzdLib
{
    public static class KzTools
    {
        public static class UiCulture
        {
            /// <summary>
            /// The UI culture the client should speak: the user's current UI culture.
            /// </summary>
            public static CultureInfo GetUICulture()
            {
                return CultureInfo.CurrentUICulture;
            }
        }
    }
}
