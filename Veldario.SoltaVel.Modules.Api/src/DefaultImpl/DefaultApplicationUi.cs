/*
 * Fixed application UI description: its title is a constant string, and its Load and Unload
 * methods have empty bodies.
 */
namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultApplicationUi : BaseApplicationUi, IApplicationUi
    {
        public DefaultApplicationUi(IApplication application)
            : base(application)
        {
        }

        public string UiTitle
        {
            get
            {
                return "Re:Doc";
            }
        }

        public void Load() {}

        public void Unload() {}

    }
}
