/*
 * Wraps a stream-valued source expression as a sampling term that yields a block generator.
 * Derivative and Gradient rebuild the wrapper around the transformed source. Simplify and
 * Normalize work out the result's type mask from the mask of the source. The nested
 * ByStreamExpression turns the source's code generator into a CodeDom expression. For a source
 * that is not an indexed stream, Simplify returns the empty mask while Normalize throws, so one
 * tolerates the same input the other rejects.
 */
using System.CodeDom;
using App.Expressions;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using App.Translation;

namespace ModelExpressions
{
    public class ByStreamBlockGenerator : SamplingTermBase
    {
        private readonly DataUnit owner;

        private readonly Expression source;

        public ByStreamBlockGenerator(Expression source)
        {
            this.owner = null;
            this.source = source;
        }

        public ByStreamBlockGenerator(DataUnit owner, Expression source)
        {
            this.owner = owner;
            this.source = source;
        }

        /// <summary>
        /// Returns a new wrapper whose owner is the given unit and whose source is the source's
        /// derivative, so this wrapper stays the outermost term.
        /// </summary>
        public override Expression Derivative(DataUnit unit)
        {
            return new ByStreamBlockGenerator (unit, source.Derivative (unit));
        }

        public override Expression Gradient(DataUnit unit)
        {
            return new ByStreamBlockGenerator (unit, source.Gradient (unit));
        }

        /// <summary>
        /// Full is tested before optional, so a qualifier for which both hold maps to IndexedFull.
        /// Any other qualifier yields the empty mask instead of failing.
        /// </summary>
        private TypeMask GetBlockMask(Qualifier transacts)
        {
            if (Qualifier.IsFull (transacts))
            {
                return TypeMask.IndexedFull;
            }
            else if (Qualifier.IsOptional (transacts))
            {
                return TypeMask.IndexedOptional;
            }
            else
            {
                return CounterDefaults.EmptyMask;
            }
        }

        /// <summary>
        /// Uses the same mapping as GetBlockMask, but a qualifier that is neither full nor optional
        /// throws InvalidTermException naming the source.
        /// </summary>
        private TypeMask GetValidatedBlockMask(Qualifier transacts)
        {
            if (Qualifier.IsFull (transacts))
            {
                return TypeMask.IndexedFull;
            }
            else if (Qualifier.IsOptional (transacts))
            {
                return TypeMask.IndexedOptional;
            }
            else
            {
                throw new InvalidTermException(source, "Unknown type of transacts");
            }
        }

        /// <summary>
        /// Only an indexed mask carries a qualifier worth inspecting. A non-indexed mask gives the
        /// empty mask here, while GetValidatedBlockMask throws for the same input.
        /// </summary>
        private TypeMask GetBlockMask(TypeMask stream)
        {
            if (TypeMask.IsIndexed (stream))
            {
                return GetBlockMask (stream.GetQualifier ());
            }
            else
            {
                return CounterDefaults.EmptyMask;
            }
        }

        private TypeMask GetValidatedBlockMask(TypeMask stream)
        {
            if (TypeMask.IsIndexed (stream))
            {
                return GetValidatedBlockMask (stream.GetQualifier ());
            }
            else
            {
                throw new InvalidTermException(source, "Expected a stream computation");
            }
        }

        /// <summary>
        /// Simplifies the source first and then classifies its options, so a source that is not a
        /// stream yields a marker with the empty mask rather than an error.
        /// </summary>
        public override Marker Simplify()
        {
            return new Marker(GetBlockMask (source.Simplify ().Options ()));
        }

        /// <summary>
        /// Normalizes the source and validates its mask, so a non-indexed source or an unrecognized
        /// qualifier surfaces here as InvalidTermException.
        /// </summary>
        public override Marker Normalize()
        {
            return new Marker(GetValidatedBlockMask (source.Normalize ().Options ()));
        }

        /// <summary>
        /// The doubled braces are format escapes. With a source description "x", the output starts
        /// "simulation.Bind(x, function(s) {" and ends with "})". The indent is handed only to the
        /// source.
        /// </summary>
        public override string Describe(string indent)
		{
            return string.Format("simulation.Bind({0}, function(s) {{\n  return simulation.Return (TranslationOptionModule.GeneratorBlockByStream(s));\n}})", source.Describe(indent));
		}

        public override ICodeGenerator CreateExpression(SimulationCodeTypes unit)
		{
			return new ByStreamExpression (this, unit);
		}

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes unit, CodeExpression[] parameters)
		{
			return new ByStreamExpression (this, unit, parameters);
		}

		public override string ToString()
		{
			return "BlockGenerator.byStream (" + source + ")";
		}

		/// <summary>
		/// Creates the source's code generator eagerly in its constructor and renders it through
		/// the shared ByStreamExpression builder.
		/// </summary>
		protected class ByStreamExpression : IModuloOperator, ICodeGenerator
		{
			private global::App.Expressions.CodeStreamBase Operand;
			public ByStreamExpression(ByStreamBlockGenerator parent, SimulationCodeTypes unit)
			{
				// The cast requires the source's generator to derive from CodeStreamBase. Any
				// other generator throws InvalidCastException at construction time, not at render
				// time.
				this.Operand = (global::App.Expressions.CodeStreamBase) parent.source.CreateExpression (unit);
			}

			public ByStreamExpression(ByStreamBlockGenerator parent, SimulationCodeTypes unit, CodeExpression[] parameters)
			{
				this.Operand = (global::App.Expressions.CodeStreamBase) parent.source.CreateIndexedExpression (unit, parameters);
			}
            
			public virtual CodeExpression Render(SimulationCodeTypes unit)
			{
				return global::CacheMetricExpressions.ByStreamExpression.Build (unit, Operand);
			}
		}
    }
}
