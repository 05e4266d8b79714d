/*
 * Holds the results of one model in one experiment, together with a running flag and a changed
 * flag, all read and written under one lock. Start, Complete, Invalidate and f change that state
 * and then raise the matching change events outside the lock. Complete and f raise updated and
 * then refreshed, Start raises refreshed, and Invalidate raises reallocated. Every one of these
 * calls also raises transacted, so listeners can react to any change at all.
 */
namespace Simulation.Runtime.Experiments
{
	using System;
	using System.Collections.Generic;
	using Simulation.Qualeto;
	using Simulation.Qualeto.Results;

	/// <summary>
	/// Represents the results of a model in an experiment, with the events of their changes.
	/// </summary>
	public class ResultSource : global::Simulation.Runtime.Results.IResultSourceState, global::Simulation.Runtime.Events.IResultSourceEvents
	{
		/// <summary>
		/// Model reads its simulation through this field, so it must not be null when Model is
		/// used.
		/// </summary>
		private readonly global::Simulation.Runtime.Definitions.ModelDefinition definition;
		private readonly global::Simulation.Runtime.Experiments.ModelExperiment experiment;
		private readonly object syncRoot = new object();
		private global::Simulation.Runtime.Events.ResultSourceHandler refreshed;
		private global::Simulation.Runtime.Events.ResultSourceHandler updated;
		private global::Simulation.Runtime.Events.ResultSourceHandler reallocated;
		private global::Simulation.Runtime.Events.ResultTransactionHandler transacted;
		/// <summary>
		/// Stays null until Complete stores a list, and f sets it back to null; E() reports whether
		/// it is set.
		/// </summary>
		private IList<ResultSet> results;
		private bool running;
		/// <summary>
		/// Only Invalidate sets this flag, and Complete and f clear it.
		/// </summary>
		private bool changed;

		/// <summary>
		/// Create the source of the specified model in the specified experiment.
		/// </summary>
		public ResultSource(global::Simulation.Runtime.Definitions.ModelDefinition definition, global::Simulation.Runtime.Experiments.ModelExperiment experiment)
		{
			this.definition = definition;
			this.experiment = experiment;
		}

		/// <summary>
		/// Return the simulation that gives the results of a run.
		/// </summary>
		public Simulation<ResultSet> Model
		{
			get
			{
				return this.definition.Model;
			}
		}

		/// <summary>
		/// Return the experiment.
		/// </summary>
		public global::Simulation.Runtime.Experiments.ModelExperiment Experiment
		{
			get
			{
				return this.experiment;
			}
		}

		/// <summary>
		/// Return the result sets of the last completed runs, or null.
		/// </summary>
		public IList<ResultSet> Results
		{
			get
			{
				lock (this.syncRoot)
				{
					return this.results;
				}
			}
		}

		public bool E()
		{
			lock (this.syncRoot)
			{
				return this.results != null;
			}
		}

		public bool IsRunning()
		{
			lock (this.syncRoot)
			{
				return this.running;
			}
		}

		public bool F()
		{
			lock (this.syncRoot)
			{
				return this.changed;
			}
		}

		public void f()
		{
			lock (this.syncRoot)
			{
				// Clears the same three fields as Complete does with a null list, so the source
				// looks never run.
				this.results = null;
				this.running = false;
				this.changed = false;
			}
			// Updated goes out before refreshed, so a refreshed handler already sees E() as false.
			this.Raise(this.updated);
			this.Raise(this.refreshed);
		}

		/// <summary>
		/// Mark the start of the runs.
		/// </summary>
		public void Start()
		{
			lock (this.syncRoot)
			{
				this.running = true;
			}
			// Only the running flag changes here, so results from an earlier run stay readable
			// while the new runs go on.
			this.Raise(this.refreshed);
		}

		/// <summary>
		/// Keep the result sets of the completed runs.
		/// </summary>
		public void Complete(IList<ResultSet> value)
		{
			lock (this.syncRoot)
			{
				this.results = value;
				this.running = false;
				this.changed = false;
			}
			// Raised after the lock is released, so no handler runs while syncRoot is held; by
			// then E(), IsRunning() and F() already give the new values.
			this.Raise(this.updated);
			this.Raise(this.refreshed);
		}

		/// <summary>
		/// Mark the results as made by a model that has changed since.
		/// </summary>
		public void Invalidate()
		{
			lock (this.syncRoot)
			{
				this.changed = true;
			}
			// The stored results are kept; F() stays true until Complete or f clears it.
			this.Raise(this.reallocated);
		}

		void Raise(global::Simulation.Runtime.Events.ResultSourceHandler handler)
		{
			if (handler != null)
			{
				// The source is passed both as sender and as the state to query.
				handler(this, this);
			}
			// Runs even when the given handler is null, so Complete and f each raise transacted
			// twice and Start and Invalidate once.
			if (this.transacted != null)
			{
				this.transacted(this, new global::Simulation.Runtime.Events.ResultTransactionEventArgs());
			}
		}

		public void C(global::Simulation.Runtime.Events.ResultSourceHandler handler)
		{
			// Adding and removing handlers takes no lock; removing a handler that was never added
			// leaves the list as it was.
			this.refreshed = (global::Simulation.Runtime.Events.ResultSourceHandler)Delegate.Combine(this.refreshed, handler);
		}

		public void c(global::Simulation.Runtime.Events.ResultSourceHandler handler)
		{
			this.refreshed = (global::Simulation.Runtime.Events.ResultSourceHandler)Delegate.Remove(this.refreshed, handler);
		}

		public void A(global::Simulation.Runtime.Events.ResultSourceHandler handler)
		{
			this.updated = (global::Simulation.Runtime.Events.ResultSourceHandler)Delegate.Combine(this.updated, handler);
		}

		public void a(global::Simulation.Runtime.Events.ResultSourceHandler handler)
		{
			this.updated = (global::Simulation.Runtime.Events.ResultSourceHandler)Delegate.Remove(this.updated, handler);
		}

		public void D(global::Simulation.Runtime.Events.ResultSourceHandler handler)
		{
			this.reallocated = (global::Simulation.Runtime.Events.ResultSourceHandler)Delegate.Combine(this.reallocated, handler);
		}

		public void d(global::Simulation.Runtime.Events.ResultSourceHandler handler)
		{
			this.reallocated = (global::Simulation.Runtime.Events.ResultSourceHandler)Delegate.Remove(this.reallocated, handler);
		}

		public void P(global::Simulation.Runtime.Events.ResultTransactionHandler handler)
		{
			this.transacted = (global::Simulation.Runtime.Events.ResultTransactionHandler)Delegate.Combine(this.transacted, handler);
		}

		public void p(global::Simulation.Runtime.Events.ResultTransactionHandler handler)
		{
			this.transacted = (global::Simulation.Runtime.Events.ResultTransactionHandler)Delegate.Remove(this.transacted, handler);
		}
	}
}
