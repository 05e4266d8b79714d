/// <summary>
/// Two nested helpers: LinkEntry, a singly linked chain extended at its end, and LinkVisitor, which
/// hands each visited change and its text to its list.
/// </summary>
public class NodeHelpers
{
	protected class LinkEntry : LinkBase
	{
		private LinkEntry next;

		public LinkNode GetNext()
		{
			return first;
		}

		/// <summary>
		/// Walks from this entry to the last one and links entry there. The entry must not already
		/// be in the chain, or later walks never end.
		/// </summary>
		public void AppendLink(LinkEntry entry)
		{
			LinkEntry last = this;
			while (last.next != null)
			{
				last = last.next;
			}
			last.next = entry;
		}
	}

	protected class LinkVisitor : VisitorBase
	{
		public LinkEntry GetEntry()
		{
			return list;
		}

		protected override void VisitChange(ChangeArgs previous, ChangeArgs current)
		{
			list.A(current, current.ToString());
			base.VisitChange(previous, current);
		}
	}
}
