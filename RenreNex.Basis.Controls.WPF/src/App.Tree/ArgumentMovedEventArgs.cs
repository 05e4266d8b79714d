using System;

namespace App.Tree
{
	/// <summary>
	/// This class represents arguments of the corresponding event.
	/// </summary>
	public class ArgumentMovedEventArgs : EventArgs
	{
		private Lexeme source;
		private Lexeme target;
		private int index;
		
		/// <summary>
		/// Return the source lexeme.
		/// </summary>
		public Lexeme Source
		{
			get
			{
				return source;
			}
		}
		
		/// <summary>
		/// Return the target lexeme.
		/// </summary>
		public Lexeme Target
		{
			get
			{
				return target;
			}
		}
		
		/// <summary>
		/// Return the argument index value.
		/// </summary>
		public int Index
		{
			get
			{
				return index;
			}
		}
	
		/// <summary>
		/// Initializes a new instance of the class with specified arguments.
		/// </summary>
		public ArgumentMovedEventArgs(Lexeme source, Lexeme target, int index)
		{
			this.source = source;
			this.target = target;
			this.index = index;
		}
	}
}
