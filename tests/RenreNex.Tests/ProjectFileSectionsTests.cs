/*
 * Round-trips project file sections through XML: each test writes a section inside a project root
 * element with Write, reads it back with Read and compares the result, either field by field or by
 * writing it again. Font, image and template tables are checked through their parallel name and
 * value lists, a Partition over a small TestNode tree through each node's state, and malformed
 * sections through the XmlException they raise. The same node types also serve ParentedNode events
 * and RootNode record building.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using App.Adapters;
using Hosting;
using Xunit;

namespace RenreNex.Tests
{
    /// <summary>
    /// The sections of the project file that the model and XmlParsing write and read back: fonts, images,
    /// templates, partitions, graph nodes and relations.
    /// </summary>
    public class ProjectFileSectionsTests
    {
        /// <summary>
        /// Wraps the section in a project element and omits the XML declaration, so the output can
        /// be compared with an exact string.
        /// </summary>
        private static string Write(Action<XmlWriter> write)
        {
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("project");
                write(writer);
                writer.WriteEndElement();
            }
            return text.ToString();
        }

        /// <summary>
        /// Consumes the project start tag before handing the reader over, so each section reader
        /// starts at its own element.
        /// </summary>
        private static T Read<T>(string xml, Func<XmlReader, T> read)
        {
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.ReadStartElement("project");
                return read(reader);
            }
        }

        [Fact]
        public void FontsWrittenReadBackAlike()
        {
            // Fonts and names are parallel lists, matched by position.
            var fonts = new FontTable(
                new ArrayList { new FontInfo("Courier New", 10.5f), new FontInfo("Arial", 12f) },
                new ArrayList { "Courier New", "Arial" });

            string xml = Write(fonts.WriteFonts);
            var read = new FontTable();
            Assert.True(Read(xml, read.ReadFonts));

            Assert.Equal(new[] { "Courier New", "Arial" }, read.Names.Cast<string>());
            // Sizes are compared as well as names, so the 10.5 entry shows a fractional size comes
            // back unchanged.
            Assert.Equal(new[] { 10.5f, 12f }, read.Fonts.Cast<FontInfo>().Select(f => f.Size));
        }

        [Fact]
        public void ImagesWrittenReadBackAlike()
        {
            // The second image is null, and the read table must keep a null in that slot rather
            // than drop it.
            var images = new ImageTable(
                new ArrayList { new ImageData(new byte[] { 1, 2, 250 }), null },
                new ArrayList { "logo", "empty" });

            string xml = Write(images.WriteImages);
            var read = new ImageTable();
            Assert.True(Read(xml, read.ReadImages));

            Assert.Equal(new[] { "logo", "empty" }, read.Names.Cast<string>());
            Assert.Equal(new byte[] { 1, 2, 250 }, ((ImageData)read.Images[0]).Data);
            Assert.Null(read.Images[1]);
        }

        [Fact]
        public void TemplatesWrittenReadBackAlike()
        {
            // The html content holds markup and an ampersand, so the writer's escaping has to be
            // undone on reading.
            var templates = new TemplateTable(new ArrayList { "csv", "html" }, new ArrayList { "a;b", "<b>{0}</b> & more" });

            string xml = Write(templates.WriteTemplates);
            var read = new TemplateTable();
            Assert.True(Read(xml, read.ReadTemplates));

            Assert.Equal(new[] { "csv", "html" }, read.Formats.Cast<string>());
            Assert.Equal(new[] { "a;b", "<b>{0}</b> & more" }, read.Contents.Cast<string>());
            // IndexOf looks a template up by format and content together; the html pair sits at
            // position 1.
            Assert.Equal(1, read.IndexOf(new TemplateKey("html", "<b>{0}</b> & more")));
        }

        /// <summary>
        /// A node of a small name tree for the partition: a name, its owner, tags for the
        /// partition's entries and, for a node source, its children.
        /// </summary>
        private class TestNode : global::Nodes.INodeSource
        {
            private readonly Hashtable tags = new Hashtable();
            private readonly global::Core.VersionedName name;
            private readonly TestNode owner;
            public readonly TestList Children = new TestList();

            public TestNode(string name, TestNode owner)
            {
                this.name = global::Core.VersionedName.Parse(name);
                this.owner = owner;
                // A node adds itself to its owner's Children, so creating nodes top-down builds
                // the tree.
                if (owner != null)
                {
                    owner.Children.Add(this);
                }
            }

            public IDictionary Tags() => tags;
            public global::Core.VersionedName Name() => name;
            public void ChangeName(global::Core.VersionedName p0) => throw new NotSupportedException();
            public global::Nodes.INodeSource Owner() => owner;
            /// <summary>
            /// GetOwner answers with this node's own child list, not the owner's.
            /// </summary>
            public global::Core.IRecordList GetOwner() => Children;
            public void AddChanging(global::Core.ValueChangedHandler p0) { }
            public void RemoveChanging(global::Core.ValueChangedHandler p0) { }
            public void AddRenamed(global::Core.ValueHandler p0) { }
            public void RemoveRenamed(global::Core.ValueHandler p0) { }
            public void AddCommitted(global::Core.ValueHandler p0) { }
            public void RemoveCommitted(global::Core.ValueHandler p0) { }
            public void AddModified(EventHandler p0) { }
            public void RemoveModified(EventHandler p0) { }
            public void AddDetached(EventHandler p0) { }
            public void RemoveDetached(EventHandler p0) { }
        }

        private sealed class TestList : ArrayList, global::Core.IRecordList
        {
            /// <summary>
            /// Finds a child by name with a linear search; FirstOrDefault gives null when no child
            /// matches, and Exists rests on that null.
            /// </summary>
            public bool Exists(global::Core.VersionedName name) => GetItem(name) != null;
            public global::Core.IStorageProvider GetItem(global::Core.VersionedName name) =>
                this.Cast<TestNode>().FirstOrDefault(n => n.Name() == name);
        }

        [Fact]
        public void PartitionWrittenReadBackAlike()
        {
            // root { a { a1, a2 }, b }: selecting a1 and b keeps root and a attached but not
            // selected; a selected node is written as a leaf, an attached one as an activation
            // holding its children.
            var root = new TestNode("root", null);
            var a = new TestNode("a", root);
            var a1 = new TestNode("a1", a);
            var a2 = new TestNode("a2", a);
            var b = new TestNode("b", root);
            var nodes = new[] { root, a, a1, a2, b };

            var partition = new global::Core.Partition(root);
            partition.Select(a1);
            partition.Select(b);
            string xml = Write(partition.WriteXml);

            Assert.Equal(
                "<project><partition><activation text-id=\"root\"><activation text-id=\"a\"><selection text-id=\"a1\" /></activation>" +
                "<selection text-id=\"b\" /></activation></partition></project>",
                xml);
            // a2, under the attached node a, stays unselected.
            Assert.False(partition.IsSelected(a2));

            // Reads into a fresh partition over the same tree, with its own AttachedValueStore.
            var read = new global::Core.Partition(root, new global::Core.AttachedValueStore());
            Assert.True(Read(xml, read.ReadXml));

            // Every node, selected or not, must read back with the same expanded, selected and
            // visible flags.
            foreach (var node in nodes)
            {
                var written = partition.GetPartitionState(node);
                var readBack = read.GetPartitionState(node);
                Assert.Equal((written.Expanded, written.Selected, written.Visible), (readBack.Expanded, readBack.Selected, readBack.Visible));
            }
            // Writing the read partition again must give identical text.
            Assert.Equal(xml, Write(read.WriteXml));
        }

        /// <summary>A node following a parent partition tells ParentChanging before the switch and ParentChanged after it.</summary>
        [Fact]
        public void ParentedNodeRaisesParentChangingBeforeAndChangedAfterTheSwitch()
        {
            var root = new TestNode("root", null);
            var node = new global::Nodes.ParentedNode(root);
            var parent = new global::Core.Partition(root);
            // Both start as a non-null marker, so a null seen in ParentChanging proves that
            // handler ran and found no parent yet.
            object seenChanging = "none", seenChanged = "none";
            node.AddParentChanging((s, e) => seenChanging = node.GetParent());
            node.AddParentChanged((s, e) => seenChanged = node.GetParent());

            node.SetParent(parent);

            Assert.Null(seenChanging);
            Assert.Same(parent, seenChanged);
        }

        /// <summary>A bound source whose records are sources of the same kind, each with its partition.</summary>
        private sealed class TestSource : TestNode, global::Wrappers.IBindingSource, global::Nodes.IStorageRecord
        {
            private readonly global::Core.Partition partition;

            /// <summary>
            /// Each source makes a partition over itself at construction, and a source created with
            /// an owner is also added to that owner's children.
            /// </summary>
            public TestSource(string name, TestSource owner) : base(name, owner)
            {
                partition = new global::Core.Partition(this);
            }

            public global::Core.IRecordList GetRecords() => Children;
            public global::Core.Partition Descriptor() => partition;
            /// <summary>
            /// A source is its own binding data.
            /// </summary>
            public global::Wrappers.IBindingSource Data() => this;
            public void AddSaved(EventHandler handler) { }
            public void RemoveSaved(EventHandler handler) { }
            public void AddDeleted(EventHandler handler) { }
            public void RemoveDeleted(EventHandler handler) { }
        }

        /// <summary>The binder of a bound source builds and activates the records it already holds, and lets them go again.</summary>
        [Fact]
        public void RootBuildsTheRecordsItsOwnerAlreadyHolds()
        {
            var owner = new TestSource("owner", null);
            var record = new TestSource("r1", owner);
            var root = new global::App.Controls.RootNode(owner);

            // Activate builds the owner's existing record r1 and the store holds it frozen;
            // Deactivate removes it, so GetItem then gives null.
            root.Activate();
            Assert.True(root.GetStore().GetItem(record).IsFrozen);
            root.Deactivate();
            Assert.Null(root.GetStore().GetItem(record));
        }

        [Fact]
        public void EmptySectionIsNotWrittenAndNotFound()
        {
            // An empty FontTable writes nothing, so the only child is the other element and
            // reading finds no fonts section.
            string xml = Write(w => { new FontTable().WriteFonts(w); w.WriteElementString("other", ""); });

            Assert.DoesNotContain("fonts", xml);
            Assert.False(Read(xml, new FontTable().ReadFonts));
        }

        [Theory]
        [InlineData("<project><fonts><font id='2'><name>Arial</name></font></fonts></project>", "Invalid font id: 2")]
        [InlineData("<project><images><image id='1'>AAEC</image><image id='1'>AAEC</image></images></project>", "Invalid image id: 1")]
        [InlineData("<project><templates><template id='x' format='csv'>a</template></templates></project>", "Invalid template id: x")]
        public void SectionWithIdOutOfOrderIsRefused(string xml, string message)
        {
            // Chooses the reader by the section each row holds; a row with neither fonts nor
            // images goes to the template reader.
            Func<XmlReader, bool> read =
                xml.Contains("<fonts>") ? new FontTable().ReadFonts :
                xml.Contains("<images>") ? new ImageTable().ReadImages :
                new TemplateTable().ReadTemplates;

            var error = Assert.Throws<XmlException>(() => Read(xml, read));
            // The message begins with the section's kind and the offending id: a font numbered 2
            // as the first entry, a repeated image id, or a template id that is not a number.
            Assert.StartsWith(message, error.Message);
        }
    }
}
