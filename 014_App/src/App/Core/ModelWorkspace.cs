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
	/// DefaultMember together with the SpecialName get_Item lets the lookup be read as an indexer
	/// keyed by BufferMode.
	/// </summary>
	[global::System.Reflection.DefaultMember("Item")]
	public interface IKeyedLookup {
		
		[global::System.Runtime.CompilerServices.SpecialName]
		int get_Item(global::Core.BufferMode mode);
	}

	/// <summary>
	/// Indexed by ChannelState, parallel in shape to IKeyedLookup.
	/// </summary>
	[global::System.Reflection.DefaultMember("Item")]
	public interface IRecordLookup {
		
		[global::System.Runtime.CompilerServices.SpecialName]
		int get_Item(global::Core.ChannelState state);
	}

}
