using System;


namespace Nodes
{
	public partial class ActionLogger
	{
		/// <summary>Marks the beginning of an transacted action.</summary>
		private void StartAction(String description)
		{
			// The description is written as given, and a null description prints as an empty
			// placeholder.
			Console.WriteLine("StartAction ({0})", description);
		}
		
		/// <summary>Marks the beginning of an transacted action.</summary>
		private void StartAction(String description, Boolean isCancelable)
		{
			// The Boolean is formatted with its default string, True or False.
			Console.WriteLine("StartAction ({0}, {1})", description, isCancelable);
		}
		
		/// <summary>Marks the end of a transacted action.</summary>
		private void CompleteAction()
		{
			Console.WriteLine("CompleteAction()");
		}

		/// <summary>Marks the end of a transacted action.</summary>
		private void CompleteAction(Boolean successfully)
		{
			// The successfully flag is formatted as True or False.
			Console.WriteLine("CompleteAction ({0})", successfully);
		}
	}
}
