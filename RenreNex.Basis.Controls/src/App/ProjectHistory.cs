using System;
using System.Collections.Generic;
using Collections;
using Modifications;

namespace App
{
	/// <summary>
	/// Records the changes of a project's pages, of their elements, of the simulation and of the
	/// subdomains as steps of the project editor, so that they can be undone and make the project
	/// modified. Nothing is recorded while the batch is suspended, while the handlers are disabled,
	/// or while a step is being undone or redone.
	/// </summary>
	public class ProjectHistory
	{
		private readonly ProjectModel model;
		private readonly DiagramList pages;
		private readonly UndoBatch batch = new UndoBatch();
		private readonly ListenerSet listeners = new ListenerSet();
		private readonly Dictionary<DiagramList, string> names = new Dictionary<DiagramList, string>();
		private ProjectEditor editor;
		private bool replaying;
		private SimulationSpecs specs;
		private SimulationQueue queue;
		private string subdomains = "";

		public ProjectHistory(ProjectModel model)
		{
			this.model = model;
			this.pages = model.LibraryObjects();
			OnSimulationSet(model.Specs(), model.Queue());
			names[pages] = pages.GetName().GetText();
			pages.AddItemAdded(OnItemAdded);
			pages.AddItemRemoved(OnItemRemoved);
			pages.AddItemMoved(OnItemMoved);
			pages.AddItemReplaced(OnItemReplaced);
			pages.GetName().AddChanged(OnNameChanged);
		}

		/// <summary>
		/// The batch of the recording: suspended, it records nothing.
		/// </summary>
		public object Batch()
		{
			return batch;
		}

		/// <summary>
		/// The listeners of the pages; disabled, they record nothing.
		/// </summary>
		public ListenerSet Listeners()
		{
			return listeners;
		}

		/// <summary>
		/// The editor that keeps the recorded steps.
		/// </summary>
		public ProjectEditor GetEditor()
		{
			return editor;
		}

		public void SetEditor(ProjectEditor value)
		{
			editor = value;
		}

		private bool IsRecording
		{
			get
			{
				return editor != null && !replaying && !batch.IsSuspended && listeners.Handlers().IsEnabled;
			}
		}

		private void Record(SelectionBase step)
		{
			if (IsRecording)
			{
				editor.Add(step);
			}
		}

		private void Replay(Action action)
		{
			replaying = true;
			try
			{
				action();
			}
			finally
			{
				replaying = false;
			}
		}

		/// <summary>
		/// The model took other specs or another queue: they are what later changes are told from.
		/// </summary>
		internal void OnSimulationSet(SimulationSpecs specs, SimulationQueue queue)
		{
			this.specs = specs.Clone();
			this.queue = queue.Clone();
		}

		/// <summary>
		/// Records the change of the specs or the queue since they were last set or recorded.
		/// </summary>
		public void RecordSimulation()
		{
			SimulationSpecs newSpecs = model.Specs().Clone();
			SimulationQueue newQueue = model.Queue().Clone();
			if (!newSpecs.SameAs(specs) || !newQueue.SameAs(queue))
			{
				Record(new SimulationStep(this, specs, queue, newSpecs, newQueue));
				specs = newSpecs;
				queue = newQueue;
			}
		}

		/// <summary>
		/// The model took other subdomains: they are what later changes are told from.
		/// </summary>
		internal void OnSubdomainsSet()
		{
			subdomains = model.SubdomainsXml();
		}

		/// <summary>
		/// Records the change of the subdomains since they were last set or recorded.
		/// </summary>
		public void RecordSubdomains()
		{
			string newSubdomains = model.SubdomainsXml();
			if (newSubdomains != subdomains)
			{
				Record(new SubdomainStep(this, subdomains, newSubdomains));
				subdomains = newSubdomains;
			}
		}

		private void OnItemAdded(object sender, ItemChangeArgs e)
		{
			DiagramList page = e.GetItem();
			names[page] = page.GetName().GetText();
			// The changes made on the page before it came are no edits of the project.
			global::Documents.ChangeLog changes = page.GetDocument().Changes();
			changes.Flush();
			changes.Flushed -= OnPageChanged;
			changes.Flushed += OnPageChanged;
			Record(new PageStep(this, page, -1, e.GetIndex()));
		}

		private void OnPageChanged(global::Documents.ChangeLog changes, List<Action> step)
		{
			Record(new ChangeStep(this, changes, step));
		}

		private void OnItemRemoved(object sender, ItemChangeArgs e)
		{
			Record(new PageStep(this, e.GetItem(), e.GetIndex(), -1));
		}

		private void OnItemMoved(object sender, ItemMovedArgs e)
		{
			Record(new PageStep(this, e.GetItem(), e.GetSourceIndex(), e.GetTargetIndex()));
		}

		private void OnItemReplaced(object sender, ItemReplacedArgs e)
		{
			OnRenamed(e.GetItem());
		}

		private void OnNameChanged(object sender, EventArgs e)
		{
			OnRenamed(pages);
		}

		private void OnRenamed(DiagramList item)
		{
			string oldName;
			names.TryGetValue(item, out oldName);
			string newName = item.GetName().GetText();
			names[item] = newName;
			if (oldName != null && oldName != newName)
			{
				Record(new NameStep(this, item, oldName, newName));
			}
		}

		/// <summary>
		/// The switch of the listeners.
		/// </summary>
		public class ListenerSet
		{
			private readonly HandlerSwitch handlers = new HandlerSwitch();

			public HandlerSwitch Handlers()
			{
				return handlers;
			}
		}

		/// <summary>
		/// Turns the handlers off and on again; the calls nest.
		/// </summary>
		public class HandlerSwitch
		{
			private int disabled;

			public bool IsEnabled
			{
				get
				{
					return disabled == 0;
				}
			}

			public void Disable()
			{
				disabled++;
			}

			public void Enable()
			{
				if (disabled > 0)
				{
					disabled--;
				}
			}
		}

		/// <summary>
		/// A page added (from -1), removed (to -1) or moved between two indexes of the pages.
		/// </summary>
		private class PageStep : SelectionBase
		{
			private readonly ProjectHistory history;
			private readonly DiagramList page;
			private readonly int sourceIndex;
			private readonly int targetIndex;

			public PageStep(ProjectHistory history, DiagramList page, int sourceIndex, int targetIndex)
			{
				this.history = history;
				this.page = page;
				this.sourceIndex = sourceIndex;
				this.targetIndex = targetIndex;
			}

			public override void OnApply()
			{
				history.Replay(() => Place(sourceIndex, targetIndex));
			}

			public override void OnRevert()
			{
				history.Replay(() => Place(targetIndex, sourceIndex));
			}

			public override bool IsSelected
			{
				get
				{
					return sourceIndex == targetIndex;
				}
			}

			public override bool IsStructural()
			{
				return true;
			}

			private void Place(int from, int to)
			{
				DiagramList pages = history.pages;
				if (from < 0)
				{
					pages.Insert(to, page);
				}
				else if (to < 0)
				{
					pages.RemoveAt(from);
				}
				else
				{
					pages.Move(from, to);
				}
			}
		}

		/// <summary>
		/// The elements of a page changed: the step of the page's change log.
		/// </summary>
		private class ChangeStep : SelectionBase
		{
			private readonly ProjectHistory history;
			private readonly global::Documents.ChangeLog changes;
			private List<Action> step;

			public ChangeStep(ProjectHistory history, global::Documents.ChangeLog changes, List<Action> step)
			{
				this.history = history;
				this.changes = changes;
				this.step = step;
			}

			public override void OnApply()
			{
				history.Replay(() => step = changes.Revert(step));
			}

			public override void OnRevert()
			{
				history.Replay(() => step = changes.Revert(step));
			}
		}

		/// <summary>
		/// The subdomains changed.
		/// </summary>
		private class SubdomainStep : SelectionBase
		{
			private readonly ProjectHistory history;
			private readonly string oldSubdomains;
			private readonly string newSubdomains;

			public SubdomainStep(ProjectHistory history, string oldSubdomains, string newSubdomains)
			{
				this.history = history;
				this.oldSubdomains = oldSubdomains;
				this.newSubdomains = newSubdomains;
			}

			public override void OnApply()
			{
				history.model.SetSubdomainsXml(newSubdomains);
			}

			public override void OnRevert()
			{
				history.model.SetSubdomainsXml(oldSubdomains);
			}
		}

		/// <summary>
		/// The specs and the queue of the simulation changed.
		/// </summary>
		private class SimulationStep : SelectionBase
		{
			private readonly ProjectHistory history;
			private readonly SimulationSpecs oldSpecs;
			private readonly SimulationQueue oldQueue;
			private readonly SimulationSpecs newSpecs;
			private readonly SimulationQueue newQueue;

			public SimulationStep(ProjectHistory history, SimulationSpecs oldSpecs, SimulationQueue oldQueue, SimulationSpecs newSpecs, SimulationQueue newQueue)
			{
				this.history = history;
				this.oldSpecs = oldSpecs;
				this.oldQueue = oldQueue;
				this.newSpecs = newSpecs;
				this.newQueue = newQueue;
			}

			public override void OnApply()
			{
				history.model.SetSimulation(newSpecs.Clone(), newQueue.Clone());
			}

			public override void OnRevert()
			{
				history.model.SetSimulation(oldSpecs.Clone(), oldQueue.Clone());
			}
		}

		/// <summary>
		/// A page or the project renamed.
		/// </summary>
		private class NameStep : SelectionBase
		{
			private readonly ProjectHistory history;
			private readonly DiagramList item;
			private readonly string oldName;
			private readonly string newName;

			public NameStep(ProjectHistory history, DiagramList item, string oldName, string newName)
			{
				this.history = history;
				this.item = item;
				this.oldName = oldName;
				this.newName = newName;
			}

			public override void OnApply()
			{
				history.Replay(() => item.GetName().SetText(newName));
			}

			public override void OnRevert()
			{
				history.Replay(() => item.GetName().SetText(oldName));
			}

			public override bool IsSelected
			{
				get
				{
					return oldName == newName;
				}
			}
		}
	}
}
