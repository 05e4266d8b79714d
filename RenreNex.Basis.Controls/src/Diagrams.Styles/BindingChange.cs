using System;
using System.Collections.Generic;
using Collections;

namespace Diagrams.Styles
{
	/// <summary>
	/// The binding changes of a model made in one batch: each change is an action on a range of
	/// the model's items, the whole model when the range is empty.
	/// </summary>
	public sealed class BindingChange : EventArgs
	{
		private readonly object source;
		private readonly List<Tuple<ModeKind, int, int>> actions;

		private BindingChange(object source, List<Tuple<ModeKind, int, int>> actions)
		{
			this.source = source;
			this.actions = actions;
		}

		/// <summary>
		/// The model whose bindings changed.
		/// </summary>
		public object Source
		{
			get
			{
				return source;
			}
		}

		/// <summary>
		/// The actions in the order they were made: the action, the first index and the count.
		/// </summary>
		public IList<Tuple<ModeKind, int, int>> Actions
		{
			get
			{
				return actions.AsReadOnly();
			}
		}

		public static BindingChange Create(object source, ModeKind action)
		{
			return Create(source, action, 0, 0);
		}

		public static BindingChange Create(object source, ModeKind action, int index, int count)
		{
			List<Tuple<ModeKind, int, int>> list = new List<Tuple<ModeKind, int, int>>();
			list.Add(Tuple.Create(action, index, count));
			return new BindingChange(source, list);
		}

		/// <summary>
		/// Returns the change with one more action at its end.
		/// </summary>
		public BindingChange Append(ModeKind action)
		{
			return Append(action, 0, 0);
		}

		public BindingChange Append(ModeKind action, int index, int count)
		{
			List<Tuple<ModeKind, int, int>> list = new List<Tuple<ModeKind, int, int>>(actions);
			list.Add(Tuple.Create(action, index, count));
			return new BindingChange(source, list);
		}
	}
}
