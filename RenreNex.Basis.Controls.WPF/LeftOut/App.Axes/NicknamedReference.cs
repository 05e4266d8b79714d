using System;
using System.Windows;
using System.Diagnostics.CodeAnalysis;

namespace App.Axes
{
	/// <summary>
	/// Represents a reference with a nickname.
	/// </summary>
	public abstract partial class NicknamedReference : Presentation.ReferenceShape
	{
		private int ourCreatingNewAdapterCounter;
		private bool ourNoComputeInternalReference;
		private bool ourNicknamePending;
		private bool refValueExprDirty;

		#region конструкторы

		/// <summary>
		/// Initializes a new instance of the <see cref="NicknamedReference" /> class.
		/// </summary>
		/// <param name="nickname">The reference nickname.</param>
		public NicknamedReference(string nickname)
			: base(nickname)
		{
			ourNicknamePending = true;
		}

		#endregion

		#region методы

		/// <summary>
		/// Clears the pending alignment flag.
		/// </summary>
		private void AlignValueExpression()
		{
			if (refValueExprDirty)
			{
				refValueExprDirty = false;
			}
		}

		/// <summary>
		/// Locks the reference.
		/// </summary>
		private void LockReference()
		{
			Lock();
		}

		/// <summary>
		/// Changes the reference nickname to the recommended nickname.
		/// </summary>
		private void ChangeReferenceNicknameToRecommendation()
		{
			ChangeReferenceNicknameToRecommendation(
				GetNicknameProvider().Recommend(GetScope()));
		}

		/// <summary>
		/// Changes the reference nickname to the recommended qualified nickname.
		/// </summary>
		private void ChangeReferenceNicknameToQualifiedRecommendation()
		{
			ChangeReferenceNicknameToRecommendation(
				GetQualifiedNicknameProvider().Recommend(GetScope(), GetParentScope()));
		}

		/// <summary>
		/// Changes the reference nickname to the specified nickname.
		/// </summary>
		/// <param name="nickname">The specified nickname.</param>
		private void ChangeReferenceNicknameToRecommendation(string nickname)
		{
			if (nickname != GetReferenceExpression().GetNickname())
			{
				// The counter is raised around the nickname change so that OnBeforeChange and
				// OnAfterChange skip Lock and Unlock for this change.
				BeginChange("Changing the reference nickname", true);

				// set ignore flag
				ourCreatingNewAdapterCounter++;

				GetReferenceExpression().SetNickname(nickname);

				// clear ignore flag
				ourCreatingNewAdapterCounter--;

				EndChange();
			}
		}

		/// <summary>
		/// Initializes the reference.
		/// </summary>
		/// <param name="e">The event data.</param>
		public override void OnInitialize(EventArgs e)
		{
			base.OnInitialize(e);

			// The recommended nickname is applied only when it is enabled, the reference is
			// loaded, and the data flow is ending.
			if (!ourNoComputeInternalReference
				&& IsLoaded()
				&& IsDataFlowEnding())
			{
				ChangeReferenceNicknameToRecommendation();
			}
		}

		/// <summary>
		/// Whether the nickname can be edited.
		/// </summary>
		protected override bool IsNicknameEditable()
		{
			return false;
		}

		/// <summary>
		/// Called before the sizing changes.
		/// </summary>
		/// <param name="sizing">The sizing.</param>
		protected override void OnBeforeChange(Model.Sizing sizing)
		{
			base.OnBeforeChange(sizing);

			// Locking and unlocking happen only for Sizing.None changes that come from outside,
			// once loading is complete. This keeps Lock and Unlock paired under the same
			// condition.
			if (sizing == Model.Sizing.None
				&& ourCreatingNewAdapterCounter == 0
				&& IsLoadingCompleted())
			{
				Lock();
			}
		}

		/// <summary>
		/// Called after the sizing has changed.
		/// </summary>
		/// <param name="sizing">The sizing.</param>
		protected override void OnAfterChange(Model.Sizing sizing)
		{
			base.OnAfterChange(sizing);

			if (sizing == Model.Sizing.None
				&& ourCreatingNewAdapterCounter == 0
				&& IsLoadingCompleted())
			{
				Unlock();
			}
		}

		#endregion

		#region вложенные классы

		/// <summary>
		/// Recreating a reference expression.
		/// </summary>
		protected internal partial class ReferenceRecreator : App.Layout.UndoableCommand
		{
			/// <summary>
			/// Restores the source reference expression.
			/// </summary>
			public override void ApplyRecreation()
			{
				base.ApplyRecreation();

				// Applying the command restores the source expression, and reverting restores the
				// target expression.
				ourContainer.ourRefValueExpression = ourSource;
			}

			/// <summary>
			/// Restores the target reference expression.
			/// </summary>
			public override void RevertRecreation()
			{
				base.RevertRecreation();

				this.ourContainer.ourRefValueExpression = ourTarget;
			}

			/// <summary>
			/// Whether the command is applied once.
			/// </summary>
			public override bool IsOneShot()
			{
				return true;
			}

			/// <summary>
			/// Whether the source and the target are the same reference.
			/// </summary>
			public override bool IsSameReference()
			{
				// When the source and the target are the same object, applying or reverting the
				// command changes nothing.
				return ReferenceEquals(this.ourSource, this.ourTarget);
			}

			/// <summary>
			/// Returns a string that represents the current command.
			/// </summary>
			public override string ToString()
			{
				return "Recreating the reference expression...";
			}
		}

		#endregion
	}
}
