/*
 * Keeps one lazily created shared instance carrying a settable file-navigation command; every
 * caller of Instance sees the same command value.
 */
using Veldario.SoltaVel.Modules.Api.UI;

namespace Veldario.SoltaVel.Modules.Api
{
    public class NavigateHelper
    {
        private static NavigateHelper _instance;

        private NavigateHelper()
        {
        }

        public static NavigateHelper Instance
        {
            get { return _instance ?? (_instance = new NavigateHelper()); }
        }

        public INavigateCommand NavigateToFile { get; set; }
    }
}
