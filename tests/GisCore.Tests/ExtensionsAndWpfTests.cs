/*
 * Tests how Property.GetPropertyName and ThrowIfNull take names from lambda expressions, how
 * DispatchingObservableCollection orders items and checks indexes, and how RelayCommand handles
 * CanExecute and Execute.
 */
using System;
using GisCore.Collections;
using GisCore.Extensions;
using GisCore.Extensions.System;
using GisCore.WPF;
using Xunit;

namespace GisCore.Tests
{
    public class PropertyTests
    {
        [Fact]
        public void MemberNamesFollowChainsAndUnwrapConvert()
        {
            var node = new Node { Child = new Node() };
            var sample = new Sample();

            // The name contains the captured variable and each member along the chain, so
            // node.Child.Name keeps all three parts.
            Assert.Equal("node.Child.Name", Property.GetPropertyName(() => node.Child.Name));
            Assert.Equal("sample.Number", Property.GetPropertyName(() => sample.Number));
            // A static member gives only its own name, and a body that is not a member access,
            // such as new object(), throws exactly Exception.
            Assert.Equal("Empty", Property.GetPropertyName(() => string.Empty));
            Assert.Throws<Exception>(() => Property.GetPropertyName(() => new object()));
        }

        [Fact]
        public void ThrowIfNullNamesTheVariable()
        {
            string x = null;
            // ParamName is taken from the lambda, not passed as a string.
            var ex = Assert.Throws<ArgumentNullException>(() => x.ThrowIfNull(() => x));
            Assert.Equal("x", ex.ParamName);
        }
    }

    public class DispatchingObservableCollectionTests
    {
        [Fact]
        public void AddPutsNewestFirstAndBadUpdateIsIgnored()
        {
            var items = new DispatchingObservableCollection<string>();
            items.Add("old");
            items.Add("new");
            // Add inserts at the front, so the item added later comes first.
            Assert.Equal(new[] { "new", "old" }, items);

            // Index 2 equals Count and -1 is negative; each is ignored and does not throw.
            items.UpdateItem(2, "bad");
            items.UpdateItem(-1, "bad");
            Assert.Equal(new[] { "new", "old" }, items);
        }
    }

    public class RelayCommandTests
    {
        [Fact]
        public void CanExecuteFollowsPredicateAndExecutePassesParameter()
        {
            object received = null;
            // With no predicate, CanExecute is true even for a null parameter.
            Assert.True(new RelayCommand(p => received = p).CanExecute(null));

            var command = new RelayCommand(p => received = p, p => p != null);
            Assert.False(command.CanExecute(null));
            Assert.True(command.CanExecute(1));

            command.Execute("go");
            Assert.Equal("go", received);
        }
    }
}
