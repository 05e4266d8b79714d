/*
 * Builds a small equations assistant: a header label above a scrolling-height list of lexemes that
 * is filled once with a fixed catalogue. The static constructor reads the header text from
 * resources a single time, and each instance constructor then uses that shared string, fills its
 * own LexemeListControl and stacks the two in a DockPanel. The list is kept in a field so that
 * GetPalette can hand the displayed control to callers. There is no other state, and nothing in
 * the panel changes after construction.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Resources;
using App.Tree;

namespace RenreNex.UI.Equations
{
	/// <summary>Represents an assistant panel for the model equations. 
	/// </summary>
	public class AssistantPanel : UserControl
	{		
		
		/// <summary>
		/// Loaded once per type by the static constructor and shared by every panel.
		/// </summary>
		private static string constructText = null;

		/// <summary>
		/// Assigned once in the instance constructor and never replaced, so the control that
		/// GetPalette returns is the one inside this panel's layout. Each panel owns a separate
		/// list instance even though the lexeme values added to it are the same for every panel.
		/// </summary>
		private LexemeListControl lexemesListBox;

		/// <summary>
		/// The runtime runs this before the first instance constructor, so constructText is already
		/// set when a constructor copies it into the header. If it throws, the type stays unusable
		/// for the rest of the application domain, and every later attempt to create a panel fails
		/// with the same TypeInitializationException.
		/// </summary>
		static AssistantPanel()
		{
			// Reads the resources named after this type's full name. A missing resource set throws
			// here, which surfaces as a TypeInitializationException on first use of the panel.
			ResourceManager resourceManager = new ResourceManager(typeof(AssistantPanel));        
			// GetString returns null for a missing key, which leaves the header label blank.
			constructText = resourceManager.GetString("constructText"); 
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="T:RenreNex.UI.Equations.AssistantPanel" /> class.
		/// </summary>
		public AssistantPanel()
		{
			// Each panel creates its own Label, but all of them show the one string read at type
			// initialization. GetString without a culture argument uses the current UI culture at
			// that moment. A UI culture change made after the first panel exists therefore does
			// not alter the header of panels created later.
			Label header = new Label();
			header.Content = constructText;			

			// lexemes
			
			lexemesListBox = new LexemeListControl();
			// The list has to span the full width that the DockPanel gives its remaining space, so
			// the list's left and right edges line up with the header above it.
			lexemesListBox.HorizontalAlignment = HorizontalAlignment.Stretch;
			// Stretch lets the list fill the height that the panel below leaves after the header.
			lexemesListBox.VerticalAlignment   = VerticalAlignment.Stretch;
			// Entries are appended one at a time in this order, so their indices follow this
			// listing and any ItemAdded handler runs once per entry. Each Lexeme must be a
			// ListItem, or AddRange throws partway through.
			lexemesListBox.Lexemes.AddRange(new Lexeme[]
			{				
				Lexemes.ArrayComprehension1D,
				Lexemes.ArrayComprehension2D,
				Lexemes.ArrayComprehensionMD,
				Lexemes.ComposeBlock,
				Lexemes.Abs,
				Lexemes.ArcCosine,
				Lexemes.ArcSine,
				Lexemes.ArcTangent,
				Lexemes.ArcTangent2,
				Lexemes.RandomBinomial,
				Lexemes.RandomBinomialParameter,
				Lexemes.Conveyor,
				Lexemes.ConveyorWithDelay,
				Lexemes.ConveyorWithCapacity,
				Lexemes.ConveyorWithInitialValue,
				Lexemes.Cosine,
				Lexemes.HyperbolicCosine,
				Lexemes.CosineWave,
				Lexemes.Delay,
				Lexemes.DelayWithInitial,
				Lexemes.Delay3,
				Lexemes.Delay3WithInitial,
				Lexemes.DelayN,
				Lexemes.DelayNWithInitial,
				Lexemes.Discrete,
				Lexemes.DiscreteConditional,
				Lexemes.DoAction,
				Lexemes.TimeStep,
				Lexemes.RandomErlang,
				Lexemes.RandomErlangParameter,
				Lexemes.Exponential,
				Lexemes.RandomExponential,
				Lexemes.RandomExponentialParameter,
				Lexemes.False,
				Lexemes.Forecast,
				Lexemes.ArrayUpperBound,
				Lexemes.ArrayUpperBoundByDimension,
				Lexemes.Conditional,
				Lexemes.Infinity,
				Lexemes.Init,
				Lexemes.IntegerPart,
				Lexemes.Integral,
				Lexemes.Leakflow,
				Lexemes.ArrayLength,
				Lexemes.ArrayLengthByDimension,
				Lexemes.NaturalLogarithm,
				Lexemes.Logarithm,
				Lexemes.ArrayLowerBound,
				Lexemes.ArrayLowerBoundByDimension,
				Lexemes.NotANumber,
				Lexemes.RandomNormal,
				Lexemes.RandomNormalParameter,
				Lexemes.NetPresentValue,
				Lexemes.NetPresentValueExpected,
				Lexemes.Max,
				Lexemes.ArrayMax,
				Lexemes.Mean,
				Lexemes.ArrayMean,
				Lexemes.Min,
				Lexemes.ArrayMin,
				Lexemes.Modulo,
				Lexemes.Outflow,
				Lexemes.Overflow,
				Lexemes.Pi,
				Lexemes.RandomPoisson,
				Lexemes.RandomPoissonParameter,
				Lexemes.Power,
				Lexemes.Product,
				Lexemes.ArrayProduct,
				Lexemes.Pulse,
				Lexemes.PulseRepeated,
				Lexemes.Ramp,
				Lexemes.RandomUniform,
				Lexemes.RandomInteger,
				Lexemes.RandomIntegerParameter,
				Lexemes.RandomParameter,
				Lexemes.Round,
				Lexemes.RunCount,
				Lexemes.RunIndex,
				Lexemes.Sine,
				Lexemes.HyperbolicSine,
				Lexemes.SineWave,
				Lexemes.Smooth,
				Lexemes.SmoothWithInitial,
				Lexemes.Smooth3,
				Lexemes.Smooth3WithInitial,
				Lexemes.SmoothN,
				Lexemes.SmoothNWithInitial,
				Lexemes.Sqrt,
				Lexemes.StartTime,
				Lexemes.UnitStepTime,
				Lexemes.StepWithHeight,
				Lexemes.StopTime,
				Lexemes.Sum,
				Lexemes.ArraySum,
				Lexemes.Table,
				Lexemes.TableLookup,
				Lexemes.Tangent,
				Lexemes.HyperbolicTangent,
				Lexemes.CurrentTime,
				Lexemes.TransactAttribute,
				Lexemes.RandomTriangular,
				Lexemes.RandomTriangularParameter,
				Lexemes.Trend,
				Lexemes.True,
				Lexemes.AdvanceBlock,
				Lexemes.AssembleBlock,
				Lexemes.AssignBlock,
				Lexemes.AssignReferenceBlock,
				Lexemes.AwaitBlock,
				Lexemes.AwaitAssignBlock,
				Lexemes.CountBlock,
				Lexemes.DepartBlock,
				Lexemes.DepartByDecrementBlock,
				Lexemes.EnterBlock,
				Lexemes.EnterByDecrementBlock,
				Lexemes.GatherBlock,
				Lexemes.IdentityBlock,
				Lexemes.LeaveBlock,
				Lexemes.LeaveByIncrementBlock,
				Lexemes.LinkBlock,
				Lexemes.LinkByPriorityBlock,
				Lexemes.MatchChainBlock,
				Lexemes.PreemptBlock,
				Lexemes.PreemptBlockWithFlags,
				Lexemes.PreemptBlockViaTransfer,
				Lexemes.PriorityBlock,
				Lexemes.QueueBlock,
				Lexemes.QueueByIncrementBlock,
				Lexemes.ReleaseBlock,
				Lexemes.ReturnBlock,
				Lexemes.RunBlock,
				Lexemes.RunBySignalBlock,
				Lexemes.RunByStreamBlock,
				Lexemes.SeizeBlock,
				Lexemes.SelectBlock,
				Lexemes.SplitBlock,
				Lexemes.TerminateBlock,
				Lexemes.TransferBlock,
				Lexemes.UnlinkBlock,
				Lexemes.UnlinkByPredicateBlock,
				Lexemes.UnlinkNBlock,
				Lexemes.FacilityCaptureCount,
				Lexemes.FacilityCount,
				Lexemes.FacilityCountStats,
				Lexemes.CreateFacility,
				Lexemes.FacilityHoldingTime,
				Lexemes.FacilityIsInterrupted,
				Lexemes.FacilityQueueLength,
				Lexemes.FacilityQueueLengthStats,
				Lexemes.FacilityTotalHoldingTime,
				Lexemes.FacilityTotalWaitTime,
				Lexemes.FacilityUtilisationCount,
				Lexemes.FacilityUtilisationCountStats,
				Lexemes.FacilityWaitTime,
				Lexemes.GeneratorBlockBySignal,
				Lexemes.GeneratorBlockByStream,
				Lexemes.LinkChainAverageResidenceTime,
				Lexemes.CreateLinkChainFifo,
				Lexemes.CreateLinkChainLifo,
				Lexemes.CreateLinkChainSiro,
				Lexemes.CreateLinkChainByPriorities,
				Lexemes.LinkChainQueueLength,
				Lexemes.LinkChainQueueLengthStats,
				Lexemes.LinkChainTotalWaitTime,
				Lexemes.LinkChainWaitTime,
				Lexemes.CreateMatchChain,
				Lexemes.QueueContent,
				Lexemes.QueueContentStats,
				Lexemes.CreateQueue,
				Lexemes.QueueEnqueueCount,
				Lexemes.QueueNonZeroEntryWaitTime,
				Lexemes.QueueWaitTime,
				Lexemes.QueueZeroEntryEnqueueCount,
				Lexemes.RefValue,
				Lexemes.RefChanged,
				Lexemes.CreateRef,
				Lexemes.SamplingStatsAdd,
				Lexemes.SamplingStatsAppend,
				Lexemes.SamplingStatsCount,
				Lexemes.SamplingStatsDeviation,
				Lexemes.EmptyFloatSamplingStats,
				Lexemes.EmptyIntSamplingStats,
				Lexemes.SamplingStatsMax,
				Lexemes.SamplingStatsMean,
				Lexemes.SamplingStatsMean2,
				Lexemes.SamplingStatsMin,
				Lexemes.SamplingStatsVariance,
				Lexemes.EmptySignal,
				Lexemes.ExponentialSignal,
				Lexemes.MergeSignal,
				Lexemes.StorageAverageHoldingTime,
				Lexemes.StorageCapacity,
				Lexemes.StorageContent,
				Lexemes.StorageContentStats,
				Lexemes.StorageContentUtilisation,
				Lexemes.StorageContentUtilisationStats,
				Lexemes.CreateStorage,
				Lexemes.StorageQueueLength,
				Lexemes.StorageQueueLengthStats,
				Lexemes.StorageTotalWaitTime,
				Lexemes.StorageUsedContent,
				Lexemes.StorageUseCount,
				Lexemes.StorageWaitTime,
				Lexemes.RandomBinomialStream,
				Lexemes.EmptyStream,
				Lexemes.RandomErlangStream,
				Lexemes.RandomExponentialStream,
				Lexemes.RandomNormalStream,
				Lexemes.RandomPoissonStream,
				Lexemes.RandomIntegerStream,
				Lexemes.RandomStream,
				Lexemes.StreamTake,
				Lexemes.RandomTriangularStream,
				Lexemes.TimingStatsAdd,
				Lexemes.TimingStatsCount,
				Lexemes.TimingStatsDeviation,
				Lexemes.EmptyFloatTimingStats,
				Lexemes.EmptyIntTimingStats,
				Lexemes.TimingStatsLast,
				Lexemes.TimingStatsLastTime,
				Lexemes.TimingStatsMax,
				Lexemes.TimingStatsMaxTime,
				Lexemes.TimingStatsMean,
				Lexemes.TimingStatsMean2,
				Lexemes.TimingStatsMin,
				Lexemes.TimingStatsMinTime,
				Lexemes.TimingStatsStartTime,
				Lexemes.TimingStatsSum,
				Lexemes.TimingStatsSum2,
				Lexemes.TimingStatsVariance,
				Lexemes.TransactCounterCount,
				Lexemes.CreateTransactCounter,
				Lexemes.TransactCounterRate,
				Lexemes.TransactCounterTotalCount
			});			

			// layout

			DockPanel panel = new DockPanel();
			// The header docks at the top and the list, added last, fills the remaining height.
			DockPanel.SetDock(header, Dock.Top);
			// The order in which children are added matters here. A DockPanel lays out its
			// children in sequence, and by default it lets the last child fill the space left
			// over. If the list were added before the header, the header would become the filling
			// child. The list would then fall back to the default Left dock and take only its own
			// width.
			panel.Children.Add(header);
			// The list gets no Dock value of its own. It is placed by being the last child, so any
			// element added after it would take over the fill role, and the list would shrink to
			// its natural width on the left.
			panel.Children.Add(lexemesListBox);
			// The DockPanel becomes the panel's only content. Replacing Content later would remove
			// the header and the list from view. GetPalette would still return the list, which
			// would then no longer be displayed.
			this.Content = panel;
		}

		/// <summary>
		/// Gets the lexemes list box.
		/// </summary>
		/// <returns>Returns the lexemes list box.</returns>
		public LexemeListControl GetPalette()
		{
			// Always returns the same instance that this panel displays.
			return lexemesListBox;
		}
	}
}
