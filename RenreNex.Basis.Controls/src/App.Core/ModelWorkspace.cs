/*
 * Declares three structs that each pair a bool flag with a double, and two lookups that map a
 * Core.BufferMode or a Core.ChannelState to an integer index.
 */
namespace App.Core {

	public struct Reading {
		
		public bool Enabled;
		
		public double Amount;
	}

	public struct Measure2 {

		public bool Valid;

		public double Magnitude;
	}

	public struct Sample {
		
		public bool Visible;
		
		public double Weight;
	}

	/// <summary>
	/// Gives the slot index of a BufferMode.
	/// </summary>
	[global::System.Reflection.DefaultMember("Item")]
	public interface IKeyedLookup {
		
		int GetIndex(global::Core.BufferMode mode);
	}

	[global::System.Reflection.DefaultMember("Item")]
	public interface IRecordLookup {
		
		int GetIndex(global::Core.ChannelState state);
	}

}
