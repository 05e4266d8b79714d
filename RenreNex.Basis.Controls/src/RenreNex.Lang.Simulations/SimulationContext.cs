using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;
using Simulation.Qualeto.Blocks;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents the simulation context that is used when generating model code.
	/// </summary>
	public class SimulationContext
	{
		/// <summary>
		/// The defaults give a run from time 0 to 1 with step 0.01 under fourth-order Runge-Kutta,
		/// that is 100 integration steps.
		/// </summary>
		private SimulationMethod method = SimulationMethod.RungeKutta4;

		/// <summary>
		/// Left at the enum default until set, so QualetoGeneratorType maps whatever value zero has
		/// in SimulationRandomness.
		/// </summary>
		private SimulationRandomness randomness;

		/// <summary>
		/// Read only when Randomness is SimpleWithSeed; the other generator kinds ignore it.
		/// </summary>
		private int randomSeed;

		private double startTime;
		private double stopTime = 1;
		private double dt = 0.01;

		private object tag;

		/// <summary>
		/// Result refs made through this context go into this model, not into the model of any
		/// SimulationRun.
		/// </summary>
		private ResultModel model = new ResultModel ();

		/// <summary>
		/// Return or set the numerical simulation method.
		/// </summary>
		public SimulationMethod Method
		{
			get
			{
				return this.method;
			}
			set
			{
				this.method = value;
			}
		}

		/// <summary>
		/// Return or set a kind of pseudo-random number generator.
		/// </summary>
		public SimulationRandomness Randomness
		{
			get
			{
				return this.randomness;
			}
			set
			{
				this.randomness = value;
			}
		}

		/// <summary>
		/// Return or set a random seed.
		/// </summary>
		public int RandomSeed
		{
			get
			{
				return this.randomSeed;
			}
			set
			{
				this.randomSeed = value;
			}
		}

		/// <summary>
		/// Return an Qualeto method for the even-series numerical simulation.
		/// </summary>
        public Method QualetoMethod
        {
			get
			{
				// An enum value outside the three mapped methods throws here, when specs are
				// built, not when it is set.
				switch (this.Method)
				{
					case SimulationMethod.Euler:
						return Simulation.Qualeto.Method.Euler;
					case SimulationMethod.RungeKutta4:
						return Simulation.Qualeto.Method.RungeKutta4;
					case SimulationMethod.RungeKutta2:
						return Simulation.Qualeto.Method.RungeKutta2;
					default:
						throw new ArgumentException ("Unknown simulation method: " + this.Method.ToString ());
				}
			}
        }

		/// <summary>
		/// Return an Qualeto generator type for initializing a pseudo-random number generator.
		/// </summary>
		public GeneratorType QualetoGeneratorType
		{
			get
			{
				switch (this.Randomness)
				{
					case SimulationRandomness.Simple:
						return GeneratorType.SimpleGenerator;
					case SimulationRandomness.SimpleWithSeed:
						// The seed is read at the moment this property is fetched, so set
						// RandomSeed before building the specs.
						return GeneratorType.NewSimpleGeneratorWithSeed(this.randomSeed);
					case SimulationRandomness.Strong:
						return GeneratorType.StrongGenerator;
					default:
						// Like QualetoMethod, an unmapped value fails here with ArgumentException.
						throw new ArgumentException ("Unknown simulation pseudo-random generator: " + this.Randomness.ToString ());
				}
			}
		}

		/// <summary>
		/// Return or set the start time.
		/// </summary>
		public double StartTime
		{
			get
			{
				return this.startTime;
			}
			set
			{
				this.startTime = value;
			}
		}

		/// <summary>
		/// Return or set the stop time.
		/// </summary>
		public double StopTime
		{
			get
			{
				return this.stopTime;
			}
			set
			{
				this.stopTime = value;
			}
		}

		/// <summary>
		/// Return or set the time step size.
		/// </summary>
		public double DTime
		{
			get
			{
				return this.dt;
			}
			set
			{
				this.dt = value;
			}
		}

		/// <summary>
		/// Used to associate the context with the model element.
		/// </summary>
		public object Tag
		{
			get
			{
				return this.tag;
			}
			set
			{
				this.tag = value;
			}
		}

		/// <summary>
		/// Return the result model.
		/// </summary>
		public ResultModel ResultModel
		{
			get
			{
				return this.model;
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
			// The library takes the value before the name, the reverse of this method's parameter
			// order.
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
			// The returned value is cast back to the facility type; if the library returns another
			// type the cast throws.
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
			// Same cast as for facilities, here to the dictionary link chain type.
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
			// Computable refs keep the Lazy, so the value behind it is built only when it is first
			// forced.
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
			// Actions are kept by the result model for it to run as part of the simulation.
			this.model.AddAction (action);
		}

		/// <summary>
		/// Return the string representation of this context.
		/// </summary>
		public override String ToString ()
		{
			// Only method and randomness are shown; times, step and seed do not appear.
			return "[Method=" + this.method.ToString () + ", Randomness=" + this.randomness.ToString () + "]";
		}
	}
}
