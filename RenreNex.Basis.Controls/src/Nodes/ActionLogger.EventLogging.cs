using System;


using Core;


namespace Nodes
{
	public partial class ActionLogger
	{
		/// <summary>Responds to the event.</summary>
		private void LogReplicaStarted(EventArgs e)
		{
			// The event arguments are not used, so only the method name is written.
			Console.WriteLine("LogReplicaStarted()");
		}
		
		/// <summary>Responds to the event.</summary>
		private void LogReplicaCompleted(EventArgs e)
		{
			Console.WriteLine("LogReplicaCompleted()");
		}

		/// <summary>Responds to the event.</summary>
		private void LogSemiReplicaStarted(EventArgs e)
		{
			Console.WriteLine("LogSemiReplicaStarted()");
		}
		
		/// <summary>Responds to the event.</summary>
		private void LogSemiReplicaCompleted(EventArgs e)
		{
			Console.WriteLine("LogSemiReplicaCompleted()");
		}
		
		///  <summary>Responds to the name activating event.</summary>
		private void LogNameActivating(NodeEventArgs e)
		{
			// This reads e.Node.Name, so a null Node throws before anything is written.
			Console.WriteLine("LogNameActivating(): name = {0}", e.Node().Name());
		}
		
		/// <summary>Responds to the name activated event.</summary>
		private void LogNameActivated(NodeEventArgs e)
		{
			Console.WriteLine("LogNameActivated(): name = {0}", e.Node().Name());
		}

		/// <summary>Responds to the name deactivating event.</summary>
		private void LogNameDeactivating(NodeEventArgs e)
		{
			Console.WriteLine("LogNameDeactivating(): name = {0}", e.Node().Name());
		}

		/// <summary>Responds to the name deactivated event.</summary>
		private void LogNameDeactivated(NodeEventArgs e)
		{
			Console.WriteLine("LogNameDeactivated(): name = {0}", e.Node().Name());
		}
		
		/// <summary>Responds to the name selecting event.</summary>
		private void LogNameSelecting(NodeEventArgs e)
		{
			Console.WriteLine("LogNameSelecting(): name = {0}", e.Node().Name());
		}
		
		/// <summary>Responds to the name selected event.</summary>
		private void LogNameSelected(NodeEventArgs e)
		{
			Console.WriteLine("LogNameSelected(): name = {0}", e.Node().Name());
		}
		
		/// <summary>Responds to the name deselecting event.</summary>
		private void LogNameDeselecting(NodeEventArgs e)
		{
			Console.WriteLine("LogNameDeselecting(): name = {0}", e.Node().Name());
		}

		/// <summary>Responds to the name deselected event.</summary>
		private void LogNameDeselected(NodeEventArgs e)
		{
			Console.WriteLine("LogNameDeselected(): name = {0}", e.Node().Name());
		}

		/// <summary>Responds to the subname activating event.</summary>
		private void LogSubnameActivating(OwnedItemEventArgs e)
		{
			// The space comes from e.Node cast to IStorageProvider, and the name comes from the
			// same argument cast to NodeEventArgs. Both casts throw InvalidCastException when the
			// runtime types do not match.
			Console.WriteLine("LogSubnameActivating(): space = {0}, name = {1}",
                e.Node().Name(), ((NodeEventArgs)e).Node().Name());
		}
		
		/// <summary>Responds to the subname activated event.</summary>
		private void LogSubnameActivated(OwnedItemEventArgs e)
		{
			Console.WriteLine("LogSubnameActivated(): space = {0}, name = {1}",
                e.Node().Name(), ((NodeEventArgs)e).Node().Name());
		}

		/// <summary>Responds to the subname deactivating event.</summary>
		private void LogSubnameDeactivating(OwnedItemEventArgs e)
		{
			Console.WriteLine("LogSubnameDeactivating(): space = {0}, name = {1}",
                e.Node().Name(), ((NodeEventArgs)e).Node().Name());
		}

		/// <summary>Responds to the subname deactivated event.</summary>
		private void LogSubnameDeactivated(OwnedItemEventArgs e)
		{
			Console.WriteLine("LogSubnameDeactivated(): space = {0}, name = {1}",
                e.Node().Name(), ((NodeEventArgs)e).Node().Name());
		}
		
		/// <summary>Responds to the subname selecting event.</summary>
		private void LogSubnameSelecting(OwnedItemEventArgs e)
		{
			Console.WriteLine("LogSubnameSelecting(): space = {0}, name = {1}",
                e.Node().Name(), ((NodeEventArgs)e).Node().Name());
		}
		
		/// <summary>Responds to the subname selected event.</summary>
		private void LogSubnameSelected(OwnedItemEventArgs e)
		{
			Console.WriteLine("LogSubnameSelected(): space = {0}, name = {1}",
                e.Node().Name(), ((NodeEventArgs)e).Node().Name());
		}
		
		/// <summary>Responds to the subname deselecting event.</summary>
		private void LogSubnameDeselecting(OwnedItemEventArgs e)
		{
			Console.WriteLine("LogSubnameDeselecting(): space = {0}, name = {1}",
                e.Node().Name(), ((NodeEventArgs)e).Node().Name());
		}

		/// <summary>Responds to the subname deselected event.</summary>
		private void LogSubnameDeselected(OwnedItemEventArgs e)
		{
			Console.WriteLine("LogSubnameDeselected(): space = {0}, name = {1}",
                e.Node().Name(), ((NodeEventArgs)e).Node().Name());
		}
		
		/// <summary>Responds to the subrange activating event.</summary>
		private void LogSubrangeActivating(OwnedItemsEventArgs e)
		{
			// The space comes from e.Items cast to IStorageProvider, and the count comes from the
			// argument viewed as CollectionEventArgs. An empty range still logs, with a count of
			// 0.
			Console.WriteLine("LogSubrangeActivating(): space = {0}, count = {1}",
                e.Items().Name(), ((CollectionEventArgs)e).Items.Count);
		}
		
		/// <summary>Responds to the subrange activated event.</summary>
		private void LogSubrangeActivated(OwnedItemsEventArgs e)
		{
			Console.WriteLine("LogSubrangeActivated(): space = {0}, count = {1}",
                e.Items().Name(), ((CollectionEventArgs)e).Items.Count);
		}

		/// <summary>Responds to the subrange deactivating event.</summary>
		private void LogSubrangeDeactivating(OwnedItemsEventArgs e)
		{
			Console.WriteLine("LogSubrangeDeactivating(): space = {0}, count = {1}",
                e.Items().Name(), ((CollectionEventArgs)e).Items.Count);
		}

		/// <summary>Responds to the subrange deactivated event.</summary>
		private void LogSubrangeDeactivated(OwnedItemsEventArgs e)
		{
			Console.WriteLine("LogSubrangeDeactivated(): space = {0}, count = {1}",
                e.Items().Name(), ((CollectionEventArgs)e).Items.Count);
		}
		
		/// <summary>Responds to the subrange selecting event.</summary>
		private void LogSubrangeSelecting(OwnedItemsEventArgs e)
		{
			Console.WriteLine("LogSubrangeSelecting(): space = {0}, count = {1}",
                e.Items().Name(), ((CollectionEventArgs)e).Items.Count);
		}
		
		/// <summary>Responds to the subrange selected event.</summary>
		private void LogSubrangeSelected(OwnedItemsEventArgs e)
		{
			Console.WriteLine("LogSubrangeSelected(): space = {0}, count = {1}",
                e.Items().Name(), ((CollectionEventArgs)e).Items.Count);
		}
		
		/// <summary>Responds to the subrange deselecting event.</summary>
		private void LogSubrangeDeselecting(OwnedItemsEventArgs e)
		{
			Console.WriteLine("LogSubrangeDeselecting(): space = {0}, count = {1}",
                e.Items().Name(), ((CollectionEventArgs)e).Items.Count);
		}

		/// <summary>Responds to the subrange deselected event.</summary>
		private void LogSubrangeDeselected(OwnedItemsEventArgs e)
		{
			Console.WriteLine("LogSubrangeDeselected(): space = {0}, count = {1}",
                e.Items().Name(), ((CollectionEventArgs)e).Items.Count);
		}
	}
}
