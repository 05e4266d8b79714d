using System.Globalization;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Charts;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;
using Xunit;

namespace RenreNex.Tests
{
    using Experiment = Simulation.Qualeto.Experiments.Experiment;

    public class ChartsTests
    {
        /// <summary>A model with one result, x, that stays at its initial value.</summary>
        private static Simulation<ResultSet> ConstantModel()
        {
            var model = new ResultModel();
            model.CreateDoubleRefByName(2.5, "x");
            return new Simulation<ResultSet>(FuncConvert.FromFunc<Run, ResultSet>(run =>
            {
                model.PreInit().Invoke.Invoke(run);
                return model.Init().Invoke.Invoke(run);
            }));
        }

        private static void RunExperiment(IExperimentProvider<ExperimentWriter> provider, Experiment experiment)
        {
            experiment.RunAsync(new[] { provider }, ConstantModel()).Wait();
            Dispatcher.UIThread.RunJobs();
        }

        /// <summary>A deviation chart over two runs is drawn as an image of the asked width and its aspect height.</summary>
        [AvaloniaFact]
        public void DeviationChartRendersImageOfTheAskedSize()
        {
            var panel = new StackPanel();
            var provider = new ChartProvider(panel) { Width = 320, Title = "Deviation" };
            RunExperiment(provider, new Experiment { Specs = new Specs(0.0, 1.0, 0.25, Method.Euler, GeneratorType.SimpleGenerator), RunCount = 2 });
            Image image = panel.Children.OfType<Image>().Single();
            Assert.NotNull(image.Source);
            Assert.Equal(320, image.Width);
            Assert.Equal(200, image.Height);
            Assert.Equal("Deviation", panel.Children.OfType<TextBlock>().First().Text);
        }

        /// <summary>The last values table separates its columns by a comma, or by a semicolon where the culture's decimal mark is a comma.</summary>
        [AvaloniaTheory]
        [InlineData("en-US", "Run,x")]
        [InlineData("de-DE", "Run;x")]
        public void SummaryTableSeparatorFollowsCulture(string culture, string header)
        {
            var panel = new StackPanel();
            var provider = new SignalProvider(panel);
            var experiment = new Experiment { Specs = new Specs(0.0, 1.5, 0.5, Method.Euler, GeneratorType.SimpleGenerator), FormatInfo = new ExperimentFormatInfo(new CultureInfo(culture)) };
            RunExperiment(provider, experiment);
            string text = panel.Children.OfType<TextBox>().Single().Text;
            string[] lines = text.Split('\n');
            Assert.Equal(header, lines[0]);
            Assert.Equal(header.Replace("Run", "0").Replace("x", 2.5.ToString(new CultureInfo(culture))), lines[1]);
        }

        /// <summary>A legend template for a path with an empty name parses, and the other names still become references.</summary>
        [Fact]
        public void LegendParseSkipsEmptyPathName()
        {
            var path = new global::Core.NamePath(new[] { global::Core.VersionedName.Parse("A"), global::Core.VersionedName.Empty });
            var parse = System.Threading.Tasks.Task.Run(() => global::Core.LegendFormatter.Parse(path, "x of A"));
            Assert.True(parse.Wait(5000));
            var other = new global::Core.NamePath(new[] { global::Core.VersionedName.Parse("B"), global::Core.VersionedName.Empty });
            Assert.Equal("x of B", parse.Result.Format(path, other));
        }
    }
}
