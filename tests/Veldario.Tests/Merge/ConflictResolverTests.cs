/*
 * Checks the three-way conflict resolvers, which choose among a branch, an origin and a remote
 * version, each of which may be absent. DefaultConflictResolver compares the versions: a side that
 * alone differs from the origin wins, equal sides agree, and only real conflicts use the
 * configured behaviour. SilentConflictResolver applies the preference without comparing.
 * PerPropertyConflictResolver, built through Autofac, merges each serialized member into a new
 * instance. AskUser opens a modal MergeDialogForm, which one test drives with a WinForms timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autofac;
using Newtonsoft.Json;
using Veldario.SoltaVel.Api.Merge;
using Xunit;
using B = Veldario.SoltaVel.Api.Merge.ConflictResolverBehaviour;

namespace Veldario.Tests.Merge
{
    public class ConflictResolverTests
    {
        /// <summary>
        /// Each has-flag says whether that version exists; when a flag is false the value beside it
        /// is null. For example, in the "added on remote only" row, TakeBranch still yields "r"
        /// because there is no branch to take.
        /// </summary>
        [Theory]
        [InlineData(B.TakeBranch, true, "o", true, "o", true, "r", "r")]   // only remote changed
        [InlineData(B.TakeRemote, true, "b", true, "o", true, "o", "b")]   // only branch changed
        [InlineData(B.TakeRemote, true, "x", true, "o", true, "x", "x")]   // both equal
        [InlineData(B.TakeBranch, true, "b", true, "o", true, "r", "b")]   // real conflicts
        [InlineData(B.TakeRemote, true, "b", true, "o", true, "r", "r")]
        [InlineData(B.TakeOrigin, true, "b", true, "o", true, "r", "o")]
        [InlineData(B.TakeBranch, false, null, false, null, true, "r", "r")] // added on remote only
        [InlineData(B.TakeRemote, true, "o", true, "o", false, null, "o")]   // deleted on remote: a conflict, falls back to branch
        [InlineData(B.TakeOrigin, true, "b", false, null, true, "r", "b")]   // added on both, no origin to take
        public void DefaultResolverMergesThreeWays(B behaviour, bool hasBranch, string branch, bool hasOrigin, string origin, bool hasRemote, string remote, string expected)
        {
            var resolver = new DefaultConflictResolver<string>(new ConflictResolverOptions { Behaviour = behaviour });
            Assert.Equal(expected, resolver.Resolve(hasBranch, branch, hasOrigin, origin, hasRemote, remote));
        }

        /// <summary>
        /// The values are always "b", "o" and "r", and only the flags change. In these rows, when
        /// the preferred side is absent another present side is returned: TakeRemote without a
        /// remote gives "b", TakeOrigin with only a remote gives "r", and TakeBranch with only an
        /// origin gives "o". AskUser with all three present gives "b" and shows no dialog.
        /// </summary>
        [Theory]
        [InlineData(B.AskUser, true, true, true, "b")]
        [InlineData(B.TakeRemote, true, true, false, "b")]
        [InlineData(B.TakeOrigin, false, false, true, "r")]
        [InlineData(B.TakeBranch, false, true, false, "o")]
        public void SilentResolverAppliesThePreferenceWithoutComparing(B behaviour, bool hasBranch, bool hasOrigin, bool hasRemote, string expected)
        {
            var resolver = new SilentConflictResolver<string>(new ConflictResolverOptions { Behaviour = behaviour });
            Assert.Equal(expected, resolver.Resolve(hasBranch, "b", hasOrigin, "o", hasRemote, "r"));
        }

        /// <summary>
        /// Has two properties, a public field and a JsonIgnore property, to show which members the
        /// per-property merge covers.
        /// </summary>
        public class Card
        {
            public string Title { get; set; }
            public int Pages { get; set; }
            public string Note;
            [JsonIgnore]
            public string Cache { get; set; }
        }

        [Fact]
        public void PerPropertyResolverMergesEachMemberIntoANewInstance()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<MergeAutofacModule>();
            builder.RegisterType<Card>();
            // The resolver is registered as a single instance, and the options are set after the
            // container is built. So the resolver must see the ConflictResolverOptions instance
            // that MergeAutofacModule gives out.
            builder.RegisterType<PerPropertyConflictResolver<Card>>().As<IConflictResolver<Card>>().SingleInstance();
            using (var container = builder.Build())
            {
                container.Resolve<ConflictResolverOptions>().Behaviour = B.TakeRemote;
                var origin = new Card { Title = "t", Pages = 1, Note = "n", Cache = "c" };
                var branch = new Card { Title = "t2", Pages = 1, Note = "nb", Cache = "cb" };
                var remote = new Card { Title = "t", Pages = 3, Note = "nr", Cache = "cr" };

                var merged = container.Resolve<IConflictResolver<Card>>().Resolve(true, branch, true, origin, true, remote);

                Assert.DoesNotContain(merged, new[] { origin, branch, remote });
                // Worked merge: Title changed only on the branch, so it is "t2". Pages changed
                // only on the remote, so it is 3. Note changed on both sides, so TakeRemote gives
                // "nr". Cache is JsonIgnore, so it is not merged and stays null on the new Card.
                Assert.Equal(("t2", 3, "nr", (string)null), (merged.Title, merged.Pages, merged.Note, merged.Cache));
            }
        }

        [Fact]
        public void AskUserOpensTheDialogAndReturnsThePickedVersion()
        {
            var resolver = new DefaultConflictResolver<string>(new ConflictResolverOptions { Behaviour = B.AskUser });
            var shown = new List<string>();
            Exception failure = null;
            // Resolve blocks in the modal dialog's message loop. The WinForms timer ticks inside
            // that loop every 50 ms until the form exists, and then stops itself so it acts only
            // once.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    var form = Application.OpenForms.OfType<MergeDialogForm>().FirstOrDefault();
                    if (form == null) return;
                    timer.Stop();
                    try
                    {
                        // The radio buttons and the OK button sit inside the form's first control.
                        // Each radio button's text ends with the version it stands for.
                        var controls = form.Controls[0].Controls.Cast<Control>().ToList();
                        shown.AddRange(controls.OfType<RadioButton>().Select(r => r.Text));
                        controls.OfType<RadioButton>().Single(r => r.Text.EndsWith("theirs")).PerformClick();
                        controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                    }
                    catch (Exception ex)
                    {
                        // Closing the form lets the blocked Resolve return, so the failure shows
                        // up in the assert instead of hanging the test.
                        failure = ex;
                        form.Close();
                    }
                };
                timer.Start();

                var result = resolver.Resolve(true, "mine", true, "base", true, "theirs");

                Assert.Null(failure);
                Assert.Equal("theirs", result);
                // One radio button is shown for each of the three versions.
                Assert.Equal(3, shown.Count);
                Assert.All(new[] { "mine", "base", "theirs" }, v => Assert.Contains(shown, t => t.EndsWith(v)));
            }
        }
    }
}
