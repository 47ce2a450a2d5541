/*
 * Test types and tests for ObjectUtils: XML round trips with and without ignored members, binary
 * cloning that rejects a type without [Serializable], and DeepCopyByReflection over nested
 * objects, base-class properties, arrays, event subscribers and a two-dimensional array.
 */
using System;
using GisCore.Utils;
using Xunit;

namespace GisCore.Tests
{
    public class Sample
    {
        public int Number;
        public string Text;
    }

    public class Labelled
    {
        public string Label { get; set; }
    }

    /// <summary>
    /// Node inherits Label from Labelled, so a copy has to include members of the base type; Child
    /// and Kids give nested references, and Changed gives an event field.
    /// </summary>
    public class Node : Labelled
    {
        public string Name;
        public Node Child;
        public Node[] Kids;
        public event EventHandler Changed;

        public void RaiseChanged()
        {
            Changed(this, EventArgs.Empty);
        }
    }

    public class ObjectUtilsTests
    {
        [Fact]
        public void XmlRoundTripKeepsValuesAndLeavesOutIgnored()
        {
            var sample = new Sample { Number = 7, Text = "seven" };

            var copy = ObjectUtils.DeserializeXML<Sample>(ObjectUtils.SeralizeObjectToXML(sample));
            Assert.Equal(7, copy.Number);
            Assert.Equal("seven", copy.Text);

            // The third argument names the members to leave out, so Text is not written and reads
            // back as null while Number stays 7.
            var partial = ObjectUtils.DeserializeXML<Sample>(ObjectUtils.SeralizeObjectToXML(sample, typeof(Sample), new[] { "Text" }));
            Assert.Equal(7, partial.Number);
            Assert.Null(partial.Text);

            // Serializing again with the same ignored member must not load another assembly, so
            // the serializer built for those overrides is expected to be reused.
            int assemblies = AppDomain.CurrentDomain.GetAssemblies().Length;
            ObjectUtils.SeralizeObjectToXML(sample, typeof(Sample), new[] { "Text" });
            Assert.Equal(assemblies, AppDomain.CurrentDomain.GetAssemblies().Length);

            // Empty input gives null rather than an exception.
            Assert.Null(ObjectUtils.DeserializeXML<Sample>(string.Empty));
        }

        [Fact]
        public void CloneBySerializationRejectsNonSerializable()
        {
            // Sample has no [Serializable] attribute, so binary cloning is refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => ObjectUtils.CloneBySerialization(new Sample()));
        }

        [Fact]
        public void DeepCopyByReflectionCopiesGraphAndKeepsSubscribers()
        {
            int raised = 0;
            var source = new Node { Name = "root", Label = "base", Child = new Node { Name = "child" }, Kids = new[] { new Node { Name = "kid" } } };
            source.Changed += (s, e) => raised++;

            Node copy = ObjectUtils.DeepCopyByReflection(source);

            Assert.NotSame(source, copy);
            Assert.Equal("root", copy.Name);
            Assert.Equal("base", copy.Label);
            Assert.NotSame(source.Child, copy.Child);
            Assert.Equal("child", copy.Child.Name);
            Assert.NotSame(source.Kids, copy.Kids);
            Assert.NotSame(source.Kids[0], copy.Kids[0]);
            Assert.Equal("kid", copy.Kids[0].Name);

            // The copy keeps the source's subscribers, so raising Changed on the copy runs the
            // source's handler and raised becomes 1.
            copy.RaiseChanged();
            Assert.Equal(1, raised);

            // A 2x2 grid with nulls off the diagonal: the copy keeps the nulls and copies each
            // non-null Node as a new instance.
            var grid = new Node[,] { { new Node { Name = "a" }, null }, { null, new Node { Name = "d" } } };
            Node[,] gridCopy = ObjectUtils.DeepCopyByReflection(grid);
            Assert.NotSame(grid[1, 1], gridCopy[1, 1]);
            Assert.Equal("d", gridCopy[1, 1].Name);
            Assert.Null(gridCopy[0, 1]);
        }
    }
}
