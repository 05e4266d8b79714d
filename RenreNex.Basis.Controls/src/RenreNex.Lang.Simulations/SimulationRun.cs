using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;
using Simulation.Qualeto.Blocks;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a simulation run that is supported by the simulation context when generating code.
	/// </summary>
	public class SimulationRun
	{
		private readonly SimulationContext ctx;
		private readonly Simulation.Qualeto.Run run;
		private readonly int runIndex;
		private readonly int runCount;

		/// <summary>
		/// Each run has its own result model, apart from the one in the context, so refs made here
		/// belong to this run only.
		/// </summary>
		private readonly ResultModel model = new ResultModel ();

		/// <summary>
		/// Initialize a new instance of the simulation run.
		/// </summary>
		public SimulationRun (SimulationContext ctx, Run run, int runIndex, int runCount)
		{
			this.ctx = ctx;
			this.run = run;
			this.runIndex = runIndex;
			this.runCount = runCount;
		}

		/// <summary>
		/// Return the context associated with the run.
		/// </summary>
		public SimulationContext Context
		{
			get
			{
				return this.ctx;
			}
		}
		
		/// <summary>
		/// Return the Qualeto run object.
		/// </summary>
		public Run Run
		{
			get
			{
				return this.run;
			}
		}
		
		/// <summary>
		/// Return the Qualeto result model.
		/// </summary>
		public ResultModel ResultModel
		{
			get
			{
				return this.model;
			}
		}
		
		/// <summary>
		/// Return the run index.
		/// </summary>
		public int RunIndex
		{
			get
			{
				return this.runIndex;
			}
		}
		
		/// <summary>
		/// Return the run count.
		/// </summary>
		public int RunCount
		{
			get
			{
				return this.runCount;
			}
		}
		
		/// <summary>
		/// Create a new result reference that holds a double value.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultDoubleRef CreateResultRef (string name, double initValue)
		{
			// The value comes before the name in the library call.
			return new SimulationResultDoubleRef (this.model.CreateDoubleRefByName (initValue ,name));
		}

		/// <summary>
		/// Create a new result reference that holds a statistics based on integers.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultIntegerSamplingStatsRef CreateResultRef (string name, SamplingStats<int> initValue)
		{
			return new SimulationResultIntegerSamplingStatsRef (this.model.CreateIntSamplingStatsRefByName (initValue, name));
		}

		/// <summary>
		/// Create a new result reference that holds a statistics based on doubles.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultDoubleSamplingStatsRef CreateResultRef (string name, SamplingStats<double> initValue)
		{
			return new SimulationResultDoubleSamplingStatsRef (this.model.CreateDoubleSamplingStatsRefByName (initValue, name));
		}

		/// <summary>
		/// Create a new result reference that holds a timing statistics based on integers.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultIntegerTimingStatsRef CreateResultRef (string name, TimingStats<int> initValue)
		{
			return new SimulationResultIntegerTimingStatsRef (this.model.CreateIntTimingStatsRefByName (initValue, name));
		}

		/// <summary>
		/// Create a new result reference that holds a timing statistics based on doubles.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultDoubleTimingStatsRef CreateResultRef (string name, TimingStats<double> initValue)
		{
			return new SimulationResultDoubleTimingStatsRef (this.model.CreateDoubleTimingStatsRefByName (initValue, name));
		}

		/// <summary>
		/// Create a new result reference that holds a queue.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultQueueRef CreateResultRef (string name, Lazy<Queue> valueRef)
		{
			return new SimulationResultQueueRef (this.model.CreateQueueRefByName (valueRef, name));
		}

		/// <summary>
		/// Create a new result reference that holds a facility.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultDictionaryFacilityRef CreateResultRef (string name, Lazy<Facility<FSharpMap<string, Object>>> valueRef)
		{
			// The cast throws if the library returns another type.
			return new SimulationResultDictionaryFacilityRef (this.model.CreateDictionaryFacilityRefByName(valueRef, name));
		}

		/// <summary>
		/// Create a new result reference that holds a storage.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultStorageRef CreateResultRef (string name, Lazy<Storage> valueRef)
		{
			return new SimulationResultStorageRef (this.model.CreateStorageRefByName (valueRef, name));
		}

		/// <summary>
		/// Create a new result reference that holds a link chain, which is associated with a dictionary.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultDictionaryLinkChainRef CreateResultRef (string name, Lazy<LinkChain<FSharpMap<string, Object>>> valueRef)
		{
			// Cast back to the dictionary link chain type, as in SimulationContext.
			return new SimulationResultDictionaryLinkChainRef (this.model.CreateDictionaryLinkChainRefByName(valueRef, name));
		}

		/// <summary>
		/// Create a new result reference that holds a transact counter.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultTransactCounterRef CreateResultRef (string name, Lazy<TransactCounter> valueRef)
		{
			return new SimulationResultTransactCounterRef (this.model.CreateTransactCounterRefByName (valueRef, name));
		}

		/// <summary>
		/// Create a new result reference that holds a computable integer value.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultReferenceComputationRef<int> CreateResultRef (string name, Lazy<Ref<int>> valueRef)
		{
			return new SimulationResultReferenceComputationRef<int> (this.model.CreateReferenceComputationRefByName (valueRef, name));
		}

		/// <summary>
		/// Create a new result reference that holds a computable double value.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultReferenceComputationRef<double> CreateResultRef (string name, Lazy<Ref<double>> valueRef)
		{
			return new SimulationResultReferenceComputationRef<double> (this.model.CreateReferenceComputationRefByName (valueRef, name));
		}

		/// <summary>
		/// Create a new result reference that holds a statistics based on comuntable integers.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultReferenceComputationRef<SamplingStats<int>> CreateResultRef (string name, Lazy<Ref<SamplingStats<int>>> valueRef)
		{
			return new SimulationResultReferenceComputationRef<SamplingStats<int>> (this.model.CreateReferenceComputationRefByName (valueRef, name));
		}

		/// <summary>
		/// Create a new result reference that holds a statistics based on comuntable doubles.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultReferenceComputationRef<SamplingStats<double>> CreateResultRef (string name, Lazy<Ref<SamplingStats<double>>> valueRef)
		{
			return new SimulationResultReferenceComputationRef<SamplingStats<double>> (this.model.CreateReferenceComputationRefByName (valueRef, name));
		}

		/// <summary>
		/// Create a new result reference that holds a timing statistics based on comuntable integers.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultReferenceComputationRef<TimingStats<int>> CreateResultRef (string name, Lazy<Ref<TimingStats<int>>> valueRef)
		{
			return new SimulationResultReferenceComputationRef<TimingStats<int>> (this.model.CreateReferenceComputationRefByName (valueRef, name));
		}

		/// <summary>
		/// Create a new result reference that holds a timing statistics based on comuntable doubles.
		/// </summary>
		/// <remarks>
		/// Create a priori at the top-level when generating code.
		/// </remarks>
		public SimulationResultReferenceComputationRef<TimingStats<double>> CreateResultRef (string name, Lazy<Ref<TimingStats<double>>> valueRef)
		{
			return new SimulationResultReferenceComputationRef<TimingStats<double>> (this.model.CreateReferenceComputationRefByName (valueRef, name));
		}

		/// <summary>
		/// Add an action when performing simulation.
		/// </summary>
		public void AddAction (Simulation<Unit> action)
		{
			// Added to this run's model only, not to the context's.
			this.model.AddAction (action);
		}
	}
}
