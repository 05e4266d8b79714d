/*
 * Gives a variable's part scope an isActive flag that its view sets on Activate and clears on
 * Deactivate. The view is labelled "(var)" and shows its context's name as text.
 * VariableEnumerator walks over exactly one item.
 */
using System.Collections;
using App.Controls.Base;
using App.Events;
using ModelElement = App.Events.ModelElement;
using Core;

namespace App.Controls
{
	/// <summary>
	/// Represents an item owner for a variable.
	/// </summary>
	public abstract partial class VariableNode : ItemOwner
	{
		protected VariableNode(ModelElement element, IStorageProvider provider) : base(element, provider)
		{
		}

		protected partial class VariableScope : ActiveFlag.PartBase
		{
			internal bool isActive;

			protected class VariableView : ActiveFlag.PartBase.PartBaseView
			{
				private VariableNode.VariableScope scope;

				public VariableView(VariableNode.VariableScope scope) : base(scope)
				{
					this.scope = scope;
				}

				public override string GetLabel()
				{
					return "(var)";
				}

				public override string GetText()
				{
					return VersionedName.SafeDisplay(this.GetNode().GetContext().Name());
				}

				public override void Activate()
				{
					// The flag is set before base.Activate runs, so anything that call reaches
					// already reads true.
					scope.isActive = true;
					base.Activate();
				}

				public override void Deactivate()
				{
					scope.isActive = false;
					base.Deactivate();
				}
			}

			protected partial class VariableEnumerator : IEnumerator
			{
				private readonly object item;

				private bool moved;

				public VariableEnumerator(object item)
				{
					this.item = item;
				}

				public void Reset()
				{
					moved = false;
				}

				public bool MoveNext()
				{
					if (!moved)
					{
						// The first MoveNext after construction or Reset returns true; every later
						// call returns false.
						return moved = true;
					}
					return false;
				}

				public object Current
				{
					// Returns the item whatever the position, even before MoveNext.
					get { return this.item; }
				}
			}
		}
	}
}
