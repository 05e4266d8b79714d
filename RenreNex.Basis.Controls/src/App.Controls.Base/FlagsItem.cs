/*
 * Stores a readiness flag and two four-slot per-direction arrays that the overrides read: flagsA
 * starts all true and answers CanAccept, flagsB starts all false and answers Accepts. The private
 * setters write only on a real change, then raise OnLoading, OnContentChanging or
 * OnContentChanged.
 */
using global::Core;
using global::App.TreeNodes;
using global::App.Events;
using ModelElement = global::App.Events.ModelElement;
using global::App.Rules;

namespace App.Controls.Base;

public abstract partial class FlagsItem : RelationOwner
{
	private bool flagAll = true;

	private bool[] flagsA = new bool[4] { true, true, true, true };

	private bool[] flagsB = new bool[4];

	public override bool IsReady()
	{
		return flagAll;
	}

	public override bool CanAccept(Direction direction)
	{
		// ToExtendedIndex must give 0 to 3 for every direction, or the array read throws
		// IndexOutOfRangeException.
		return flagsA[NameRegistry.ToExtendedIndex(direction)];
	}

	public override bool Accepts(Direction direction)
	{
		return flagsB[NameRegistry.ToExtendedIndex(direction)];
	}

	protected FlagsItem(ModelElement element, IStorageProvider storage)
		: base(element, storage)
	{
	}

	private void SetFlagAll(bool value)
	{
		if (flagAll != value)
		{
			flagAll = value;
			// Readiness is the first of TreeNode's state slots: OnLoading announces it.
			OnLoading();
		}
	}

	/// <summary>
	/// index is not derived from direction here, so callers must pass a matching pair; the event
	/// gets only direction.
	/// </summary>
	private void SetFlagA(Direction direction, int index, bool value)
	{
		if (flagsA[index] != value)
		{
			flagsA[index] = value;
			OnContentChanging(direction);
		}
	}

	private void SetFlagB(Direction direction, int index, bool value)
	{
		if (flagsB[index] != value)
		{
			flagsB[index] = value;
			OnContentChanged(direction);
		}
	}
}
