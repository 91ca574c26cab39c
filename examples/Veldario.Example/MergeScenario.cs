/*
 * Builds a container with the merge module, resolves the string conflict resolver and prints four
 * merges: a change on one side only, then one conflict under the default behaviour and again under
 * TakeRemote.
 */
using System;
using Autofac;
using Veldario.SoltaVel.Api.Merge;

namespace Veldario.Example
{
    /// <summary>003: three-way value merges through the resolver MergeAutofacModule registers.</summary>
    public static class MergeScenario
    {
        public static void Run()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<MergeAutofacModule>();
            using (var container = builder.Build())
            {
                var resolver = container.Resolve<IConflictResolver<string>>();
                // Going by the printed labels, the first value is the branch, the middle one is
                // the common origin and the last is the remote; when only one side changed, that
                // side's value wins.
                Console.WriteLine("003 remote changed:  " + resolver.Resolve(true, "draft", true, "draft", true, "signed"));
                Console.WriteLine("003 branch changed:  " + resolver.Resolve(true, "signed", true, "draft", true, "draft"));
                Console.WriteLine("003 conflict ({0}): {1}", container.Resolve<ConflictResolverOptions>().Behaviour,
                    resolver.Resolve(true, "mine", true, "draft", true, "theirs"));
                // The next line resolves the options again, so it shows TakeRemote only if the
                // module registers them as one shared instance.
                container.Resolve<ConflictResolverOptions>().Behaviour = ConflictResolverBehaviour.TakeRemote;
                Console.WriteLine("003 conflict ({0}): {1}", container.Resolve<ConflictResolverOptions>().Behaviour,
                    resolver.Resolve(true, "mine", true, "draft", true, "theirs"));
            }
        }
    }
}
