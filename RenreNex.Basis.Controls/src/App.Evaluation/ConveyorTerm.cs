using App.Expressions;
using CodeDomAdapters;
using ModelGraph;
using Expressions;
using Model;

namespace App.Evaluation
{
	/// <summary>
	/// Defines the operator 'conveyor' that returns an instance of the 'Conveyor' type.
	/// </summary>
	public class ConveyorTerm : ComputationFunction
	{
		/// <summary>
		/// The fields are public and mutable, so ToString and translation see any later
		/// reassignment.
		/// </summary>
		public Expression Capacity;

		public Expression TransportTime;

		public Expression PreparationTime;

		public Expression HoldingTime;

		public Expression PassingTime;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="capacity">Returns the capacity of the conveyor</param>
		/// <param name="transportTime">Returns a transportation time for a new batch</param>
		public ConveyorTerm(Expression capacity, Expression transportTime) :
			this(capacity, transportTime, (Expression)0d, (Expression)double.PositiveInfinity, (Expression)0d)
		{ }

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="capacity">Returns the capacity of the conveyor</param>
		/// <param name="transportTime">Returns a transportation time for a new batch</param>
		/// <param name="preparationTime">Returns the preparation time before a new batch is transported</param>
		public ConveyorTerm(Expression capacity, Expression transportTime, Expression preparationTime)
			: this(capacity, transportTime, preparationTime, (Expression)double.PositiveInfinity, (Expression)0d)
		{ }

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="capacity">Returns the capacity of the conveyor</param>
		/// <param name="transportTime">Returns a transportation time for a new batch</param>
		/// <param name="preparationTime">Returns the preparation time before a new batch is transported</param>
		/// <param name="holdingTime">Returns the holding time after a new batch has been transported</param>
		public ConveyorTerm(Expression capacity, Expression transportTime, Expression preparationTime, Expression holdingTime)
			: this(capacity, transportTime, preparationTime, holdingTime, (Expression)0d)
		{ }

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="capacity">Returns the capacity of the conveyor</param>
		/// <param name="transportTime">Returns a transportation time for a new batch</param>
		/// <param name="preparationTime">Returns the preparation time before a new batch is transported</param>
		/// <param name="holdingTime">Returns the holding time after a new batch has been transported</param>
		/// <param name="passingTime">Returns the passing time when transporting a new batch</param>
		public ConveyorTerm(Expression capacity, Expression transportTime, Expression preparationTime, Expression holdingTime, Expression passingTime)
		{
			Capacity = capacity;
			TransportTime = transportTime;
			PreparationTime = preparationTime;
			HoldingTime = holdingTime;
			PassingTime = passingTime;
		}

		/// <summary>
		/// Provides 'at time' translation.
		/// </summary>
		public override Expression Derivative(DataUnit unit)
		{
			// Delayed translation uses the factory A and start translation uses a; everything else
			// matches.
			ConveyorBuilder builder = ConveyorBuilder.Create(unit, this.Capacity, this.TransportTime, this.PreparationTime, this.HoldingTime, this.PassingTime);

			// The same builder result is registered as an input and then returned as a reference.
			unit.GetInputs().AddUnit(builder.Value());
			return new MapReference(builder.Value());
		}

		/// <summary>
		/// Provides 'start' translation.
		/// </summary>
		public override Expression Gradient(DataUnit unit)
		{
			ConveyorBuilder builder = ConveyorBuilder.CreateUnscaled(unit, this.Capacity, this.TransportTime, this.PreparationTime, this.HoldingTime, this.PassingTime);

			unit.GetInputs().AddUnit(builder.Value());
			return new MapReference(builder.Value());
		}

		public override string ToString()
		{
			// The longest non-null trailing argument chooses the format, so null fields print as
			// empty text. Because the shorter constructors fill in defaults, all five values are
			// printed unless they were set to null.
			if (PassingTime != null)
			{
				return string.Format("conveyor ({0}, {1}, {2}, {3}, {4})", Capacity, TransportTime, PreparationTime, HoldingTime, PassingTime);
			}
			else if (HoldingTime != null)
			{
				return string.Format("conveyor ({0}, {1}, {2}, {3})", Capacity, TransportTime, PreparationTime, HoldingTime);
			}
			else if (PreparationTime != null)
			{
				return string.Format("conveyor ({0}, {1}, {2})", Capacity, TransportTime, PreparationTime);
			}

			return string.Format("conveyor ({0}, {1})", Capacity, TransportTime);
		}
	}
}
