/*
 * Provides three abstract bases for compute nodes, and every one of them returns false from
 * ShouldEmit. SpaceExpressionBase only stores a data unit. ExpressionBase derives its descriptor
 * and reference markers from its optional argument, and picks a statement form from its source
 * unit. RandomBaseExpression always reports OptionalNested markers and turns a non-null source
 * into a ParameterComputation.
 */
namespace App.Blocks
{
	using System;
	using System.CodeDom;
	using System.Runtime.CompilerServices;
	using Microsoft.FSharp.Core;
	using App.CodeGeneration;
	using global::ModelGraph;
	using App.Facility;
	using App.Streams;
	using CodeDomAdapters;
	using CacheMetricExpressions;
	using global::Core;
	using Model;

	public abstract class SpaceExpressionBase : ComputeNodeBase
	{
		protected readonly DataUnit expression;

		protected SpaceExpressionBase(DataUnit unit) : base()
		{
			this.expression = unit;
		}

		public SpaceExpressionBase() : base()
		{
			this.expression = null;
		}

		public override bool ShouldEmit()
		{
			return false;
		}
	}

	public abstract class ExpressionBase : ComputeNodeBase
	{
		protected readonly DataUnit source;

		protected readonly Expression argument;

		protected ExpressionBase(DataUnit unit, Expression argument) : base()
		{
			this.source = unit;
			this.argument = argument;
		}

		public ExpressionBase() : base()
		{
			this.source = null;
			this.argument = null;
		}

		public ExpressionBase(Expression argument) : base()
		{
			this.source = null;
			this.argument = argument;
		}

		/// <summary>
		/// A null argument, or one whose simplified form passes IsOption2, gives an OptionalNested
		/// marker; any other argument gives Marker.Tertiary.
		/// </summary>
		public override Marker ToDescriptor()
		{
			if (this.argument == null)
			{
				return new Marker(TypeMask.OptionalNested);
			}
			else if (this.argument.Simplify().IsOption2())
			{
				return new Marker(TypeMask.OptionalNested);
			}
			else
			{
				return Marker.Tertiary;
			}
		}

		/// <summary>
		/// This never returns anything except OptionalNested. It uses Normalize rather than
		/// Simplify, and it throws when a non-null argument fails IsOption2 after normalizing.
		/// </summary>
		public override Marker ToReference()
		{
			if (this.argument == null)
			{
				return new Marker(TypeMask.OptionalNested);
			}
			else if (!this.argument.Normalize().IsOption2())
			{
				throw new InvalidTermException(this.argument, "The argument must be a scalar expression");
			}
			else
			{
				return new Marker(TypeMask.OptionalNested);
			}
		}

		/// <summary>
		/// The source must come from the constructor that takes a unit, or this throws. An init
		/// unit is checked first and gives a FiniteBlock; otherwise category Value4 gives an
		/// IterantCombinator, and any other category throws.
		/// </summary>
		public override Expression GetStatements()
		{
			if (this.source == null)
			{
				throw new InvalidOperationException();
			}
			else if (this.source.IsInitUnit())
			{
				return new FiniteBlock(this);
			}
			else if (this.source.GetCategory() == Status.Value4)
			{
				return new IterantCombinator(this);
			}
			else 
			{
				throw new InvalidOperationException();
			}
		}

		public override bool ShouldEmit()
		{
			return false;
		}
	}
	
	public abstract class RandomBaseExpression : ComputeNodeBase
	{
		protected readonly DataUnit source;

		protected RandomBaseExpression(DataUnit unit) : base()
		{
			this.source = unit;
		}

		public RandomBaseExpression() : base()
		{
			this.source = null;
		}

		public override Marker ToDescriptor()
		{
			return new Marker(TypeMask.OptionalNested);
		}

		public override Marker ToReference()
		{
			return new Marker(TypeMask.OptionalNested);
		}

		/// <summary>
		/// After the parameterless constructor the source stays null, so this throws; otherwise the
		/// node becomes a ParameterComputation.
		/// </summary>
		public override Expression GetStatements()
		{
			if (this.source == null)
			{
				throw new InvalidOperationException();
			}
			return new ParameterComputation(this);
		}

		public override bool ShouldEmit()
		{
			return false;
		}
	}
}
