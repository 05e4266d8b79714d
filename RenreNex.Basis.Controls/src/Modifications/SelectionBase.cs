namespace Modifications
{
	/// <summary>
	/// A recorded step of the project editor: redone by applying it and undone by reverting it.
	/// </summary>
	public abstract class SelectionBase
	{
		/// <summary>
		/// Whether the step is the active one of its context.
		/// </summary>
		private bool active;

		/// <summary>
		/// Redoes the step; by default it is applied again.
		/// </summary>
		public virtual void Redo()
		{
			Apply();
		}

		/// <summary>
		/// Undoes the step; by default it is reverted.
		/// </summary>
		public virtual void Undo()
		{
			Revert();
		}

		/// <summary>
		/// Applies the recorded change.
		/// </summary>
		public virtual void Apply()
		{
			OnApply();
		}

		/// <summary>
		/// Reverts the recorded change.
		/// </summary>
		public virtual void Revert()
		{
			OnRevert();
		}

		/// <summary>
		/// Reimplement this to apply the change.
		/// </summary>
		public virtual void OnApply()
		{
		}

		/// <summary>
		/// Reimplement this to revert the change.
		/// </summary>
		public virtual void OnRevert()
		{
		}

		/// <summary>
		/// Returns true when the step leaves its target as it was.
		/// </summary>
		public virtual bool IsSelected
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Returns true when the applied and the reverted values are the same.
		/// </summary>
		public virtual bool IsLinked
		{
			get
			{
				return IsSelected;
			}
		}

		/// <summary>
		/// Returns true when applying the step would change nothing.
		/// </summary>
		public virtual bool IsRedundant()
		{
			return IsLinked;
		}

		/// <summary>
		/// Returns true when the step need not be kept in the history.
		/// </summary>
		public virtual bool GetIsEmpty()
		{
			return IsRedundant();
		}

		/// <summary>
		/// Returns true when the views must be refreshed after the step.
		/// </summary>
		public virtual bool RequiresRefresh()
		{
			return false;
		}

		/// <summary>
		/// Returns true when the step changes the structure of the model rather than a value.
		/// </summary>
		public virtual bool IsStructural()
		{
			return false;
		}

		/// <summary>
		/// Whether the step can be undone.
		/// </summary>
		public virtual bool AllowUndo
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Whether the step can be redone.
		/// </summary>
		public virtual bool AllowRedo
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Whether the step can be selected in its context.
		/// </summary>
		public virtual bool CanSelect
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Whether the step is the active one of its context.
		/// </summary>
		public virtual bool IsActive
		{
			get
			{
				return active;
			}
		}

		/// <summary>
		/// Reimplement this to switch the step's target to its enabled state.
		/// </summary>
		public virtual void Enable()
		{
		}

		/// <summary>
		/// Reimplement this to switch the step's target to its disabled state.
		/// </summary>
		public virtual void Disable()
		{
		}

		/// <summary>
		/// Makes the step the active one.
		/// </summary>
		public virtual void Activate()
		{
			active = true;
		}

		/// <summary>
		/// Makes the step inactive.
		/// </summary>
		public virtual void Deactivate()
		{
			active = false;
		}

		/// <summary>
		/// Returns the title shown for the step.
		/// </summary>
		public virtual string GetTitle()
		{
			return ToString();
		}
	}
}
