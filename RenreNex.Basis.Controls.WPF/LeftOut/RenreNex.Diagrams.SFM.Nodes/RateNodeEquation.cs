using System;
using System.Resources;
using Auxiliaries;
using SfmElements;
using Bindings;
using Contracts;
using SfmNodes;

namespace RenreNex.Diagrams.SFM.Nodes
{
	/// <summary>
	/// Represents an abstract equation written for the rate nodes.
	/// </summary>
	public abstract partial class RateNodeEquation : ReferenceBoundNode
	{
		/// <summary>
		/// Looked up once per type load; the same text is returned for every node whose referenced
		/// element has an undefined outflow.
		/// </summary>
		static readonly string undefinedOutflowText = new ResourceManager(typeof(RateNodeEquation)).GetString("undefinedOutflowText");

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="nickname">the unique case-sensitive nickname of the equation</param>
		public RateNodeEquation(string nickname) : base(nickname)
		{
		}

		/// <summary>
		/// Raises the ReferenceChanging event. It enables derived classes to handle the event without
		/// attaching a delegate. This is the preferred technique for handling the event 
		/// in a derived class.
		/// </summary>
		/// <param name="e">not used</param>
		protected override void OnReferenceChanging(EventArgs e)
		{
			// Handlers are removed while Reference still holds the old element, before the base
			// class clears or replaces it.
			base.OnReferenceChanging(e);
			var rateNode = Reference;
			if (rateNode != null)
			{
				// Each removal must mirror an add in OnReferenceChanged, or the old element keeps
				// this node alive and keeps raising equation changes.
				rateNode.RemoveStateChanged(ValveTypeChanged);
				rateNode.RemoveTickChanged(RateSeriesChanged);
				rateNode.RemoveAlignChanged(InitValueSeriesChanged);
				rateNode.RemoveCaptionChanged(LipschitzSeriesChanged);
				rateNode.RemoveModeChanged(SignalHistoryLengthSeriesChanged);
			}
		}

		/// <summary>
		/// Raises the ReferenceChanged event. It enables derived classes to handle the event without
		/// attaching a delegate. This is the preferred technique for handling the event 
		/// in a derived class.
		/// </summary>
		/// <param name="e">not used</param>
		protected override void OnReferenceChanged(EventArgs e)
		{
			// Reference already holds the new element here, so the handlers attach to it rather
			// than to the old one.
			var rateNode = Reference;
			if (rateNode != null)
			{
				rateNode.AddStateChanged(ValveTypeChanged);
				rateNode.AddTickChanged(RateSeriesChanged);
				rateNode.AddAlignChanged(InitValueSeriesChanged);
				rateNode.AddCaptionChanged(LipschitzSeriesChanged);
				rateNode.AddModeChanged(SignalHistoryLengthSeriesChanged);
			}
			// The binding is refreshed before listeners of ReferenceChanged run, so they see the
			// updated equation.
			if (GetBinding() != null)
			{
				GetBinding().NotifyChanged();
			}
			base.OnReferenceChanged(e);
		}

		private void ValveTypeChanged(object sender, EventArgs e)
		{
			EquationChanged();
		}

		private void RateSeriesChanged(object sender, EventArgs e)
		{
			EquationChanged();
		}

		private void InitValueSeriesChanged(object sender, EventArgs e)
		{
			EquationChanged();
		}

		private void LipschitzSeriesChanged(object sender, EventArgs e)
		{
			EquationChanged();
		}

		private void SignalHistoryLengthSeriesChanged(object sender, EventArgs e)
		{
			EquationChanged();
		}

		/// <summary>
		/// Every watched change on the referenced element funnels here: first the binding, then the
		/// source-code notification.
		/// </summary>
		private void EquationChanged()
		{
			if (GetBinding() != null)
			{
				GetBinding().NotifyChanged();
			}
			NotifyEquationSourceCodeChanged();
		}

		private void NotifyEquationSourceCodeChanged()
		{
			// Reference is dereferenced without a null check; this is reached only through
			// handlers attached to a non-null reference.
			var rateNode = Reference;
			if (rateNode.GetShowTitle())
			{
				// Same condition as in GetErrorText, so the notification fires exactly when the
				// error text would be returned.
				if (rateNode.GetAxisY() == null || rateNode.GetFallbackPalette() == 0)
				{
					NotifyUndefinedOutflowSourceCodeChanged();
				}
			}
		}

		/// <summary>
		/// The source code that throws a simulation exception when the outflow type is undefined.
		/// </summary>
		protected override string GetErrorText()
		{
			// Reference is used without a null check, so this must only be called while a
			// reference is set.
			var rateNode = Reference;
			if (rateNode.GetShowTitle())
			{
				if (rateNode.GetAxisY() == null || rateNode.GetFallbackPalette() == 0)
				{
					return undefinedOutflowText;
				}
			}
			// When the referenced element shows a title and has both an axis and a non-zero
			// palette, the base error text applies.
			return base.GetErrorText();
		}

		/// <summary>
		/// Detects whether the referenced element is missing.
		/// </summary>
		protected partial class ReferenceMissingEvaluator : EquationCompiler.Builder
		{
			protected override bool IsUndefined()
			{
				return IsMissing(equation.Reference);
			}

			private static bool IsMissing(IStyleSettings reference)
			{
				// A reference counts as missing when it is null, hides its title, or has no Y
				// axis; the checks short-circuit in that order.
				return reference == null || !reference.GetShowTitle() || reference.GetAxisY() == null;
			}

			private static ValueAccessor GetReferenceValue(IStyleSettings reference)
			{
				if (reference.GetAxisY() == null)
				{
					return null;
				}
				return Compile((Equation)reference.GetAxisY());
			}
		}
	}
}
