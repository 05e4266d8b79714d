/*
 * Event-argument types that carry ObservableSource references: SourcePairEventArgs holds a left
 * and a right source, and SourceRef wraps a single source, which ObservableSource passes to its
 * ChangeTracker when it raises notifications.
 */
using System;

namespace Commands
{
	public class SourcePairEventArgs : EventArgs
	{
		private ObservableSource left; private ObservableSource right;

		public ObservableSource Left
		{
			get { return left; }
		}

		public ObservableSource Right
		{
			get { return right; }
		}

		public SourcePairEventArgs(ObservableSource aLeft, ObservableSource aRight)
		{
			left = aLeft; right = aRight;
		}
	}

	public class SourceRef : EventArgs
	{
		private ObservableSource source;

		public ObservableSource Source
		{
			get { return source; }
		}

		public SourceRef(ObservableSource aSource)
		{
			source = aSource;
		}
	}
}
