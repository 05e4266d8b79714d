using System;
using System.Collections;
using System.Collections.Generic;
using Core;

namespace App.Expressions
{
	/// <summary>
	/// The components of one stage of a domain, kept in computation order: a component that must
	/// be computed before another comes first (see ComponentBase.IsBefore).
	/// </summary>
	internal class FunctionTable : ITokenCollection
	{
		private readonly List<ComponentBase> items = new List<ComponentBase>();

		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Inserts the component after every component that comes before it.
		/// </summary>
		public void Add(ComponentBase component)
		{
			int index = items.Count;
			while (index > 0 && component.IsBefore(items[index - 1]))
			{
				index--;
			}
			items.Insert(index, component);
		}

		public void Remove(ComponentBase component)
		{
			items.Remove(component);
		}

		public void CopyTo(Array array, int index)
		{
			foreach (ComponentBase component in items)
			{
				array.SetValue(component, index++);
			}
		}

		public ICursor GetCursor()
		{
			return new FunctionTable.Cursor(items.ToArray());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.ToArray().GetEnumerator();
		}

		private class Cursor : ICursor
		{
			private readonly ComponentBase[] items;
			private int index = -1;

			public Cursor(ComponentBase[] items)
			{
				this.items = items;
			}

			public bool MoveNext()
			{
				return ++index < items.Length;
			}

			public void Reset()
			{
				index = -1;
			}

			public object Current
			{
				get
				{
					return items[index];
				}
			}

			[System.Runtime.CompilerServices.SpecialName]
			public ComponentBase NextNode()
			{
				return items[index];
			}
		}
	}
}
