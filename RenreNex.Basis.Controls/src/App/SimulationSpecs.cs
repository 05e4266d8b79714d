using System;
using App.Selection;

namespace App
{
	/// <summary>
	/// The specs of a project's simulation: the time span and step, the method of integration,
	/// the random generator with its seed, and the number of runs.
	/// </summary>
	public class SimulationSpecs
	{
		public SimulationSpecs()
		{
			StartTime = 0.0;
			StopTime = 100.0;
			DTime = 1.0;
			Method = ViewState.RungeKutta4;
			Randomness = PriorityLevel.Strong;
			RandomSeed = 0;
			RunCount = 1;
		}

		public double StartTime { get; set; }

		public double StopTime { get; set; }

		public double DTime { get; set; }

		public ViewState Method { get; set; }

		public PriorityLevel Randomness { get; set; }

		public int RandomSeed { get; set; }

		public int RunCount { get; set; }

		public SimulationSpecs Clone()
		{
			return (SimulationSpecs)MemberwiseClone();
		}

		public bool SameAs(SimulationSpecs other)
		{
			return StartTime == other.StartTime && StopTime == other.StopTime && DTime == other.DTime
				&& Method == other.Method && Randomness == other.Randomness
				&& RandomSeed == other.RandomSeed && RunCount == other.RunCount;
		}
	}

	/// <summary>
	/// How the runs of a project's simulation are queued: their number, whether they are
	/// logged, the time a rerun advances, and the most steps logged.
	/// </summary>
	public class SimulationQueue
	{
		public SimulationQueue()
		{
			RunCount = 1;
			TimePeriod = 1.0;
			SpecsLoggingMaxCount = 1000;
		}

		public int RunCount { get; set; }

		public bool IsLogging { get; set; }

		public double TimePeriod { get; set; }

		public int SpecsLoggingMaxCount { get; set; }

		public SimulationQueue Clone()
		{
			return (SimulationQueue)MemberwiseClone();
		}

		public bool SameAs(SimulationQueue other)
		{
			return RunCount == other.RunCount && IsLogging == other.IsLogging
				&& TimePeriod == other.TimePeriod && SpecsLoggingMaxCount == other.SpecsLoggingMaxCount;
		}
	}
}
