/*
 * Declares plain value types for a 3D point, a minimum/maximum pair, a span and a rectangle,
 * alongside small contracts: IContext hands out its current IIndexable, IApplier acts on a context
 * under an IOwnership, and ICounter reports a count and a capacity.
 */
#pragma warning disable 1591

namespace App.Core {

	public struct Point3D {
		
		public double X;
		
		public double Y;
		
		public double Z;
	}

	public struct Bounds {
		
		public double Minimum;
		
		public double Maximum;
	}

	public interface IContext {
		
		[global::System.Runtime.CompilerServices.SpecialName]
		global::App.Core.IIndexable GetCurrent();
	}

	public interface IApplier {
		
		void Apply(global::App.Core.IContext context, global::App.Core.IOwnership ownership);
	}

	public interface ICounter {
		
		[global::System.Runtime.CompilerServices.SpecialName]
		int GetCount();
		
		[global::System.Runtime.CompilerServices.SpecialName]
		int GetCapacity();
	}

	/// <summary>
	/// Alpha is 0 and each following member adds one, up to Lambda at 10, so inserting a member
	/// shifts every later value.
	/// </summary>
	public enum Phase : int {
		Alpha,
		Beta,
		Gamma,
		Delta,
		Epsilon,
		Zeta,
		Eta,
		Theta,
		Iota,
		Kappa,
		Lambda,
	}

	public struct Span {
		
		public bool Inclusive;
		
		public double Length;
	}

	public struct Rectangle {
		
		public double Left;
		
		public double Top;
		
		public double Right;
		
		public double Bottom;
	}

}
