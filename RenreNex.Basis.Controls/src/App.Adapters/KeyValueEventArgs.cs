using System;

namespace App.Adapters
{
	// provides a key and a value with an event
	public class KeyValueEventArgs : EventArgs
	{
		// Return the key
		public string Key
        {
			// Key returns the first constructor argument and Value the second.
			get { return this.type; }
        }
		
		// Return the value
		public string Value
        {
			get { return this.str; }
        }

		// Create a new instance
		public KeyValueEventArgs(string type, string str)
		{
			this.type = type;
			this.str = str;
		}

		// the key and the value
		private string type;
		private string str;
	}
}
