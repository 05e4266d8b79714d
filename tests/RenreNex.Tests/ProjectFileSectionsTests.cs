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
    /// The sections of the project file that 014 and 007 write and read back: fonts, images,
    /// templates, partitions, graph nodes and relations.
    /// </summary>
    public class ProjectFileSectionsTests
    {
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
            var fonts = new FontTable(
                new ArrayList { new FontInfo("Courier New", 10.5f), new FontInfo("Arial", 12f) },
                new ArrayList { "Courier New", "Arial" });

            string xml = Write(fonts.WriteFonts);
            var read = new FontTable();
            Assert.True(Read(xml, read.ReadFonts));

            Assert.Equal(new[] { "Courier New", "Arial" }, read.Names.Cast<string>());
            Assert.Equal(new[] { 10.5f, 12f }, read.Fonts.Cast<FontInfo>().Select(f => f.Size));
        }

        [Fact]
        public void ImagesWrittenReadBackAlike()
        {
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
            var templates = new TemplateTable(new ArrayList { "csv", "html" }, new ArrayList { "a;b", "<b>{0}</b> & more" });

            string xml = Write(templates.WriteTemplates);
            var read = new TemplateTable();
            Assert.True(Read(xml, read.ReadTemplates));

            Assert.Equal(new[] { "csv", "html" }, read.Formats.Cast<string>());
            Assert.Equal(new[] { "a;b", "<b>{0}</b> & more" }, read.Contents.Cast<string>());
            Assert.Equal(1, read.IndexOf(new TemplateKey("html", "<b>{0}</b> & more")));
        }

        [Fact]
        public void EmptySectionIsNotWrittenAndNotFound()
        {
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
            Func<XmlReader, bool> read =
                xml.Contains("<fonts>") ? new FontTable().ReadFonts :
                xml.Contains("<images>") ? new ImageTable().ReadImages :
                (Func<XmlReader, bool>)new TemplateTable().ReadTemplates;

            var error = Assert.Throws<XmlException>(() => Read(xml, read));
            Assert.StartsWith(message, error.Message);
        }
    }
}
