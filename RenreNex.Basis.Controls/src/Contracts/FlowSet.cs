using System.Collections;

namespace Contracts
{
	/// <summary>
	/// Represents the flows related to a shape together with the detected error.
	/// </summary>
	public struct FlowSet
	{
		private IStyleSettings outflow;
		private IStyleSettings overflow;
		private IStyleSettings leakflow;
		private Visibility error;

		/// <summary>
		/// Gets the outflow if it exists or null.
		/// </summary>
		public IStyleSettings GetOutflow()
		{
			return outflow;
		}

		/// <summary>
		/// Gets the overflow if it exists or null.
		/// </summary>
		public IStyleSettings GetOverflow()
		{
			return overflow;
		}

		/// <summary>
		/// Gets the leakflow if it exists or null.
		/// </summary>
		public IStyleSettings GetLeakflow()
		{
			return leakflow;
		}

		/// <summary>
		/// Gets the error code.
		/// </summary>
		public Visibility GetIssue()
		{
			return error;
		}

		/// <summary>
		/// Deduces the flows from the shape.
		/// </summary>
		/// <param name="shape">The shape.</param>
		/// <returns>Returned flows.</returns>
		public static FlowSet Classify(IDocumentIndex shape)
		{
			IStyleSettings outflow = null;
			IStyleSettings overflow = null;
			IStyleSettings leakflow = null;
			Visibility error = Visibility.None;
			
			// The property value must be enumerable and hold only IShapeNode items, or the cast or
			// the loop throws.
			foreach (IShapeNode it in (IEnumerable)shape.GetProperty(Mode.Shapeless))
			{
				IStyleSettings flow = it.Model as IStyleSettings;

				// Nodes whose model is not IStyleSettings are skipped and never counted as errors.
				if (flow != null)
				{
					if (it.FlowType == Density.Outflow)
					{
						if (outflow == null)
						{
							outflow = flow;
						}
						else
						{
							error = Visibility.AmbiguousOutflow;
							// After a break, the flows already found stay in the result, so a
							// caller should check the error first.
							break;
						}
					}
					else if (it.FlowType == Density.Overflow)
					{
						if (overflow == null)
						{
							overflow = flow;
						}
						else
						{
							error = Visibility.AmbiguousOverflow;
							break;
						}
					}
					else if (it.FlowType == Density.Leakflow)
					{
						if (leakflow == null)
						{
							leakflow = flow;
						}
						else
						{
							error = Visibility.AmbiguousLeakflow;
							break;
						}
					}
					else
					{
						error = Visibility.UnknownFlow;
						break;
					}
				}
			}
			
			// Fields are set one by one on a default value because the struct has no constructor
			// taking them.
			FlowSet flows = default(FlowSet);
			flows.outflow = outflow;
			flows.overflow = overflow;
			flows.leakflow = leakflow;
			flows.error = error;
			return flows;
		}
	}
}
