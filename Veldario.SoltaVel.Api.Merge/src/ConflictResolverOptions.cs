/*
 * Holds the conflict behaviour setting; the module registers it as one shared instance.
 */
namespace Veldario.SoltaVel.Api.Merge
{
    public class ConflictResolverOptions
    {
        public ConflictResolverBehaviour Behaviour
        {
            get
            {
                return behaviour;
            }
            set
            {
                behaviour = value;
            }
        }

        /// <summary>
        /// Defaults to TakeBranch, so the branch value is preferred until a caller sets another
        /// behaviour.
        /// </summary>
        private ConflictResolverBehaviour behaviour = ConflictResolverBehaviour.TakeBranch;
    }
}
