using System.Diagnostics;
using System.CodeDom;
using App.Evaluation;
using App.Expressions;
using App.Facility;
using App.FunctionTerms;
using CacheHoldingMetrics;
using CacheMetricExpressions;
using CodeDomAdapters;
using ComputeNodes;
using Core;
using ModelGraph;
using Model;

namespace App.Streams
{
	/// <summary>
	/// Represents the average residence time.
	/// </summary>
	public class LinkChainResidenceTime : SamplingTermBase
	{
		/// <summary>
		/// The LinkChain.
		/// </summary>
		protected readonly Expression linkChain;

		/// <summary>
		/// Initializes a new instance of the <see cref="LinkChainResidenceTime"/> class.
		/// </summary>
		/// <param name="linkChain">The LinkChain.</param>
		public LinkChainResidenceTime(Expression linkChain)
        {
			this.linkChain = linkChain;
		}

        /// <summary>
        /// Evaluate the expression in the strict mode.
        /// </summary>
        public override Expression Derivative(DataUnit z)
        {
            // Both modes require a pinned context. Trace.Assert is compiled whenever TRACE is
            // defined, including release builds.
            Trace.Assert(z.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Strict mode never evaluates the link chain and always yields a NaN constant.
            return new DoubleValueTerm(double.NaN).Derivative(z);
        }

        /// <summary>
        /// Evaluate the expression in the lazy mode.
        /// </summary>
        public override Expression Gradient(DataUnit z)
        {
            Trace.Assert(z.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Lazy mode evaluates only the link chain argument and wraps the result again, so the
            // measurement itself stays deferred.
            return new LinkChainResidenceTime(this.linkChain.Gradient(z));
        }

        /// <summary>
        /// Try to resolve the marker of this expression.
        /// </summary>
		public override Marker Simplify ()
		{
			// Simplify falls back to Marker.Tertiary when the chain's options are not cached.
			// Normalize throws in that case instead.
			if (TypeMask.IsCached(this.linkChain.Simplify().Options())) {
				return new Marker(TypeMask.OptionalNested);
			} else {
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// Resolve the marker of this expression.
		/// </summary>
		public override Marker Normalize()
		{
			if (TypeMask.IsCached(this.linkChain.Normalize().Options())) {
				return new Marker(TypeMask.OptionalNested);
			}
			throw new InvalidTermException(linkChain, "Expected the LinkChain entity");
		}

        /// <summary>
        /// Get the script of the expression.
        /// </summary>
        public override string Describe(string z)
        {
			// The doubled braces are string.Format escapes for literal braces. {0} is the chain's
			// script, whose result is bound to r and passed to the module function.
			return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.LinkChainAverageResidenceTimeBlockExpression (r));\n}})", this.linkChain.Describe(z));
		}

        /// <summary>
        /// Generate the CodeDom expression.
        /// </summary>
        /// <param name="types">The code types.</param>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
			return new ResidenceTimeExpression (this, types);
		}

        /// <summary>
        /// Generate the CodeDom expression.
        /// </summary>
        /// <param name="types">The code types.</param>
        /// <param name="args">The arguments.</param>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
        {
			return new ResidenceTimeExpression (this, types, args);
		}

        /// <summary>
        /// Convert to string.
        /// </summary>
        /// <returns>A string representation of this expression.</returns>
        public override string ToString ()
        {
            return "LinkChain.averageResidenceTime(" + linkChain + ")";
        }

		/// <summary>
		/// Represents the average residence time block.
		/// </summary>
		protected class ResidenceTimeExpression : IRoundOperator, ICodeGenerator
		{
            /// <summary>
            /// The LinkChain.
            /// </summary>
            readonly ILogOperator Q;

            /// <summary>
            /// Initializes a new instance of the <see cref="ResidenceTimeExpression"/> class.
            /// </summary>
            public ResidenceTimeExpression (LinkChainResidenceTime owner, SimulationCodeTypes types)
            {
                // The cast runs at construction, so a chain generator that is not an ILogOperator
                // fails here with InvalidCastException.
                this.Q = (ILogOperator)owner.linkChain.CreateExpression(types);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ResidenceTimeExpression"/> class.
            /// </summary>
            public ResidenceTimeExpression (LinkChainResidenceTime owner, SimulationCodeTypes types, CodeExpression[] args)
            {
                this.Q = (ILogOperator)owner.linkChain.CreateIndexedExpression(types, args);
            }

            /// <summary>
            /// Generate the expression.
            /// </summary>
            public virtual CodeExpression Render5 (SimulationCodeTypes types)
            {
                // The residence time is built as the base expression, and the integer and boolean
                // forms convert from it.
                return AverageResidenceTimeBuilder.BuildAverageResidenceTime (types, this.Q);
            }

            /// <summary>
            /// Generate the integer expression.
            /// </summary>
            public virtual CodeExpression RenderNegated (SimulationCodeTypes types)
            {
                return ConvertHelper.ToInt32 (this.Render5 (types));
            }

            /// <summary>
            /// Generate the boolean expression.
            /// </summary>
            public virtual CodeExpression RenderAlt (SimulationCodeTypes types)
            {
                return ConvertHelper.ToBoolean (this.Render5 (types));
            }
		}
	}

	/// <summary>
	/// Represents the length of the queue.
	/// </summary>
	public class LinkChainQueueLength : SamplingTermBase
	{
		/// <summary>
		/// The LinkChain.
		/// </summary>
		protected readonly Expression linkChain;

		/// <summary>
		/// Initializes a new instance of the <see cref="LinkChainQueueLength"/> class.
		/// </summary>
		/// <param name="linkChain">The Linkchain.</param>
		public LinkChainQueueLength(Expression linkChain)
        {
			this.linkChain = linkChain;
		}

        /// <summary>
        /// Evaluate the expression in the strict mode.
        /// </summary>
        public override Expression Derivative(DataUnit z)
        {
            Trace.Assert(z.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Strict mode never evaluates the link chain and always yields the constant 0.
            return new ConstantReturn(0).Derivative(z);
        }

        /// <summary>
        /// Evaluate the expression in the lazy mode.
        /// </summary>
        public override Expression Gradient(DataUnit z)
        {
            Trace.Assert(z.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new LinkChainQueueLength(this.linkChain.Gradient(z));
        }

        /// <summary>
        /// Try to resolve the marker of this expression.
        /// </summary>
		public override Marker Simplify ()
		{
			if (TypeMask.IsCached(this.linkChain.Simplify().Options())) {
				// The three link chain classes differ only in this mask, the strict fallback
				// value, the script function name and the builder they call.
				return new Marker(TypeMask.SizedNested);
			} else {
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// Resolve the marker of this expression.
		/// </summary>
		public override Marker Normalize()
		{
			if (TypeMask.IsCached(this.linkChain.Normalize().Options())) {
				return new Marker(TypeMask.SizedNested);
			}
			throw new InvalidTermException(linkChain, "Expected the LinkChain entity");
		}

        /// <summary>
        /// Get the script of the expression.
        /// </summary>
        public override string Describe(string z)
        {
			return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.LinkChainQueueLengthBlockExpression (r));\n}})", this.linkChain.Describe(z));
		}

        /// <summary>
        /// Generate the CodeDom expression.
        /// </summary>
        /// <param name="types">The code types.</param>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
			return new QueueLengthExpression (this, types);
		}

        /// <summary>
        /// Generate the CodeDom expression.
        /// </summary>
        /// <param name="types">The code types.</param>
        /// <param name="args">The arguments.</param>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
        {
			return new QueueLengthExpression (this, types, args);
		}

        /// <summary>
        /// Convert to string.
        /// </summary>
        /// <returns>A string representation of this expression.</returns>
        public override string ToString ()
        {
            return "LinkChain.queueLength(" + linkChain + ")";
        }

		/// <summary>
		/// Represents the length of the queue block.
		/// </summary>
		protected class QueueLengthExpression : IRoundOperator, ICodeGenerator
		{
            /// <summary>
            /// The LinkChain.
            /// </summary>
            readonly ILogOperator Q;

            /// <summary>
            /// Initializes a new instance of the <see cref="QueueLengthExpression"/> class.
            /// </summary>
            public QueueLengthExpression (LinkChainQueueLength owner, SimulationCodeTypes types)
            {
                this.Q = (ILogOperator)owner.linkChain.CreateExpression(types);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="QueueLengthExpression"/> class.
            /// </summary>
            public QueueLengthExpression (LinkChainQueueLength owner, SimulationCodeTypes types, CodeExpression[] args)
            {
                this.Q = (ILogOperator)owner.linkChain.CreateIndexedExpression(types, args);
            }

            /// <summary>
            /// Generate the double expression.
            /// </summary>
            public virtual CodeExpression Render5 (SimulationCodeTypes types)
            {
				// Unlike ResidenceTimeExpression, the base here is the count built by
				// RenderNegated. The double and boolean forms convert from that count.
				return ConvertHelper.ToDouble (this.RenderNegated (types));
            }

            /// <summary>
            /// Generate the expression.
            /// </summary>
            public virtual CodeExpression RenderNegated (SimulationCodeTypes types)
            {
                return QueueCountBuilder.BuildQueueCount (types, this.Q);
            }

            /// <summary>
            /// Generate the boolean expression.
            /// </summary>
            public virtual CodeExpression RenderAlt (SimulationCodeTypes types)
            {
                return ConvertHelper.ToBoolean (this.RenderNegated (types));
            }
		}
	}

	/// <summary>
	/// Represents the link chain queue length statistics.
	/// </summary>
	public class LinkChainQueueLengthStats : SamplingTermBase
	{
		/// <summary>
		/// The LinkChain.
		/// </summary>
		protected readonly Expression linkChain;

		/// <summary>
		/// Initializes a new instance of the <see cref="LinkChainQueueLengthStats"/> class.
		/// </summary>
		/// <param name="linkChain">The LinkChain.</param>
		public LinkChainQueueLengthStats(Expression linkChain)
        {
			this.linkChain = linkChain;
		}

        /// <summary>
        /// Evaluate the expression in the strict mode.
        /// </summary>
        public override Expression Derivative(DataUnit z)
        {
            Trace.Assert(z.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Strict mode never evaluates the link chain. It yields a fixed choice between
            // EmptyStats and the constant 0.
            return new ChoiceExpression(new App.Evaluation.EmptyValueTerm(), new ConstantReturn(0)).Derivative(z);
        }

        /// <summary>
        /// Evaluate the expression in the lazy mode.
        /// </summary>
        public override Expression Gradient(DataUnit z)
        {
            Trace.Assert(z.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new LinkChainQueueLengthStats(this.linkChain.Gradient(z));
        }

        /// <summary>
        /// Try to resolve the marker of this expression.
        /// </summary>
		public override Marker Simplify ()
		{
			if (TypeMask.IsCached(this.linkChain.Simplify().Options())) {
				// This is the same cached check as the other link chain classes, but it produces a
				// LazyNested marker.
				return new Marker(TypeMask.LazyNested);
			} else {
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// Resolve the marker of this expression.
		/// </summary>
		public override Marker Normalize()
		{
			if (TypeMask.IsCached(this.linkChain.Normalize().Options())) {
				return new Marker(TypeMask.LazyNested);
			}
			throw new InvalidTermException(linkChain, "Expected the LinkChain entity");
		}

        /// <summary>
        /// Get the script of the expression.
        /// </summary>
        public override string Describe(string z)
        {
			return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.LinkChainQueueLengthStatsBlockExpression (r));\n}})", this.linkChain.Describe(z));
		}

        /// <summary>
        /// Generate the CodeDom expression.
        /// </summary>
        /// <param name="types">The code types.</param>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
			return new QueueLengthStatsExpression (this, types);
		}

        /// <summary>
        /// Generate the CodeDom expression.
        /// </summary>
        /// <param name="types">The code types.</param>
        /// <param name="args">The arguments.</param>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
        {
			return new QueueLengthStatsExpression (this, types, args);
		}

        /// <summary>
        /// Convert to string.
        /// </summary>
        /// <returns>A string representation of this expression.</returns>
        public override string ToString ()
        {
            return "LinkChain.queueLengthStats(" + linkChain + ")";
        }

		/// <summary>
		/// Represents the link chain queue length stats block.
		/// </summary>
		protected class QueueLengthStatsExpression : IRangeNode, ICodeGenerator
		{
            /// <summary>
            /// The LinkChain.
            /// </summary>
            readonly ILogOperator Q;

            /// <summary>
            /// Initializes a new instance of the <see cref="QueueLengthStatsExpression"/> class.
            /// </summary>
            public QueueLengthStatsExpression (LinkChainQueueLengthStats owner, SimulationCodeTypes types)
            {
                this.Q = (ILogOperator)owner.linkChain.CreateExpression(types);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="QueueLengthStatsExpression"/> class.
            /// </summary>
            public QueueLengthStatsExpression (LinkChainQueueLengthStats owner, SimulationCodeTypes types, CodeExpression[] args)
            {
                this.Q = (ILogOperator)owner.linkChain.CreateIndexedExpression(types, args);
            }

            /// <summary>
            /// Generate the statistics expression.
            /// </summary>
            public virtual CodeExpression GetPointerExpression (SimulationCodeTypes types)
            {
				// The chain generator is fixed at construction, so every call builds from the same
				// ILogOperator.
				return QueueCountStatsBuilder.BuildQueueCountStats (types, this.Q);
            }
		}
	}
}
