/*
 * Checks the lookup rules of AttributeSource along a Parent chain. Extended values are listed
 * before those of the parent, grandparent and so on. An override hides everything above it, and
 * InheritAttributes drops the local entry for a type so the lookup falls through again. The tests
 * also show that the parent is read when the result is enumerated, and that
 * DefaultAttributeFactory reports whether it can build a type.
 */
using System.Linq;
using Veldario.AttributeSource;
using Xunit;

namespace Veldario.Tests.AttributeSource
{
    public class AttributeSourceTests
    {
        [Fact]
        public void ChildReadsThroughParentChain()
        {
            var grandParent = new Veldario.AttributeSource.AttributeSource();
            grandParent.ExtendAttribute("g");
            var parent = new Veldario.AttributeSource.AttributeSource { Parent = grandParent };
            parent.ExtendAttribute("p");
            parent.ExtendAttribute(1);
            var child = new Veldario.AttributeSource.AttributeSource { Parent = parent };
            child.ExtendAttribute("c");
            child.OverrideAttribute(2);

            // The child's "c" comes first, then the parent's "p", then the grandparent's "g".
            // GetAttribute returns the first of these.
            Assert.Equal(new[] { "c", "p", "g" }, child.GetAttributes<string>());
            Assert.Equal("c", child.GetAttribute<string>());
            // The child's override of 2 hides the parent's 1 for int only; strings still merge
            // across the chain.
            Assert.Equal(new[] { 2 }, child.GetAttributes<int>());
            Assert.Equal(new[] { 1 }, parent.GetAttributes<int>());

            // Inheriting removes the child's own int entry, including the 2, so only the parent's
            // 1 is left.
            child.InheritAttributes<int>();
            Assert.Equal(new[] { 1 }, child.GetAttributes<int>());
        }

        [Fact]
        public void EmptyOverrideHidesParentAndExtendTurnsInheritanceBackOn()
        {
            var parent = new Veldario.AttributeSource.AttributeSource();
            parent.ExtendAttribute("p");
            var child = new Veldario.AttributeSource.AttributeSource { Parent = parent };

            // An empty override hides the parent completely. GetAttributes gives an empty list and
            // GetAttribute gives null rather than throwing.
            child.OverrideAttributes(new string[0]);
            Assert.Empty(child.GetAttributes<string>());
            Assert.Null(child.GetAttribute<string>());

            // Extending after the empty override turns inheritance back on, so "c" is followed by
            // the parent's "p".
            child.ExtendAttribute("c");
            Assert.Equal(new[] { "c", "p" }, child.GetAttributes<string>());
        }

        [Fact]
        public void UntouchedTypeDefersToParentAndParentIsReadLazily()
        {
            var child = new Veldario.AttributeSource.AttributeSource();
            // A source with no parent and no entry gives an empty result.
            Assert.Empty(child.GetAttributes<string>());
            child.ExtendAttribute("c");
            child.Parent = new Veldario.AttributeSource.AttributeSource();
            // The result is taken while the first, empty parent is set. Because it later yields
            // "later", the Parent property is read during enumeration, not when GetAttributes is
            // called.
            var attributes = child.GetAttributes<string>();
            var later = new Veldario.AttributeSource.AttributeSource();
            later.ExtendAttribute("later");
            child.Parent = later;
            Assert.Equal(new[] { "c", "later" }, attributes.ToArray());
        }

        [Fact]
        public void FactoryRefusesAbstractTypes()
        {
            var factory = new DefaultAttributeFactory();
            // Stream is abstract and cannot be built, so the answer is false. StringBuilder is
            // concrete and gets created.
            Assert.False(factory.CanCreateAttributeInstance<System.IO.Stream>());
            Assert.True(factory.CanCreateAttributeInstance<System.Text.StringBuilder>());
            Assert.NotNull(factory.CreateAttributeInstance<System.Text.StringBuilder>());
        }
    }
}
