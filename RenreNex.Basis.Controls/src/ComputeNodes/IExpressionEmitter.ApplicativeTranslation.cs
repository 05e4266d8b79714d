using System.CodeDom;

using CacheMetricExpressions;
using Core;
using ModelGraph;

namespace ComputeNodes
{
	public partial class IExpressionEmitter
	{
		/// <summary>
		/// Code form of an emitter whose value is passed through a function: the read, the store
		/// target and the initial value of the emitter's field, or of the field's discrete copy
		/// (suffix D, as the pipe arrays name theirs) when asked for.
		/// </summary>
		protected class ApplicativeTranslation : DeferredAccessor
		{
			private readonly IExpressionEmitter owner;

			private readonly CodeExpression[] indices;

			public ApplicativeTranslation (IExpressionEmitter owner, SimulationCodeTypes types)
				: this (owner, types, null)
			{
			}

			public ApplicativeTranslation (IExpressionEmitter owner, SimulationCodeTypes types, CodeExpression[] args)
				: base (owner, types, args)
			{
				this.owner = owner;
				this.indices = args;
			}

			public virtual CodeExpression GenerateGet (SimulationCodeTypes types)
			{
				return BuildGet (types, false);
			}

			public virtual CodeExpression GenerateSet (SimulationCodeTypes types)
			{
				return BuildSet (types, false);
			}

			public virtual CodeExpression GenerateInit (SimulationCodeTypes types)
			{
				return BuildInit (types, false);
			}

			protected CodeExpression BuildGet (SimulationCodeTypes types, bool discrete)
			{
				return types.MapExpression (BuildSet (types, discrete));
			}

			/// <summary>
			/// Arguments count only when the unit's context has an indexer, as for the emitter's
			/// own reads.
			/// </summary>
			protected CodeExpression BuildSet (SimulationCodeTypes types, bool discrete)
			{
				CodeExpression field = new CodeFieldReferenceExpression (
					new CodeThisReferenceExpression (),
					"var" + this.owner.dataUnit.GetId ().ToString () + (discrete ? "D" : ""));
				IExpressionNode layer = this.owner.dataUnit.GetContext ().GetLayer ();
				if (this.indices == null || layer == null)
				{
					return field;
				}
				return layer.RenderWithArgs (types, this.indices, field);
			}

			/// <summary>
			/// The discrete copy starts from the field's value; the field from the emitter's
			/// expression.
			/// </summary>
			protected CodeExpression BuildInit (SimulationCodeTypes types, bool discrete)
			{
				if (discrete)
				{
					return BuildGet (types, false);
				}
				ICodeGenerator source = this.indices == null
					? this.owner.CreateTarget (types)
					: this.owner.CreateIndexedTarget (types, this.indices);
				return ((IRoundOperator) source).Render5 (types);
			}
		}
	}
}
