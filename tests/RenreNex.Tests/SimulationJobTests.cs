using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using App.Selection;
using Documents;
using RenreNex.Lang.Simulations;
using RenreNex.UI.Documents;
using RenreNex.UI.Projects;
using RenreNex.UI.Utils;
using Xunit;

namespace RenreNex.Tests
{
	/// <summary>
	/// A model drawn on a page with its equations is
	/// run, its results reach the providers, and it is exported as an application.
	/// </summary>
	public class SimulationJobTests
	{
		private sealed class Project : IDisposable
		{
			public ProjectForm Form;
			public Window Window;
			public DesignPage Design;
			public Document Page;
			public string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qualeto");

			public DesignElement Element(string name)
			{
				return Page.Entries().OfType<DesignElement>().Single(e => e.GetName() == name);
			}

			public void Dispose()
			{
				File.Delete(Path);
			}
		}

		private static Project Open()
		{
			var project = new Project();
			project.Form = new ProjectForm();
			project.Window = new Window { Width = 1000, Height = 800, Content = project.Form.RootControl };
			project.Window.Show();
			project.Form.HookWindowEvents();
			project.Form.FileManager.OpenFromArgs(new string[0]);
			var page = (DiagramPage)project.Form.MainDiagram.SelectedProject;
			Dispatcher.UIThread.RunJobs();
			project.Design = (DesignPage)page.View;
			project.Page = page.GetModel().GetDocument();
			return project;
		}

		private static void Click(Project project, double x, double y)
		{
			Point at = ((Interaction.CenteringView)project.Design.View).Overlay.TranslatePoint(new Point(x, y), project.Window).Value;
			project.Window.MouseMove(at);
			project.Window.MouseDown(at, MouseButton.Left);
			project.Window.MouseUp(at, MouseButton.Left);
		}

		private static void Drag(Project project, double x, double y, double toX, double toY)
		{
			Point at = ((Interaction.CenteringView)project.Design.View).Overlay.TranslatePoint(new Point(x, y), project.Window).Value;
			Point to = ((Interaction.CenteringView)project.Design.View).Overlay.TranslatePoint(new Point(toX, toY), project.Window).Value;
			project.Window.MouseMove(at);
			project.Window.MouseDown(at, MouseButton.Left);
			project.Window.MouseMove(to);
			project.Window.MouseUp(to, MouseButton.Left);
		}

		/// <summary>
		/// A stock drained by a flow: Stock1 starts at 100, Flow1 = Stock1 * Auxiliary1 goes out
		/// of it, Auxiliary1 = 0.1; from 0 to 10 with the step 0.5 and the method given.
		/// </summary>
		private static Project Decay(ViewState method)
		{
			Project project = Open();
			project.Design.ToolBar.SelectTool(DesignTool.Stock);
			Click(project, 100, 100);
			project.Design.ToolBar.SelectTool(DesignTool.Flow);
			Click(project, 300, 100);
			project.Design.ToolBar.SelectTool(DesignTool.Auxiliary);
			Click(project, 300, 250);
			project.Design.ToolBar.SelectTool(DesignTool.Link);
			Drag(project, 110, 110, 305, 105);
			project.Element("Stock1").GetEquation().SetEquation("100");
			project.Element("Flow1").GetEquation().SetEquation("Stock1 * Auxiliary1");
			project.Element("Auxiliary1").GetEquation().SetEquation("0.1");
			global::App.SimulationSpecs specs = project.Form.Model.Model().Specs();
			specs.StopTime = 10;
			specs.DTime = 0.5;
			specs.Method = method;
			typeof(ProjectFile).GetField("filePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(project.Form.FileManager, project.Path);
			project.Form.FileManager.Save();
			return project;
		}

		/// <summary>
		/// Start as the menu and the toolbar do, and wait until the job of the run is over.
		/// </summary>
		private static SimulationJob Run(Project project)
		{
			project.Form.SimulationPanel.TryStartSimulation();
			ModelSource source = project.Form.Model.ModelSource;
			Assert.True(source.HasJob);
			for (int i = 0; i < 1000 && (source.Job.IsRunning || !project.Form.SimulationPanel.IsComplete); i++)
			{
				Thread.Sleep(10);
				Dispatcher.UIThread.RunJobs();
			}
			Dispatcher.UIThread.RunJobs();
			Assert.True(project.Form.SimulationPanel.IsComplete);
			return source.Job;
		}

		private static T Provider<T>(SimulationJob job)
		{
			var request = (RunRequest)typeof(SimulationJob).GetField("request", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(job);
			return request.Providers.OfType<T>().Single();
		}

		private static Panel PanelOf(object provider, string field)
		{
			return (Panel)provider.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(provider);
		}

		/// <summary>The values of the table of the run at its stop time, by name.</summary>
		private static double TableValue(SimulationJob job, string name)
		{
			Grid table = PanelOf(Provider<Charts.TableProvider>(job), "hostPanel").Children.OfType<Grid>().Single();
			var cells = table.Children.OfType<TextBlock>().ToArray();
			for (int i = 0; i < cells.Length; i += 2)
			{
				if (cells[i].Text == name)
				{
					return double.Parse(cells[i + 1].Text, System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			throw new InvalidOperationException(name);
		}

		/// <summary>The drawn model runs with Euler's method and with Runge-Kutta's to its values, which the table of the results window shows at the stop time.</summary>
		[AvaloniaTheory]
		[InlineData(ViewState.Euler)]
		[InlineData(ViewState.RungeKutta2)]
		[InlineData(ViewState.RungeKutta4)]
		public void DrawnModelRunsToItsValues(ViewState method)
		{
			using (Project project = Decay(method))
			{
				SimulationJob job = Run(project);
				// 20 steps of h = -0.05 from 100: Euler multiplies by 1 + h, Runge-Kutta's second and
				// fourth orders by the series of exp(h) to h^2 and to h^4, so the fourth meets the
				// closed form 100 exp(-0.1 t) at t = 10 to a few millionths.
				double h = -0.05;
				double step = method == ViewState.Euler ? 1 + h : method == ViewState.RungeKutta2 ? 1 + h + h * h / 2 : 1 + h + h * h / 2 + h * h * h / 6 + h * h * h * h / 24;
				double stock = 100 * Math.Pow(step, 20);
				Assert.Equal(stock, TableValue(job, "Stock1"), 9);
				Assert.Equal(stock * 0.1, TableValue(job, "Flow1"), 9);
				Assert.Equal(0.1, TableValue(job, "Auxiliary1"));
				Assert.InRange(TableValue(job, "Stock1") - 100 * Math.Exp(-1), method == ViewState.RungeKutta4 ? -1e-5 : -1.0, method == ViewState.RungeKutta4 ? 1e-5 : 1.0);
			}
		}

		/// <summary>The keywords and functions of an equation are the terms they name, at the stop time 10 (a smooth of the time by Euler's steps of 0.5 lags it by 2).</summary>
		[AvaloniaTheory]
		[InlineData("abs(0 - time) + sqrt(time * 10) + int(time / 4) + round(time / 4)", 24)]
		[InlineData("int(0 - time / 4)", -2)]
		[InlineData("exp(0) + log(1) + sin(0) + cos(0) + tan(0) + log(8, 2)", 5)]
		[InlineData("mod(time, 3) + 2 ^ 3 + power(2, 2) + min(time, 3, 5) + max(time, 3)", 26)]
		[InlineData("if time >= 10 and not (time < 5) or time == 0 then -Stock1 / Stock1 else 0.1", -1)]
		[InlineData("starttime + stoptime + dt + arctan(1, 1) * 4 - pi + runIndex + 100 * runCount", 110.5)]
		[InlineData("smooth(time, 2) + delay(3, 2) - smoothN(3, 2, 3, 3)", 8.006342423877868)]
		[InlineData("sinwave(2, 8) + coswave(2, 8) + forecast(1, 2, 3) + trend(1, 2, 0)", 3)]
		[InlineData("step(2, 5) + step(20) + pulse(9, 2) + pulse(1, 1, 3) + pulse(2, 1, 3) + ramp(2, 4, 8) + init(time + 1) + discrete(time)", 23)]
		[InlineData("table((0, 0), (10, 5), (20, 0))(time / 2 + 1) + stepwise(table((8, 3), (0, 1), (4, 2)))(time - 3) + int(triangular(3, 3.5, 4))", 8)]
		[InlineData("randomParam(2, 2) + randomIntParam(3, 3) + normalParam(5, 0) + binomialParam(1, 4) + poissonParam(0) + int(triangularParam(3, 3.5, 4)) + (if exponentialParam(1) >= 0 and erlangParam(1, 2) >= 0 then 1 else 0)", 18)]
		[InlineData("if poisson(1000) > 500 and poissonParam(1000) > 500 then 1 else 0", 1)]
		[InlineData("conveyor(1, 2, 0, 1.5)", 1.5)]
		// npv: (2 + dt * sum of 0.95^k, k = 0..20) * 3, a factor 1 - 0.1 dt a step
		[InlineData("npv(1, 0.1, 2, 3)", 25.783151211356554)]
		// npve: (2 + dt * sum of 1.05^-k, k = 1..21) * 3, a factor 1 / (1 + 0.1 dt) a step
		[InlineData("npve(1, 0.1, 2, 3)", 25.231729060771414)]
		// arrays: 30 + 5 + 10 * 7 + 100 * 3 + 6 + 5 + 1 + 24; 1 + 2 + 3 + 2 + 4 + 6 + 3 (the length of the second dimension) + 6 (the third item)
		[InlineData("sum([ i * 2 | i <- 1..5 ]) + length([ i | i <- 1..5 ]) + 10 * high([ i | i <- 2..7 ]) + 100 * low([ i | i <- 3..4 ]) + mean([ i * 2 | i <- 1..5 ]) + max([ i | i <- 1..5 ]) + min([ i | i <- 1..5 ]) + prod([ i | i <- 1..4 ])", 441)]
		[InlineData("sum([ i * j | i <- 1..2, j <- 1..3 ]) + length([ i * j | i <- 1..2, j <- 1..3 ], 1) + [ i * 2 | i <- 1..5 ][3]", 27)]
		public void EquationTermsGiveTheirValues(string equation, double expected)
		{
			using (Project project = Decay(ViewState.Euler))
			{
				project.Element("Auxiliary1").GetEquation().SetEquation(equation);
				Assert.Equal(expected, TableValue(Run(project), "Auxiliary1"), 9);
			}
		}

		/// <summary>A conveyor stock conveys its inflow (Flow2 = 1) over the transit time its equation gives (2): it holds 1 * 2, its outflow carries 1 (nothing overflows or leaks without a capacity and a decay rate), and its flow out of the kind outflow, with no equation of its own, is that outflow, which fills the stock downstream (Stock2) from the time 2.</summary>
		[AvaloniaFact]
		public void ConveyorStockConveysItsInflow()
		{
			using (Project project = Decay(ViewState.Euler))
			{
				project.Design.ToolBar.SelectTool(DesignTool.Flow);
				Click(project, 100, 400);
				project.Design.ToolBar.SelectTool(DesignTool.Stock);
				Click(project, 500, 100);
				project.Design.ToolBar.SelectTool(DesignTool.Link);
				Drag(project, 105, 405, 110, 110);
				project.Design.ToolBar.SelectTool(DesignTool.Link);
				Drag(project, 305, 105, 510, 110);
				project.Element("Stock1").GetStock().SetStockType(Abstractions.Scale.Conveyer);
				project.Element("Stock1").GetEquation().SetEquation("2");
				project.Element("Stock2").GetEquation().SetEquation("0");
				project.Element("Flow2").GetEquation().SetEquation("1");
				project.Element("Flow1").GetFlow().Position = Domain.TextAlignment2.Middle;
				project.Element("Flow1").GetEquation().SetEquation("");
				project.Element("Auxiliary1").GetEquation().SetEquation("outflow(Stock1) + 10 * (overflow(Stock1) + leakflow(Stock1))");
				SimulationJob job = Run(project);
				Assert.Equal(2, TableValue(job, "Stock1"), 9);
				Assert.Equal(1, TableValue(job, "Auxiliary1"), 9);
				Assert.Equal(1, TableValue(job, "Flow1"), 9);
				Assert.Equal(8, TableValue(job, "Stock2"), 9);
			}
		}

		/// <summary>
		/// A process model: Auxiliary1 to AuxiliaryN (N the count of the equations) with the
		/// equations given, from 0 to 50 with the step 0.5; Flow1 is 0.
		/// </summary>
		private static Project Process(params string[] equations)
		{
			Project project = Decay(ViewState.Euler);
			for (int i = 1; i < equations.Length; i++)
			{
				project.Design.ToolBar.SelectTool(DesignTool.Auxiliary);
				Click(project, 100 + 200 * (i % 4), 250 + 150 * (i / 4));
			}
			project.Element("Flow1").GetEquation().SetEquation("0");
			for (int i = 0; i < equations.Length; i++)
			{
				project.Element("Auxiliary" + (i + 1)).GetEquation().SetEquation(equations[i]);
			}
			project.Form.Model.Model().Specs().StopTime = 50;
			return project;
		}

		/// <summary>
		/// A queue and a server written as equations: transacts come by an exponential stream
		/// of the mean gap 1, queue for the facility, hold it for the service time and leave; the
		/// queue's content grows when the service time exceeds the gap and stays near zero when it
		/// is far below, and the facility is in use while a transact holds it.
		/// </summary>
		[AvaloniaTheory]
		[InlineData(2.0, 10, 1)]
		[InlineData(0.01, 0, 0)]
		public void QueueAndServerModelRuns(double service, double least, double most)
		{
			using (Project project = Process("Queue.create()", "Facility.create()",
				"do! Block.runByStream(Stream.exponential(1), Block.queue(Auxiliary1) >>> Block.seize(Auxiliary2) >>> Block.depart(Auxiliary1) >>> Block.advance(" + service.ToString(System.Globalization.CultureInfo.InvariantCulture) + ") >>> Block.release(Auxiliary2) >>> Block.terminate)",
				"Queue.content(Auxiliary1)", "Facility.utilisationCount(Auxiliary2)"))
			{
				project.Form.Model.Model().Specs().Randomness = PriorityLevel.SimpleWithSeed;
				project.Form.Model.Model().Specs().RandomSeed = 7;
				SimulationJob job = Run(project);
				Assert.InRange(TableValue(job, "Auxiliary4"), least, least == 0 ? 1 : 1000);
				Assert.InRange(TableValue(job, "Auxiliary5"), most == 0 ? 0 : 1, 1);
			}
		}

		/// <summary>
		/// The process forms in equations give what the run makes of them, read at the stop
		/// time 50 from the last auxiliary; the transacts come at 1, 2, 3, ... (Stream.random(1, 1)).
		/// </summary>
		[AvaloniaTheory]
		// an attribute read: each transact waits in the queue for the time its attribute holds
		[InlineData(2.5, "Queue.create()", "do! Block.runByStream(Stream.random(1, 1), Block.assign(transact.d <- 2.5) >>> Block.queue(Auxiliary1) >>> Block.advance(transact.d) >>> Block.depart(Auxiliary1) >>> Block.terminate)", "SamplingStats.mean(Queue.waitTime(Auxiliary1))")]
		// a condition on an attribute selects the block
		[InlineData(49, "Queue.create()", "do! Block.runByStream(Stream.random(1, 1), Block.assign(transact.x <- 0) >>> Block.select(if transact.x > 0 then Block.terminate else Block.queue(Auxiliary1) >>> Block.terminate))", "Queue.content(Auxiliary1)")]
		// a storage of 2 units held by the first two transacts has none left
		[InlineData(0, "Storage.create(2)", "do! Block.runByStream(Stream.random(1, 1), Block.enter(Auxiliary1) >>> Block.advance(100) >>> Block.leave(Auxiliary1) >>> Block.terminate)", "Storage.content(Auxiliary1) + Storage.capacity(Auxiliary1) - 2")]
		// a counter and a reference count the transacts made at 1, 2, ..., 49
		[InlineData(98, "TransactCounter.create()", "Ref.create(0)", "do! Block.runByStream(Stream.random(1, 1), Block.count(Auxiliary1) >>> Block.assign(ref(Auxiliary2) <- ref(Auxiliary2) + 1) >>> Block.terminate)", "TransactCounter.totalCount(Auxiliary1) + ref(Auxiliary2)")]
		// 30 transacts taken from a stream, each enqueued by 2
		[InlineData(60, "Queue.create()", "do! Block.run(GeneratorBlock.byStream(Stream.take(Stream.randomInt(1, 1), 30)), Block.queue(Auxiliary1, 2) >>> Block.depart(Auxiliary1, 2) >>> Block.terminate)", "Queue.enqueueCount(Auxiliary1)")]
		// a transact split in 2 goes on with its 2 copies
		[InlineData(147, "Queue.create()", "do! Block.runByStream(Stream.random(1, 1), Block.split(2, Block.queue(Auxiliary1) >>> Block.terminate) >>> Block.queue(Auxiliary1) >>> Block.terminate)", "Queue.content(Auxiliary1)")]
		// transacts by a signal stay in a link chain
		[InlineData(1, "LinkChain.createByPriorities()", "do! Block.runBySignal(Signal.merge(Signal.exponential(1), Signal.empty), Block.linkByPriority(Auxiliary1, 1))", "if LinkChain.queueLength(Auxiliary1) > 10 and TimingStats.max(LinkChain.queueLengthStats(Auxiliary1)) == LinkChain.queueLength(Auxiliary1) then 1 else 0")]
		// statistics made and read in equations
		[InlineData(2, "SamplingStats.add(1, SamplingStats.add(3, SamplingStats.emptyFloats))", "SamplingStats.mean(SamplingStats.append(Auxiliary1, SamplingStats.add(2, SamplingStats.emptyFloats))) + TimingStats.count(TimingStats.add(1, 2, TimingStats.emptyFloats)) - 1")]
		// each transact preempts the facility, holds it and returns it; transfer to a block ends it
		[InlineData(49, "Facility.create()", "do! Block.runByStream(Stream.random(1, 1), Block.preempt(Auxiliary1, priorityMode=true, removalMode=true, transfer(Block.terminate) via transact.r) >>> Block.advance(0.5) >>> Block.return(Auxiliary1) >>> Block.transfer(Block.terminate))", "Facility.captureCount(Auxiliary1)")]
		// transacts linked at 1, 2, ..., 49, one unlinked at 2, 4, ..., 48
		[InlineData(25, "LinkChain.createFIFO()", "do! Block.runByStream(Stream.random(1, 1), Block.link(Auxiliary1))", "do! Block.runByStream(Stream.random(2, 2), Block.unlinkN(Auxiliary1, transfer(Block.terminate), 1) >>> Block.terminate)", "LinkChain.queueLength(Auxiliary1)")]
		// a storage of 2 units held 1.5 by transacts that come every 1 keeps none waiting
		[InlineData(0, "Storage.create(2)", "do! Block.runByStream(Stream.random(1, 1), Block.enter(Auxiliary1, 1) >>> Block.advance(1.5) >>> Block.leave(Auxiliary1, 1) >>> Block.terminate)", "Storage.totalWaitTime(Auxiliary1) + SamplingStats.max(Storage.waitTime(Auxiliary1)) + Storage.queueLength(Auxiliary1)")]
		// each transact awaits two changes of a reference changed at 13.25, 26.5 and 39.75: those come at 27 to 49 still wait
		[InlineData(23, "Queue.create()", "Ref.create(0)", "do! Block.runByStream(Stream.random(1, 1), Block.queue(Auxiliary1) >>> Block.await(Ref.changed(Auxiliary2)) >>> Block.await(transact.a <- Ref.changed(Auxiliary2)) >>> Block.depart(Auxiliary1) >>> Block.terminate)", "do! Block.runByStream(Stream.random(13.25, 13.25), Block.assign(ref(Auxiliary2) <- ref(Auxiliary2) + 1) >>> Block.terminate)", "Queue.content(Auxiliary1)")]
		// transacts that held the facility 0.5 each are unlinked at 2.2, 4.4, ..., 24.2 while its total holding time is below 12: those linked at 24.5 to 49.5 stay
		[InlineData(26, "Facility.create()", "LinkChain.createFIFO()", "do! Block.runByStream(Stream.random(1, 1), Block.seize(Auxiliary1) >>> Block.advance(0.5) >>> Block.release(Auxiliary1) >>> Block.link(Auxiliary2))", "do! Block.runByStream(Stream.random(2.2, 2.2), Block.unlink(Auxiliary2, transfer(Block.terminate) if Facility.totalHoldingTime(Auxiliary1) < 12) >>> Block.terminate)", "LinkChain.queueLength(Auxiliary2)")]
		public void ProcessFormsGiveTheirValues(double expected, params string[] equations)
		{
			using (Project project = Process(equations))
			{
				Assert.Equal(expected, TableValue(Run(project), "Auxiliary" + equations.Length), 9);
			}
		}

		/// <summary>The chart of the results window is drawn from the run's series; Reset drops the results.</summary>
		[AvaloniaFact]
		public void ChartShowsTheRunAndResetDropsIt()
		{
			using (Project project = Decay(ViewState.Euler))
			{
				SimulationJob job = Run(project);
				Image chart = PanelOf(Provider<Charts.ChartProvider>(job), "Canvas").Children.OfType<Image>().Single();
				Assert.NotNull(chart.Source);

				project.Form.SimulationPanel.ResetModel();
				Assert.False(job.IsRunning);
				Assert.False(project.Form.SimulationPanel.IsComplete);
			}
		}

		/// <summary>The results window lists the last values of every run, a row for each run after the names.</summary>
		[AvaloniaFact]
		public void LastValuesOfEveryRunAreListed()
		{
			using (Project project = Decay(ViewState.Euler))
			{
				project.Form.Model.Model().Queue().RunCount = 2;
				SimulationJob job = Run(project);
				string[] rows = PanelOf(Provider<Charts.SignalProvider>(job), "hostPanel").Children.OfType<TextBox>().Single().Text.Trim().Split('\n');
				string[] names = rows[0].Split(',');
				Assert.Equal(new[] { "Run", "0", "1" }, rows.Select(row => row.Split(',')[0]));
				Assert.Equal(100 * Math.Pow(0.95, 20), double.Parse(rows[2].Split(',')[Array.IndexOf(names, "Stock1")], System.Globalization.CultureInfo.InvariantCulture), 9);
			}
		}

		/// <summary>The randomness, the seed and the run count reach the runs: a random draw differs from run to run with the strong generator, and the seeded generator draws the same again when the model is started again.</summary>
		[AvaloniaFact]
		public void RandomnessSeedAndRunCountReachTheRuns()
		{
			using (Project project = Decay(ViewState.Euler))
			{
				project.Element("Auxiliary1").GetEquation().SetEquation("random(0, 1)");
				project.Form.Model.Model().Queue().RunCount = 3;
				Func<string[]> draws = () =>
				{
					SimulationJob job = Run(project);
					string[] rows = PanelOf(Provider<Charts.SignalProvider>(job), "hostPanel").Children.OfType<TextBox>().Single().Text.Trim().Split('\n');
					int column = Array.IndexOf(rows[0].Split(','), "Auxiliary1");
					project.Form.SimulationPanel.ResetModel();
					return rows.Skip(1).Select(row => row.Split(',')[column]).ToArray();
				};
				Assert.Equal(3, draws().Distinct().Count());

				project.Form.Model.Model().Specs().Randomness = PriorityLevel.SimpleWithSeed;
				project.Form.Model.Model().Specs().RandomSeed = 7;
				Assert.Equal(draws(), draws());
			}
		}

		/// <summary>A run with a small time step goes on to the stop time (the most steps logged limit only a logged run).</summary>
		[AvaloniaFact]
		public void SmallTimeStepRunsToTheStopTime()
		{
			using (Project project = Decay(ViewState.Euler))
			{
				project.Form.Model.Model().Specs().DTime = 0.01;
				Assert.Equal(100 * Math.Pow(0.999, 1000), TableValue(Run(project), "Stock1"), 9);
			}
		}

		/// <summary>A logged run with a small time step goes on to the stop time when its steps are within the most steps logged.</summary>
		[AvaloniaFact]
		public void LoggedRunWithSmallTimeStepRunsToTheStopTime()
		{
			using (Project project = Decay(ViewState.Euler))
			{
				project.Form.Model.Model().Specs().DTime = 0.01;
				project.Form.Model.Model().Queue().IsLogging = true;
				Assert.Equal(100 * Math.Pow(0.999, 1000), TableValue(Run(project), "Stock1"), 9);
			}
		}

		/// <summary>Stop, as the menu and the toolbar give it, ends the runs before their count is reached.</summary>
		[AvaloniaFact]
		public void StopEndsTheRunsBeforeTheirCount()
		{
			using (Project project = Decay(ViewState.Euler))
			{
				project.Form.Model.Model().Queue().RunCount = 1000;
				project.Form.SimulationPanel.TryStartSimulation();
				SimulationJob job = project.Form.Model.ModelSource.Job;
				Assert.True(job.IsRunning);
				project.Form.SimulationPanel.ResetModel();
				for (int i = 0; i < 3000 && job.IsRunning; i++)
				{
					Thread.Sleep(10);
					Dispatcher.UIThread.RunJobs();
				}
				Dispatcher.UIThread.RunJobs();
				Assert.False(job.IsRunning);
				Assert.False(project.Form.SimulationPanel.IsResetAllowed);
				// A table shown has a header, then a caption and a grid for each run that ended; none
				// is shown when no run began.
				Assert.InRange(PanelOf(Provider<Charts.TableProvider>(job), "hostPanel").Children.Count, 0, 1 + 2 * 999);
			}
		}

		/// <summary>A run of 10^7 steps is under way at once (its first step reaches the text report within 3 s, where holding every step at the start took over 7 s), and Stop ends it.</summary>
		[AvaloniaFact]
		public void StopEndsALongRunAtOnce()
		{
			using (Project project = Decay(ViewState.Euler))
			{
				project.Form.Model.Model().Specs().DTime = 1e-6;
				project.Form.SimulationPanel.TryStartSimulation();
				SimulationJob job = project.Form.Model.ModelSource.Job;
				var stepped = new ManualResetEventSlim();
				Provider<Charts.TextReportProvider>(job).StopCondition = new Simulation.Qualeto.Eventive<bool>(Microsoft.FSharp.Core.FuncConvert.FromFunc<Simulation.Qualeto.Point, bool>(p =>
				{
					stepped.Set();
					return true;
				}));
				Assert.True(stepped.Wait(3000));
				project.Form.SimulationPanel.ResetModel();
				for (int i = 0; i < 3000 && job.IsRunning; i++)
				{
					Thread.Sleep(10);
					Dispatcher.UIThread.RunJobs();
				}
				Assert.False(job.IsRunning);
			}
		}

		/// <summary>The text report of a run of many steps has a line for each integration time, and lays out only the lines in view.</summary>
		[AvaloniaFact]
		public void TextReportLaysOutOnlyTheLinesInView()
		{
			using (Project project = Decay(ViewState.Euler))
			{
				project.Form.Model.Model().Specs().DTime = 0.001;
				ListBox report = PanelOf(Provider<Charts.TextReportProvider>(Run(project)), "Canvas").Children.OfType<ListBox>().Single();
				Dispatcher.UIThread.RunJobs();
				Assert.Equal(1 + 10001, report.ItemCount);
				Assert.InRange(report.GetRealizedContainers().Count(), 1, 100);
			}
		}

		/// <summary>A model with a name that nothing defines is not run; the window says it is unresolved and the source names the name.</summary>
		[AvaloniaFact]
		public void UnresolvedNameShowsItsMessage()
		{
			using (Project project = Decay(ViewState.Euler))
			{
				project.Element("Flow1").GetEquation().SetEquation("Stock1 * k");
				project.Form.SimulationPanel.TryStartSimulation();
				var message = Assert.IsType<MessageControl>(project.Form.Popup.GetContent());
				Assert.False(project.Form.Model.ModelSource.HasJob);
				Assert.Contains("k: the name is not defined", project.Form.Model.ModelSource.Errors);
			}
		}

		/// <summary>An equation's errors come from its reading: an incomplete or unreadable equation, an unknown function, a wrong count of arguments, a table's point that is not a pair of numbers, an index of an array with no range, a block's phrase not written as the editor offers it.</summary>
		[AvaloniaTheory]
		[InlineData("Stock1 *", "Incomplete expression")]
		[InlineData("(Stock1 + 1", "Expected the right parenthesis")]
		[InlineData("if Stock1 > 1 then 2", "Expected the 'else' keyword")]
		[InlineData("Stock1 = 1", "Invalid token = in the current context")]
		[InlineData("foo(Stock1)", "Unknown function: foo")]
		[InlineData("abs(Stock1, 2)", "The function abs takes 1 argument")]
		[InlineData("table((0, 0), (1, Stock1))(2)", "The table takes its points as pairs of numbers (x, y)")]
		[InlineData("Block.seize(Stock1, 2)", "The function Block.seize takes 1 argument")]
		[InlineData("Block.assign(Stock1)", "The function Block.assign takes its arguments as the equation editor offers them")]
		[InlineData("[ i | i <- ]", "Invalid token ] in the current context")]
		public void EquationErrorsAreShown(string equation, string error)
		{
			using (Project project = Open())
			{
				project.Design.ToolBar.SelectTool(DesignTool.Stock);
				Click(project, 100, 100);
				Click(project, 110, 110);
				DiagramPageTests.ClickWindowMenu(project.Form, "Equation");
				Dispatcher.UIThread.RunJobs();
				var form = (RenreNex.UI.Equations.EquationForm)typeof(ProjectForm).GetField("editEquationForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(project.Form);
				var editor = form.DiagramEditor;
				editor.GetLogicalDescendants().OfType<TextBox>().ElementAt(1).Text = equation;
				editor.GetLogicalDescendants().OfType<Button>().Single(b => b.Content as string == "Apply").RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
				Assert.Equal(error, editor.GetLogicalDescendants().OfType<TextBlock>().Last().Text);
				Assert.Equal("", project.Element("Stock1").GetEquation().GetEquation());
			}
		}

		/// <summary>
		/// Compile the exported Model.cs and Run.cs against the libraries the exported project
		/// names, run the program and give what it writes.
		/// </summary>
		private static string RunExported(string folder, string library)
		{
			var trees = new[] { "Model.cs", "Run.cs" }.Select(f => Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(File.ReadAllText(System.IO.Path.Combine(folder, f))));
			string runtime = System.IO.Path.GetDirectoryName(typeof(object).Assembly.Location);
			var references = Directory.GetFiles(runtime, "*.dll").Where(f => !System.IO.Path.GetFileName(f).StartsWith("Microsoft.VisualBasic"))
				.Concat(new[] { "RenreNex.Basis.Controls.dll", "Simulation.Qualeto.dll", "FSharp.Core.dll" }.Select(f => System.IO.Path.Combine(library, f)))
				.Select(f => (Microsoft.CodeAnalysis.MetadataReference)Microsoft.CodeAnalysis.MetadataReference.CreateFromFile(f));
			var compilation = Microsoft.CodeAnalysis.CSharp.CSharpCompilation.Create("Exported", trees, references,
				new Microsoft.CodeAnalysis.CSharp.CSharpCompilationOptions(Microsoft.CodeAnalysis.OutputKind.ConsoleApplication));
			using (var image = new MemoryStream())
			{
				var result = compilation.Emit(image);
				Assert.True(result.Success, string.Join("\n", result.Diagnostics.Where(d => d.Severity == Microsoft.CodeAnalysis.DiagnosticSeverity.Error)));
				TextWriter console = Console.Out;
				var output = new StringWriter();
				Console.SetOut(output);
				try
				{
					Assembly.Load(image.ToArray()).EntryPoint.Invoke(null, null);
				}
				finally
				{
					Console.SetOut(console);
				}
				return output.ToString();
			}
		}

		/// <summary>After a run, the application is exported beside the model's code, the four files from their templates with nothing left to fill; it runs with the project's method, randomness, seed and run count to the values of the program's runs.</summary>
		[AvaloniaFact]
		public void ExportedApplicationHasItsFourFilesFilledIn()
		{
			string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				using (Project project = Decay(ViewState.Euler))
				{
					project.Element("Auxiliary1").GetEquation().SetEquation("random(0, 0.2)");
					project.Form.Model.Model().Queue().RunCount = 2;
					project.Form.Model.Model().Specs().Randomness = PriorityLevel.SimpleWithSeed;
					project.Form.Model.Model().Specs().RandomSeed = 7;
					string[] rows = PanelOf(Provider<Charts.SignalProvider>(Run(project)), "hostPanel").Children.OfType<TextBox>().Single().Text.Trim().Split('\n');
					int column = Array.IndexOf(rows[0].Split(','), "Stock1");
					Assert.True(project.Form.SimulationPanel.IsComplete);
					typeof(ProjectSimulation).GetMethod("ExportApplication", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(project.Form.SimulationPanel, new object[] { folder, project.Path });

					Assert.Equal(new[] { "Directory.Build.props", "Model.cs", "Model.csproj", "README.txt", "Run.cs" }, Directory.GetFiles(folder).Select(System.IO.Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
					foreach (string file in Directory.GetFiles(folder))
					{
						Assert.DoesNotContain("${", File.ReadAllText(file));
					}
					Assert.Contains("context.StopTime = 10;", File.ReadAllText(System.IO.Path.Combine(folder, "Run.cs")));
					string library = System.IO.Path.GetDirectoryName(typeof(ProjectSimulation).Assembly.Location);
					Assert.Contains("<RenreNexLib>" + library + "</RenreNexLib>", File.ReadAllText(System.IO.Path.Combine(folder, "Directory.Build.props")));
					Assert.IsType<MessageControl>(project.Form.Popup.GetContent());
					string[] runs = RunExported(folder, library).Split("run = ");
					Assert.Equal(1 + 2 * 21, runs.Length);
					for (int run = 0; run < 2; run++)
					{
						string stop = runs[21 * (run + 1)];
						Assert.StartsWith(run + ", t = 10", stop);
						Assert.Contains("Stock1 = " + rows[run + 1].Split(',')[column].Trim() + "\n", stop);
					}
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		private sealed class HostBinding : global::App.Contexts.BindingBase
		{
		}

		private sealed class RecordingProvider : global::Simulation.Qualeto.Experiments.IExperimentProvider<global::Simulation.Qualeto.Experiments.ExperimentWriter>, global::Simulation.Qualeto.Experiments.IExperimentRenderer
		{
			public int Renderers;

			public global::Simulation.Qualeto.Experiments.IExperimentRenderer CreateRenderer(global::Simulation.Qualeto.Experiments.ExperimentContext<global::Simulation.Qualeto.Experiments.ExperimentWriter> context)
			{
				Renderers++;
				return this;
			}

			public void BeginRendering()
			{
			}

			public global::Simulation.Qualeto.Eventive<IDisposable> Simulate(global::Simulation.Qualeto.PredefinedSignalSet signals, global::Simulation.Qualeto.Results.ResultSet results)
			{
				return null;
			}

			public void EndRendering()
			{
			}
		}

		/// <summary>
		/// The experiment runner of a model's host runs the experiment it is given: its providers
		/// are asked for their renderers.
		/// </summary>
		[Fact]
		public void ExperimentRunnerRunsTheExperiment()
		{
			var host = new global::App.Contexts.SimulationHost(new HostBinding());
			global::Commands.ChangeTracker runner = host.GetOrCreateState(new global::Commands.ListSettings(), global::Commands.SortMode.Ascending, "Model");
			var provider = new RecordingProvider();
			runner.Run(new global::Commands.ExperimentContext(new global::Simulation.Qualeto.Experiments.Experiment(), new SimulationContext(), global::Commands.RunMode.Interactive, 1, new[] { provider }), 0, 0);
			Assert.True(runner.IsRunning);
			Assert.Equal(1, provider.Renderers);
			runner.Cancel();
		}
	}
}
