/*
 * Checks the model classes for subdomains, run settings, plots and labels, and the error messages
 * of equation nodes. The XML tests write through Write into a string and read it back through
 * Reader, which skips comments and whitespace and stands on the first element, so each ReadXml
 * starts at its own element. The undo tests attach a listener to a plot's or label's style layer
 * that records each change into a ChangeHistory, which then undoes and redoes them in order. The
 * equation test builds a document of variables and links and reads each node's message after every
 * edit.
 */
using System.IO;
using System.Xml;
using Contracts;
using Model;
using Xunit;

namespace RenreNex.Tests
{
    public class ModelRulesTests
    {
        /// <summary>
        /// A minimal view host with a given name, used as the content of each subdomain.
        /// </summary>
        private sealed class Content : global::App.Views.ViewHost
        {
            public Content(string name) : base(name)
            {
            }
        }

        /// <summary>
        /// Factory passed to each subdomain collection; every subdomain it makes has a content
        /// named "new".
        /// </summary>
        private sealed class SubdomainTemplate : Template
        {
            public override Model.Domain Create()
            {
                return new Subdomain(new Content("new"));
            }
        }

        /// <summary>
        /// Gives the content and the caption's text id the same name and sets the caption text; the
        /// XML shows these as text-id and text.
        /// </summary>
        private static Subdomain NewSubdomain(string name, string title)
        {
            Subdomain subdomain = new Subdomain(new Content(name));
            subdomain.GetCaption().SetTextId(name);
            subdomain.GetCaption().SetText(title);
            return subdomain;
        }

        private static string Write(System.Action<XmlWriter> write)
        {
            StringWriter text = new StringWriter();
            // Ending the using block disposes and flushes the writer, so the returned string is
            // complete; a writer that receives nothing yields an empty string.
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                write(writer);
            }
            return text.ToString();
        }

        private static XmlReader Reader(string xml)
        {
            // MoveToContent places the reader on the root element, where ReadXml expects to start.
            XmlReader reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { IgnoreComments = true, IgnoreWhitespace = true });
            reader.MoveToContent();
            return reader;
        }

        [Fact]
        public void SubdomainsAreWrittenWithIdsAndNamesAndReadBackInOrder()
        {
            SubdomainCollection written = new SubdomainCollection(new SubdomainTemplate());
            written.InsertSubdomain(0, NewSubdomain("inflow", "Inflow part"));
            written.InsertSubdomain(1, NewSubdomain("storage", "Storage part"));

            string xml = Write(writer => written.WriteXml(writer));
            // Ids are written by position, starting at 1.
            Assert.Contains("<subdomain id=\"1\" text-id=\"inflow\" text=\"Inflow part\"", xml);
            Assert.Contains("<subdomain id=\"2\" text-id=\"storage\" text=\"Storage part\"", xml);

            SubdomainCollection read = new SubdomainCollection(new SubdomainTemplate());
            Assert.True(read.ReadXml(Reader(xml)));
            Assert.Equal(2, read.Count);
            Assert.Equal("inflow", read.GetSubdomain(0).GetName());
            Assert.Equal("Storage part", read.GetSubdomain(1).GetCaption().GetText());
        }

        [Fact]
        public void EmptySubdomainsWriteNothing()
        {
            Assert.Equal("", Write(writer => new SubdomainCollection(new SubdomainTemplate()).WriteXml(writer)));
        }

        [Theory]
        [InlineData("0")]
        [InlineData("one")]
        public void SubdomainWithBadIdIsRefused(string id)
        {
            // Both a zero id and a non-numeric one fail with an XmlException carrying the same
            // message.
            XmlReader reader = Reader("<subdomain id=\"" + id + "\" text-id=\"a\" text=\"A\" />");
            XmlException error = Assert.Throws<XmlException>(() => NewSubdomain("x", "X").ReadXml(reader));
            Assert.Equal("The subdomain id is not valid.", error.Message);
        }

        [Fact]
        public void RegistryEditsReachTheSubdomainsWhenSynchronized()
        {
            SubdomainCollection subdomains = new SubdomainCollection(new SubdomainTemplate());
            Subdomain kept = NewSubdomain("kept", "Kept");
            subdomains.InsertSubdomain(0, kept);
            subdomains.InsertSubdomain(1, NewSubdomain("dropped", "Dropped"));
            SubdomainRegistry registry = new SubdomainRegistry();
            registry.SetSubdomainCollection(subdomains);
            Assert.Equal(2, registry.Count);

            // Renaming, removing and inserting change only the registry. IsBusy stays true while
            // the edits wait, and Synchronize applies them to the collection.
            registry.SetItemName(0, "renamed");
            registry.RemoveAt(1);
            registry.Insert(1, "added", new SubdomainItem(null));
            Assert.True(registry.IsBusy());
            registry.Synchronize();

            Assert.False(registry.IsBusy());
            Assert.Equal(2, subdomains.Count);
            // The kept subdomain is the same object, now renamed. The dropped one is gone, and the
            // added one is a new subdomain rather than kept reused.
            Assert.Same(kept, subdomains.GetSubdomain(0));
            Assert.Equal("renamed", kept.GetName());
            Assert.Equal("added", subdomains.GetSubdomain(1).GetName());
            Assert.False(subdomains.GetSubdomain(1) == kept);
        }

        [Fact]
        public void RunSettingsAreWrittenOnlyWhenChangedAndReadBack()
        {
            RunSettings unchanged = new RunSettings();
            // Settings left at their defaults write nothing.
            Assert.Equal("", Write(writer => unchanged.WriteXml(writer)));

            RunSettings written = new RunSettings();
            written.SetRunStep(0.5);
            written.SetRunCount(20);
            written.SetRunLive(true);
            written.SetTaskMode(TaskMode.MonteCarlo);
            string xml = Write(writer => written.WriteXml(writer));

            RunSettings read = new RunSettings();
            // The run count is set to 7 first, so the assertion shows the read value 20 replacing
            // it; the run tick, never set, reads back as 0.
            read.SetRunCount(7);
            Assert.True(read.ReadXml(Reader(xml)));
            Assert.Equal(0.5, read.GetRunStep());
            Assert.Equal(20, read.GetRunCount());
            Assert.True(read.GetRunLive());
            Assert.Equal(TaskMode.MonteCarlo, read.GetTaskMode());
            Assert.Equal(0L, read.GetRunTick());
        }

        [Fact]
        public void RunSettingsMissingFromTheReaderAreLeftAlone()
        {
            RunSettings settings = new RunSettings();
            settings.SetRunCount(4);
            // On a reader that stands on some other element, ReadXml returns false and leaves the
            // run count at 4.
            Assert.False(settings.ReadXml(Reader("<parameters />")));
            Assert.Equal(4, settings.GetRunCount());
        }

        [Fact]
        public void PlotSettingsAreWrittenOnlyWhenChangedAndReadBack()
        {
            Assert.Equal("", Write(writer => new Flows.Plot().WriteXml(writer)));

            Flows.Plot written = new Flows.Plot();
            written.SetKind(Bindings.Units.XyChart);
            // A null title is written and read back as null instead of the default; ShowGrid,
            // never changed, reads back true.
            written.SetTitle(null);
            written.SetTemplate(new global::App.Adapters.TemplateKey("csv", "x;y"));
            written.SetDataStep(3);
            written.SetShowMarks(false);
            string xml = Write(writer => written.WriteXml(writer));

            Flows.Plot read = new Flows.Plot();
            Assert.True(read.ReadXml(Reader(xml)));
            Assert.Equal(Bindings.Units.XyChart, read.GetKind());
            Assert.Null(read.GetTitle());
            Assert.Equal(new global::App.Adapters.TemplateKey("csv", "x;y"), read.GetTemplate());
            Assert.Equal((short)3, read.GetDataStep());
            Assert.False(read.GetShowMarks());
            Assert.True(read.GetShowGrid());
        }

        [Fact]
        public void PlotChangesAreUndoneAndRedoneOneByOne()
        {
            Flows.Plot plot = new Flows.Plot();
            Factories.ChangeHistory history = new Factories.ChangeHistory();
            ((Factories.LayerBase)plot.GetStyle()).AddListener((sender, args) => history.Record(args.Change()));
            plot.SetKind(Bindings.Units.TimeSeries);
            plot.SetTitle("Stocks");

            // Undo goes back one change at a time. First the title returns to "Untitled" with the
            // kind unchanged, then the kind returns to DataPlot and nothing is left to undo.
            history.Undo();
            Assert.Equal("Untitled", plot.GetTitle());
            Assert.Equal(Bindings.Units.TimeSeries, plot.GetKind());
            history.Undo();
            Assert.Equal(Bindings.Units.DataPlot, plot.GetKind());
            Assert.False(history.CanUndo());

            // Redo reapplies the kind only; the title change is still waiting, so CanRedo stays
            // true.
            history.Redo();
            Assert.Equal(Bindings.Units.TimeSeries, plot.GetKind());
            Assert.Equal("Untitled", plot.GetTitle());
            Assert.True(history.CanRedo());
        }

        [Fact]
        public void LabelTextChangesAreUndoneOneByOne()
        {
            Flows.LabelElement label = new Flows.LabelElement();
            Factories.ChangeHistory history = new Factories.ChangeHistory();
            ((Factories.LayerBase)label.GetStyle()).AddListener((sender, args) => history.Record(args.Change()));
            // Each SetText is its own change, so one undo returns to "Water" and the first change
            // can still be undone.
            label.SetText("Water");
            label.SetText("Water level");

            history.Undo();
            Assert.Equal("Water", label.GetText());
            Assert.True(history.CanUndo());
        }

        /// <summary>The equation node of a variable on a page states it undefined without an equation, states a name that another variable of the page has until one is renamed, a variable it names that the page lacks, and one not linked to it, but not the index of an array or the words of a process form.</summary>
        [Avalonia.Headless.XUnit.AvaloniaFact]
        public void EquationNodesStateTheErrorsOfTheirVariables()
        {
            Documents.Document document = new Documents.Document("page");
            var water = new RenreNex.UI.Documents.DesignElement("w", RenreNex.UI.Documents.DesignTool.Stock, "Water");
            var rate = new RenreNex.UI.Documents.DesignElement("r", RenreNex.UI.Documents.DesignTool.Auxiliary, "Rate");
            document.Entries().Add(water);
            document.Entries().Add(rate);
            // A variable without an equation reports that it is not defined.
            Assert.Equal("The variable is not defined.", water.GetNode().GetMessage());

            water.GetEquation().SetEquation("10");
            rate.GetEquation().SetEquation("2");
            Assert.Null(water.GetNode().GetMessage());
            // Renaming rate to Water gives both nodes the duplicate-name message, and renaming it
            // back clears it.
            rate.SetName("Water");
            Assert.Equal("The name is used by more than one variable.", water.GetNode().GetMessage());
            Assert.Equal("The name is used by more than one variable.", rate.GetNode().GetMessage());
            rate.SetName("Rate");
            Assert.Null(water.GetNode().GetMessage());

            // "Rain" names no variable on the page, while Rate exists but has no link to water
            // until the Link from rate to water is added.
            water.GetEquation().SetEquation("Rain");
            Assert.Equal("The variable cannot be resolved.", water.GetNode().GetMessage());
            water.GetEquation().SetEquation("2 * Rate");
            Assert.Equal("The variable is used but not linked.", water.GetNode().GetMessage());
            document.Entries().Add(new RenreNex.UI.Documents.DesignLink(RenreNex.UI.Documents.DesignTool.Link, rate, water));
            Assert.Null(water.GetNode().GetMessage());
            // Neither the comprehension's index i nor the words of the process form count as
            // variable names, so both equations leave no message.
            water.GetEquation().SetEquation("sum([ i * Rate | i <- 1..5 ])");
            Assert.Null(water.GetNode().GetMessage());
            water.GetEquation().SetEquation("do! Block.runByStream(Stream.random(1, 1), Block.queue(Rate) >>> Block.preempt(Rate, priorityMode=true) >>> Block.terminate)");
            Assert.Null(water.GetNode().GetMessage());

            // An unbalanced parenthesis gives the equation error, and removing water from the
            // document clears its message.
            water.GetEquation().SetEquation("(Rate");
            Assert.Equal("The variable's equation has an error.", water.GetNode().GetMessage());
            document.Entries().Remove(water);
            Assert.Null(water.GetNode().GetMessage());
        }
    }
}
