/*
 * Formats graph points as text and, in ItemMap, groups selection entries by key. FormatPoints
 * joins invariant "(x, y)" pairs and wraps before any point that would overflow the width. ItemMap
 * maps each key to a HybridDictionary of entries that are keyed by themselves. An ItemEntry joins
 * its group on validation or deselection and leaves it on entering an item or on selection.
 * ItemMapEnumerator yields the entries of every group in turn.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Xml;
using App.Contexts;
using App.Controls.Base;
using App.Events;
using App.Rules;
using Core;
using Nodes;

namespace App.Controls
{
	/// <summary>
	/// Represents a scope that maps keys to groups of item entries.
	/// </summary>
	public abstract partial class ScopeNode : ObservableOwner
	{
		protected ScopeNode(TrackedCollectionBase collection, INodeSource source) : base(collection, source)
		{
		}

		/// <summary>
		/// Writes the points of a graph as "(x, y), (x, y)" in invariant form.
		/// </summary>
		public static string FormatPoints(double[] xs, double[] ys)
		{
			// With int.MaxValue as the width, the wrap test cannot pass, so all points stay on one
			// line.
			return FormatPoints(xs, ys, int.MaxValue);
		}

		/// <summary>
		/// A point that would run a line past lineWidth characters starts a new line.
		/// </summary>
		public static string FormatPoints(double[] xs, double[] ys, int lineWidth)
		{
			StringBuilder text = new StringBuilder();
			int lineStart = 0;
			// xs sets the number of points, so ys must be at least as long. Empty arrays give an
			// empty string.
			for (int i = 0; i < xs.Length; i++)
			{
				// XmlConvert writes numbers independently of the current culture, so a decimal
				// comma can never clash with the separators.
				string point = "(" + XmlConvert.ToString(xs[i]) + ", " + XmlConvert.ToString(ys[i]) + ")";
				if (i > 0)
				{
					text.Append(',');
					// The test measures the current line, plus the space that would follow the
					// comma, plus the point. For example, with width 20, a line "(1, 2), (3, 4),"
					// of 15 characters and a point "(5, 6)" of 6 give 15+1+6 = 22 > 20. The comma
					// therefore ends the line and the point opens the next one.
					if (text.Length - lineStart + 1 + point.Length > lineWidth)
					{
						text.Append(Environment.NewLine);
						lineStart = text.Length;
					}
					else
					{
						text.Append(' ');
					}
				}
				text.Append(point);
			}
			return text.ToString();
		}

		protected partial class ItemMap : CounterBase.CounterState
		{
			// Entries grouped by key: key -> (entry -> entry); count is the number of entries over
			// all groups.
			private readonly Hashtable entries = new Hashtable();

			private int count;

			// The root the entries' key paths are resolved against.
			private readonly IStorageProvider provider;

			protected ItemMap(IStorageProvider provider)
			{
				this.provider = provider;
			}

			public IEnumerator GetEntries()
			{
				return new ItemMapEnumerator(this);
			}

			/// <summary>
			/// With onlyDone false, this returns the first entry of the key's group in dictionary
			/// order. With onlyDone true, it returns the first entry whose IsDone holds. It returns
			/// null when the key has no group or no entry qualifies.
			/// </summary>
			private object FindEntry(object key, bool onlyDone)
			{
				IDictionary group = (IDictionary)entries[key];
				if (group == null)
				{
					return null;
				}
				IDictionaryEnumerator enumerator = group.GetEnumerator();
				while (enumerator.MoveNext())
				{
					if (!onlyDone)
					{
						return enumerator.Value;
					}
					if (((ScopeNode.ItemMap.ItemEntry)enumerator.Value).IsDone())
					{
						return enumerator.Value;
					}
				}
				return null;
			}

			private bool ContainsKey(object key)
			{
				return entries.Contains(key);
			}

			private void RemoveEntry(object key, object entry)
			{
				// Expects the key's group to exist and to hold the entry, since count drops by one
				// whatever Remove finds.
				IDictionary group = (IDictionary)entries[key];
				group.Remove(entry);
				count--;
				// Empty groups are dropped, so ContainsKey tells whether any entry currently has
				// that key.
				if (group.Count == 0)
				{
					entries.Remove(key);
				}
			}

			private void AddEntry(object key, object entry)
			{
				IDictionary group = (IDictionary)entries[key];
				if (group == null)
				{
					group = new HybridDictionary();
					entries.Add(key, group);
				}
				// Each entry is its own key in the group, so adding the same entry twice under one
				// key makes Add throw.
				group.Add(entry, entry);
				count++;
			}

			protected class ItemEntry : SelectionBase.SelectionState.SelectionEntry
			{
				private ItemEntryHandler handler;

				public ItemEntry(ScopeNode.ItemMap map, VersionedName key) : base(map, key)
				{
					handler = new ItemEntryHandler(map.provider, this);
				}

				protected internal bool IsDone()
				{
					return this.GetSourceKind() == RecordSourceKind.Local;
				}

				protected override void EnterItem()
				{
					base.EnterItem();
					((ScopeNode.ItemMap)(object)base.GetOwnerState()).RemoveEntry(this.GetKey(), this);
				}

				protected override void ValidateContainer()
				{
					((ScopeNode.ItemMap)(object)base.GetOwnerState()).AddEntry(this.GetKey(), this);
					base.ValidateContainer();
				}

				protected override void OnDeselected()
				{
					// Deselecting puts the entry back in its group and starts watching a path
					// built from its key, so that result changes re-resolve it.
					base.OnDeselected();
					((ScopeNode.ItemMap)(object)base.GetOwnerState()).AddEntry(this.GetKey(), this);
					handler.SetTracking(true);
					handler.Items = NamePath.Create(null, this.GetKey());
				}

				protected override void OnSelected()
				{
					base.OnSelected();
					((ScopeNode.ItemMap)(object)base.GetOwnerState()).RemoveEntry(this.GetKey(), this);
					handler.SetTracking(false);
					handler.Items = null;
				}

				protected internal class ItemEntryHandler : PropertyChain
				{
					private ItemEntry entry;

					private bool tracking;

					public ItemEntryHandler(IStorageProvider provider, ItemEntry entry) : base(provider)
					{
						this.entry = entry;
						tracking = false;
					}

					protected override void OnChainChanged()
					{
						base.OnChainChanged();
						entry.SetSourceKind(RecordSourceKind.local);
					}

					protected override void OnRootChanged(IStorageProvider root)
					{
						base.OnRootChanged(root);
						// A root change marks the entry Local, which is what IsDone and the
						// onlyDone search look for.
						entry.SetSourceKind(RecordSourceKind.Local);
					}

					protected override void OnResultChanged(EventArgs e)
					{
						base.OnResultChanged(e);
						if (tracking)
						{
							// The key now names another node: look it up again.
							entry.ResolveTarget();
						}
					}

					internal void SetTracking(bool value)
					{
						tracking = value;
					}
				}
			}

			protected class ItemMapEnumerator : IEnumerator
			{
				private ScopeNode.ItemMap map;

				private IDictionaryEnumerator outer;

				private IDictionaryEnumerator inner;

				public ItemMapEnumerator(ScopeNode.ItemMap map)
				{
					this.map = map;
					outer = null;
					inner = null;
				}

				public void Reset()
				{
					outer = null;
					inner = null;
				}

				/// <summary>
				/// The first pass fetches the table enumerator, and each later pass opens the next
				/// group, which skips empty groups. For example, groups {a: e1} and {b: e2, e3}
				/// yield their entries in table order, then false.
				/// </summary>
				public bool MoveNext()
				{
					while (true)
					{
						if (inner != null && inner.MoveNext())
						{
							return true;
						}
						if (outer == null)
						{
							outer = map.entries.GetEnumerator();
						}
						else
						{
							if (!outer.MoveNext())
							{
								break;
							}
							inner = ((IDictionary)outer.Value).GetEnumerator();
						}
					}
					return false;
				}

				public object Current
				{
					// Valid only after MoveNext has returned true; before that, inner is null.
					get { return inner.Value; }
				}
			}
		}
	}
}
