/*
 * Keeps a list of subscribers for each kind of notification, one multicast delegate field per
 * kind, and passes each notification to whoever is subscribed when it fires. Each field changes
 * only through its Add/Remove pair. That pair builds a new delegate and installs it with a
 * compare-and-swap retry loop instead of a lock, so several threads can subscribe at once. The
 * protected virtual raisers invoke a field when it is non-null. They pass this instance first,
 * then a TrackedSet, one or two DataUnit values, a ComponentBase or a ChangeArgs payload. The
 * class never calls its raisers itself; derived types decide when and in what order they fire.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Core;
using CodeDomAdapters;

namespace ModelGraph
{
	/// <summary>
	/// Derived types raise notifications by calling the protected methods at the end of the class.
	/// Overriding one without calling the base method keeps its subscribers from running, so a
	/// subclass can filter, delay or wrap a notification.
	/// </summary>
	public class EventHost
	{
		/// <summary>
		/// Null means no subscribers. A non-null value is an immutable multicast delegate.
		/// AddBootingHandler and RemoveBootingHandler replace it with a new instance and never edit
		/// it, so a raiser can invoke a list while another thread changes the field.
		/// </summary>
		private TermAction bootingHandlers;

		private TermAction bootedHandlers;

		/// <summary>
		/// Invoked by CreateRequest, the only single-unit raiser without the On prefix; it still
		/// receives the same (this, unit) arguments as the TermAction lists around it.
		/// </summary>
		private TermAction createRequestHandlers;

		private TermAction createdHandlers;

		/// <summary>
		/// Each field from here to nodeCommittedHandlers belongs to the OnNode raiser of the
		/// matching name. The TermAction fields among them receive the host and one DataUnit.
		/// </summary>
		private TermAction nodeStartingHandlers;

		private TermAction nodeStartedHandlers;

		private TermAction nodeStoppingHandlers;

		private TermAction nodeStoppedHandlers;

		private TermAction nodeSuspendingHandlers;

		private TermAction nodeSuspendedHandlers;

		/// <summary>
		/// Invoked by OnNodeLeft, which is raised separately from OnNodeEntered and the child and
		/// sibling raisers; nothing in this class links them.
		/// </summary>
		private TermAction nodeLeftHandlers;

		private TermAction nodeDisposedHandlers;

		private TermAction nodeResumingHandlers;

		private TermAction nodeResumedHandlers;

		private TermAction nodeChangingHandlers;

		private TermAction nodeChangedHandlers;

		/// <summary>
		/// TermAssignHandler lists receive a third argument, the value object. OnNodeValueChanging
		/// and OnNodeValueChanged pass it through as given, including null.
		/// </summary>
		private TermAssignHandler nodeValueChangingHandlers;

		private TermAssignHandler nodeValueChangedHandlers;

		private TermAction nodeChildAddedHandlers;

		private TermAction nodeEnteredHandlers;

		private TermAction nodeChildRemovedHandlers;

		private TermAction nodeSiblingAddedHandlers;

		private TermAction nodeSiblingRemovedHandlers;

		/// <summary>
		/// The PairAction, PairHandler and PairCallback fields up to nodeUnboundHandlers all
		/// receive the host and two DataUnit values, in the order the raiser was given them. They
		/// differ only in delegate type, so a handler fits only a list declared with its own type.
		/// </summary>
		private PairAction nodeLinkedHandlers;

		private PairAction nodeUnlinkedHandlers;

		private PairHandler nodeMovingHandlers;

		private PairHandler nodeMovedHandlers;

		private PairCallback nodeAttachedHandlers;

		private PairCallback nodeDetachedHandlers;

		private PairCallback nodeReplacingHandlers;

		private PairCallback nodeReplacedHandlers;

		private PairCallback nodeBoundHandlers;

		private PairCallback nodeUnboundHandlers;

		/// <summary>
		/// A single-unit TermAction list placed among the pair lists; OnNodeRefreshed passes it
		/// only the unit.
		/// </summary>
		private TermAction nodeRefreshedHandlers;

		/// <summary>
		/// TermHandler list: OnNodeProcess passes it the IRunnable it received as a third argument.
		/// </summary>
		private TermHandler nodeProcessHandlers;

		private TermAction nodeCommittedHandlers;

		/// <summary>
		/// The two ComponentHandler lists receive a ComponentBase instead of a DataUnit;
		/// FinishRequest and OnComponentFinished invoke them.
		/// </summary>
		private ComponentHandler finishRequestHandlers;

		private ComponentHandler componentFinishedHandlers;

		/// <summary>
		/// BlockHandler lists receive a ChangeArgs. contextProcessHandlers is the BlockVisitor
		/// exception among them and also receives an IRunnable.
		/// </summary>
		private BlockHandler forwardContextOpenHandlers;

		private BlockHandler forwardContextCloseHandlers;

		private BlockHandler contextChangedHandlers;

		private BlockVisitor contextProcessHandlers;

		private BlockHandler contextResetHandlers;

		/// <summary>
		/// ChangeHandler lists from openingHandlers to closeHandlers receive the host and a
		/// TrackedSet. processHandlers, in between, uses ProcessHandler and adds an IRunnable.
		/// </summary>
		private ChangeHandler openingHandlers;

		private ChangeHandler openedHandlers;

		private ChangeHandler beginHandlers;

		private ChangeHandler finishHandlers;

		private ChangeHandler loadHandlers;

		private ChangeHandler unloadHandlers;

		private ChangeHandler initHandlers;

		private ProcessHandler processHandlers;

		private ChangeHandler closeHandlers;

		/// <summary>
		/// Appends handler to the booting list. Passing null leaves the list as it is, because
		/// Delegate.Combine returns the other operand when one side is null. Adding the same
		/// handler twice puts it in the list twice, so it then runs twice per OnBooting call.
		/// </summary>
		[SpecialName]
		public void AddBootingHandler(TermAction handler)
		{
			// Snapshot of the field. A new list is committed only if the field still holds exactly
			// this instance when the exchange runs.
			TermAction observed = bootingHandlers;
			TermAction expected;
			// No lock is taken and no retry limit applies. Each pass restarts from the newest
			// value another thread left behind, and the loop ends on the first pass that finds the
			// field unchanged.
			do
			{
				expected = observed;
				// Combine returns a new delegate with handler's invocation list placed after
				// expected's, and leaves expected untouched, so handlers run in subscription
				// order. Example: with expected [a] and handler b, updated is [a, b] and expected
				// is still [a]; with expected null, updated is just b.
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				// CompareExchange writes updated only if the field still references expected, and
				// returns what it found either way. Example: if another thread installed [a, c] in
				// the meantime, observed is [a, c], nothing is written, and the next pass builds
				// [a, c, b], so c is not lost.
				observed = Interlocked.CompareExchange(ref bootingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes handler from the booting list with the same retry loop as AddBootingHandler. A
		/// handler that is not subscribed, or null, leaves the list as it is. A handler added twice
		/// must be removed twice.
		/// </summary>
		[SpecialName]
		public void RemoveBootingHandler(TermAction handler)
		{
			TermAction observed = bootingHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				// Delegate.Remove drops the last occurrence of handler's invocation list. Example:
				// [a, b, a] minus a gives [a, b], and [a] minus a gives null, which every raiser
				// here treats as no subscribers.
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				// As in the add loop, a failed exchange means another thread changed the list. The
				// removal is then recomputed from observed, never applied to the stale snapshot.
				observed = Interlocked.CompareExchange(ref bootingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to the list OnBooted invokes. Nothing here orders booting subscribers against
		/// booted ones; that order comes only from when a derived type calls OnBooting and
		/// OnBooted.
		/// </summary>
		[SpecialName]
		public void AddBootedHandler(TermAction handler)
		{
			TermAction observed = bootedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref bootedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnBooted's list. Delegate equality compares target and method, so a new
		/// delegate made from the same instance method on the same object removes the earlier
		/// subscription.
		/// </summary>
		[SpecialName]
		public void RemoveBootedHandler(TermAction handler)
		{
			TermAction observed = bootedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref bootedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to the list CreateRequest invokes. A handler stays subscribed across calls and
		/// runs on every later CreateRequest until RemoveCreateRequestHandler takes it out.
		/// </summary>
		[SpecialName]
		public void AddCreateRequestHandler(TermAction handler)
		{
			TermAction observed = createRequestHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref createRequestHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from CreateRequest's list. A raise already under way on another thread keeps
		/// running the delegate it read, so the removed handler can still run once after this
		/// returns.
		/// </summary>
		[SpecialName]
		public void RemoveCreateRequestHandler(TermAction handler)
		{
			TermAction observed = createRequestHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref createRequestHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnCreated's list. Handlers get this host as their first argument, so one
		/// handler can serve several hosts and tell them apart.
		/// </summary>
		[SpecialName]
		public void AddCreatedHandler(TermAction handler)
		{
			TermAction observed = createdHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref createdHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnCreated's list. The cast back to TermAction is needed because
		/// Delegate.Combine and Delegate.Remove are typed to return Delegate.
		/// </summary>
		[SpecialName]
		public void RemoveCreatedHandler(TermAction handler)
		{
			TermAction observed = createdHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref createdHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeStarting's list. This does not subscribe to nodeStartedHandlers; a
		/// caller that wants both notifications must add to each list.
		/// </summary>
		[SpecialName]
		public void AddNodeStartingHandler(TermAction handler)
		{
			TermAction observed = nodeStartingHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeStartingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeStarting's list. Calling it from inside a starting handler does not
		/// stop the handlers after it in the current raise, because that raise's invocation list is
		/// already fixed.
		/// </summary>
		[SpecialName]
		public void RemoveNodeStartingHandler(TermAction handler)
		{
			TermAction observed = nodeStartingHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeStartingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeStarted's list. Handlers run synchronously on the thread that calls
		/// OnNodeStarted, so a slow handler delays that caller.
		/// </summary>
		[SpecialName]
		public void AddNodeStartedHandler(TermAction handler)
		{
			TermAction observed = nodeStartedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeStartedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeStarted's list. The field goes back to null once its last handler is
		/// removed, and OnNodeStarted then does nothing.
		/// </summary>
		[SpecialName]
		public void RemoveNodeStartedHandler(TermAction handler)
		{
			TermAction observed = nodeStartedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeStartedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeStopping's list. While subscribed, the host's list references the
		/// handler and, through it, the handler's target object.
		/// </summary>
		[SpecialName]
		public void AddNodeStoppingHandler(TermAction handler)
		{
			TermAction observed = nodeStoppingHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeStoppingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeStopping's list, which also drops the host's reference to the
		/// handler's target.
		/// </summary>
		[SpecialName]
		public void RemoveNodeStoppingHandler(TermAction handler)
		{
			TermAction observed = nodeStoppingHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeStoppingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeStopped's list. An exception thrown by one stopped handler propagates
		/// out of OnNodeStopped, and the handlers after it in the list do not run.
		/// </summary>
		[SpecialName]
		public void AddNodeStoppedHandler(TermAction handler)
		{
			TermAction observed = nodeStoppedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeStoppedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeStopped's list. Removal matches a whole invocation list: removing a
		/// combined [a, b] works only where a and b sit next to each other in that order.
		/// </summary>
		[SpecialName]
		public void RemoveNodeStoppedHandler(TermAction handler)
		{
			TermAction observed = nodeStoppedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeStoppedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeSuspending's list. The payload is a single DataUnit, the same
		/// TermAction shape as the starting and stopping lists.
		/// </summary>
		[SpecialName]
		public void AddNodeSuspendingHandler(TermAction handler)
		{
			TermAction observed = nodeSuspendingHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeSuspendingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeSuspending's list, retrying like the others when the exchange finds
		/// nodeSuspendingHandlers already replaced.
		/// </summary>
		[SpecialName]
		public void RemoveNodeSuspendingHandler(TermAction handler)
		{
			TermAction observed = nodeSuspendingHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeSuspendingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeSuspended's list. A handler added while OnNodeSuspended is running
		/// joins only later raises, because the running call already holds its delegate.
		/// </summary>
		[SpecialName]
		public void AddNodeSuspendedHandler(TermAction handler)
		{
			TermAction observed = nodeSuspendedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeSuspendedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeSuspended's list. A handler of the right type that was never added
		/// leaves the list as it was and does not throw.
		/// </summary>
		[SpecialName]
		public void RemoveNodeSuspendedHandler(TermAction handler)
		{
			TermAction observed = nodeSuspendedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeSuspendedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeLeft's list. It is raised independently of OnNodeEntered; pairing the
		/// two is left to the derived type.
		/// </summary>
		[SpecialName]
		public void AddNodeLeftHandler(TermAction handler)
		{
			TermAction observed = nodeLeftHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeLeftHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeLeft's list with Delegate.Remove under the same exchange loop; no
		/// other list is touched.
		/// </summary>
		[SpecialName]
		public void RemoveNodeLeftHandler(TermAction handler)
		{
			TermAction observed = nodeLeftHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeLeftHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeDisposed's list. Handlers receive the DataUnit exactly as the derived
		/// type passes it to OnNodeDisposed, with no check in between.
		/// </summary>
		[SpecialName]
		public void AddNodeDisposedHandler(TermAction handler)
		{
			TermAction observed = nodeDisposedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeDisposedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeDisposed's list. After this returns, later OnNodeDisposed calls on
		/// any thread no longer reach the handler.
		/// </summary>
		[SpecialName]
		public void RemoveNodeDisposedHandler(TermAction handler)
		{
			TermAction observed = nodeDisposedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeDisposedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeResuming's list, the counterpart of nodeSuspendingHandlers; the two
		/// lists share nothing but their TermAction type.
		/// </summary>
		[SpecialName]
		public void AddNodeResumingHandler(TermAction handler)
		{
			TermAction observed = nodeResumingHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeResumingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeResuming's list. The suspending and resumed lists are untouched, so a
		/// handler added to several lists must be removed from each.
		/// </summary>
		[SpecialName]
		public void RemoveNodeResumingHandler(TermAction handler)
		{
			TermAction observed = nodeResumingHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeResumingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeResumed's list. Handlers run in the order they were added, because
		/// Combine always appends to the end.
		/// </summary>
		[SpecialName]
		public void AddNodeResumedHandler(TermAction handler)
		{
			TermAction observed = nodeResumedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeResumedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeResumed's list. When the handler appears more than once, only its
		/// last occurrence goes, so earlier copies keep running.
		/// </summary>
		[SpecialName]
		public void RemoveNodeResumedHandler(TermAction handler)
		{
			TermAction observed = nodeResumedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeResumedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeChanging's list. OnNodeChanging carries only the unit; notifications
		/// that include a value go through the TermAssignHandler lists instead.
		/// </summary>
		[SpecialName]
		public void AddNodeChangingHandler(TermAction handler)
		{
			TermAction observed = nodeChangingHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeChangingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeChanging's list; nodeChangedHandlers is left as it is.
		/// </summary>
		[SpecialName]
		public void RemoveNodeChangingHandler(TermAction handler)
		{
			TermAction observed = nodeChangingHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeChangingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeChanged's list, which OnNodeChanged invokes with this host and the
		/// unit.
		/// </summary>
		[SpecialName]
		public void AddNodeChangedHandler(TermAction handler)
		{
			TermAction observed = nodeChangedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeChangedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeChanged's list. Example: with [a, b] subscribed, removing b leaves
		/// [a], and removing a afterwards leaves null.
		/// </summary>
		[SpecialName]
		public void RemoveNodeChangedHandler(TermAction handler)
		{
			TermAction observed = nodeChangedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeChangedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeValueChanging's list. The handler type is TermAssignHandler, so each
		/// handler gets the value object as a third argument; a TermAction cannot be added here.
		/// </summary>
		[SpecialName]
		public void AddNodeValueChangingHandler(TermAssignHandler handler)
		{
			TermAssignHandler observed = nodeValueChangingHandlers;
			TermAssignHandler expected;
			do
			{
				expected = observed;
				TermAssignHandler updated = (TermAssignHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeValueChangingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeValueChanging's list with the same loop, typed for TermAssignHandler.
		/// </summary>
		[SpecialName]
		public void RemoveNodeValueChangingHandler(TermAssignHandler handler)
		{
			TermAssignHandler observed = nodeValueChangingHandlers;
			TermAssignHandler expected;
			do
			{
				expected = observed;
				TermAssignHandler updated = (TermAssignHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeValueChangingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeValueChanged's list. Its handlers receive the value exactly as it was
		/// passed to OnNodeValueChanged, null included.
		/// </summary>
		[SpecialName]
		public void AddNodeValueChangedHandler(TermAssignHandler handler)
		{
			TermAssignHandler observed = nodeValueChangedHandlers;
			TermAssignHandler expected;
			do
			{
				expected = observed;
				TermAssignHandler updated = (TermAssignHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeValueChangedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeValueChanged's list; the changing list keeps its own subscribers.
		/// </summary>
		[SpecialName]
		public void RemoveNodeValueChangedHandler(TermAssignHandler handler)
		{
			TermAssignHandler observed = nodeValueChangedHandlers;
			TermAssignHandler expected;
			do
			{
				expected = observed;
				TermAssignHandler updated = (TermAssignHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeValueChangedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeChildAdded's list. The raiser passes only one DataUnit, so which unit
		/// that is depends on the derived type's call.
		/// </summary>
		[SpecialName]
		public void AddNodeChildAddedHandler(TermAction handler)
		{
			TermAction observed = nodeChildAddedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeChildAddedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeChildAdded's list. Repeated removal of the same handler stops
		/// changing the list once no occurrence is left.
		/// </summary>
		[SpecialName]
		public void RemoveNodeChildAddedHandler(TermAction handler)
		{
			TermAction observed = nodeChildAddedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeChildAddedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeEntered's list, a single-unit TermAction list invoked with this host
		/// and the unit.
		/// </summary>
		[SpecialName]
		public void AddNodeEnteredHandler(TermAction handler)
		{
			TermAction observed = nodeEnteredHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeEnteredHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeEntered's list; nodeLeftHandlers is not affected.
		/// </summary>
		[SpecialName]
		public void RemoveNodeEnteredHandler(TermAction handler)
		{
			TermAction observed = nodeEnteredHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeEnteredHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeChildRemoved's list, the counterpart of nodeChildAddedHandlers, kept in
		/// its own field.
		/// </summary>
		[SpecialName]
		public void AddNodeChildRemovedHandler(TermAction handler)
		{
			TermAction observed = nodeChildRemovedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeChildRemovedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeChildRemoved's list with the same compare-and-swap retry as the add
		/// method.
		/// </summary>
		[SpecialName]
		public void RemoveNodeChildRemovedHandler(TermAction handler)
		{
			TermAction observed = nodeChildRemovedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeChildRemovedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeSiblingAdded's list. It is separate from the child lists, so a derived
		/// type may raise one without the other.
		/// </summary>
		[SpecialName]
		public void AddNodeSiblingAddedHandler(TermAction handler)
		{
			TermAction observed = nodeSiblingAddedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeSiblingAddedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeSiblingAdded's list.
		/// </summary>
		[SpecialName]
		public void RemoveNodeSiblingAddedHandler(TermAction handler)
		{
			TermAction observed = nodeSiblingAddedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeSiblingAddedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeSiblingRemoved's list, which is invoked with this host and a single
		/// unit.
		/// </summary>
		[SpecialName]
		public void AddNodeSiblingRemovedHandler(TermAction handler)
		{
			TermAction observed = nodeSiblingRemovedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeSiblingRemovedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeSiblingRemoved's list; this is the last single-unit pair before the
		/// two-unit lists.
		/// </summary>
		[SpecialName]
		public void RemoveNodeSiblingRemovedHandler(TermAction handler)
		{
			TermAction observed = nodeSiblingRemovedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeSiblingRemovedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeLinked's list. PairAction handlers receive the host, then unit, then
		/// other, in the order OnNodeLinked was given them.
		/// </summary>
		[SpecialName]
		public void AddNodeLinkedHandler(PairAction handler)
		{
			PairAction observed = nodeLinkedHandlers;
			PairAction expected;
			do
			{
				expected = observed;
				PairAction updated = (PairAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeLinkedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeLinked's list. The cast is to PairAction, matching the field's type.
		/// </summary>
		[SpecialName]
		public void RemoveNodeLinkedHandler(PairAction handler)
		{
			PairAction observed = nodeLinkedHandlers;
			PairAction expected;
			do
			{
				expected = observed;
				PairAction updated = (PairAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeLinkedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeUnlinked's list. It uses the same PairAction type as the linked list,
		/// so one handler can be added to both.
		/// </summary>
		[SpecialName]
		public void AddNodeUnlinkedHandler(PairAction handler)
		{
			PairAction observed = nodeUnlinkedHandlers;
			PairAction expected;
			do
			{
				expected = observed;
				PairAction updated = (PairAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeUnlinkedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeUnlinked's list; a handler also added to the linked list stays there.
		/// </summary>
		[SpecialName]
		public void RemoveNodeUnlinkedHandler(PairAction handler)
		{
			PairAction observed = nodeUnlinkedHandlers;
			PairAction expected;
			do
			{
				expected = observed;
				PairAction updated = (PairAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeUnlinkedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeMoving's list. This list and the moved list use PairHandler, a
		/// different type from the linked lists, so a PairAction handler does not fit here.
		/// </summary>
		[SpecialName]
		public void AddNodeMovingHandler(PairHandler handler)
		{
			PairHandler observed = nodeMovingHandlers;
			PairHandler expected;
			do
			{
				expected = observed;
				PairHandler updated = (PairHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeMovingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeMoving's list.
		/// </summary>
		[SpecialName]
		public void RemoveNodeMovingHandler(PairHandler handler)
		{
			PairHandler observed = nodeMovingHandlers;
			PairHandler expected;
			do
			{
				expected = observed;
				PairHandler updated = (PairHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeMovingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeMoved's list, invoked with this host and the two units given to
		/// OnNodeMoved.
		/// </summary>
		[SpecialName]
		public void AddNodeMovedHandler(PairHandler handler)
		{
			PairHandler observed = nodeMovedHandlers;
			PairHandler expected;
			do
			{
				expected = observed;
				PairHandler updated = (PairHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeMovedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeMoved's list; nodeMovingHandlers keeps its own subscribers.
		/// </summary>
		[SpecialName]
		public void RemoveNodeMovedHandler(PairHandler handler)
		{
			PairHandler observed = nodeMovedHandlers;
			PairHandler expected;
			do
			{
				expected = observed;
				PairHandler updated = (PairHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeMovedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeAttached's list. The attached, detached, replacing, replaced, bound and
		/// unbound lists all use PairCallback, so one handler can be shared among them.
		/// </summary>
		[SpecialName]
		public void AddNodeAttachedHandler(PairCallback handler)
		{
			PairCallback observed = nodeAttachedHandlers;
			PairCallback expected;
			do
			{
				expected = observed;
				PairCallback updated = (PairCallback)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeAttachedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeAttached's list only; a handler shared with other PairCallback lists
		/// stays in those.
		/// </summary>
		[SpecialName]
		public void RemoveNodeAttachedHandler(PairCallback handler)
		{
			PairCallback observed = nodeAttachedHandlers;
			PairCallback expected;
			do
			{
				expected = observed;
				PairCallback updated = (PairCallback)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeAttachedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeDetached's list.
		/// </summary>
		[SpecialName]
		public void AddNodeDetachedHandler(PairCallback handler)
		{
			PairCallback observed = nodeDetachedHandlers;
			PairCallback expected;
			do
			{
				expected = observed;
				PairCallback updated = (PairCallback)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeDetachedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeDetached's list.
		/// </summary>
		[SpecialName]
		public void RemoveNodeDetachedHandler(PairCallback handler)
		{
			PairCallback observed = nodeDetachedHandlers;
			PairCallback expected;
			do
			{
				expected = observed;
				PairCallback updated = (PairCallback)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeDetachedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeReplacing's list. Handlers get unit and other in the order the derived
		/// type passes them to OnNodeReplacing.
		/// </summary>
		[SpecialName]
		public void AddNodeReplacingHandler(PairCallback handler)
		{
			PairCallback observed = nodeReplacingHandlers;
			PairCallback expected;
			do
			{
				expected = observed;
				PairCallback updated = (PairCallback)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeReplacingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeReplacing's list.
		/// </summary>
		[SpecialName]
		public void RemoveNodeReplacingHandler(PairCallback handler)
		{
			PairCallback observed = nodeReplacingHandlers;
			PairCallback expected;
			do
			{
				expected = observed;
				PairCallback updated = (PairCallback)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeReplacingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeReplaced's list, which is raised separately from the replacing list.
		/// </summary>
		[SpecialName]
		public void AddNodeReplacedHandler(PairCallback handler)
		{
			PairCallback observed = nodeReplacedHandlers;
			PairCallback expected;
			do
			{
				expected = observed;
				PairCallback updated = (PairCallback)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeReplacedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeReplaced's list.
		/// </summary>
		[SpecialName]
		public void RemoveNodeReplacedHandler(PairCallback handler)
		{
			PairCallback observed = nodeReplacedHandlers;
			PairCallback expected;
			do
			{
				expected = observed;
				PairCallback updated = (PairCallback)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeReplacedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeBound's list.
		/// </summary>
		[SpecialName]
		public void AddNodeBoundHandler(PairCallback handler)
		{
			PairCallback observed = nodeBoundHandlers;
			PairCallback expected;
			do
			{
				expected = observed;
				PairCallback updated = (PairCallback)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeBoundHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeBound's list.
		/// </summary>
		[SpecialName]
		public void RemoveNodeBoundHandler(PairCallback handler)
		{
			PairCallback observed = nodeBoundHandlers;
			PairCallback expected;
			do
			{
				expected = observed;
				PairCallback updated = (PairCallback)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeBoundHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeUnbound's list.
		/// </summary>
		[SpecialName]
		public void AddNodeUnboundHandler(PairCallback handler)
		{
			PairCallback observed = nodeUnboundHandlers;
			PairCallback expected;
			do
			{
				expected = observed;
				PairCallback updated = (PairCallback)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeUnboundHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeUnbound's list; this is the last of the PairCallback lists.
		/// </summary>
		[SpecialName]
		public void RemoveNodeUnboundHandler(PairCallback handler)
		{
			PairCallback observed = nodeUnboundHandlers;
			PairCallback expected;
			do
			{
				expected = observed;
				PairCallback updated = (PairCallback)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeUnboundHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeRefreshed's list, a single-unit TermAction list even though it sits
		/// after the pair lists.
		/// </summary>
		[SpecialName]
		public void AddNodeRefreshedHandler(TermAction handler)
		{
			TermAction observed = nodeRefreshedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeRefreshedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeRefreshed's list.
		/// </summary>
		[SpecialName]
		public void RemoveNodeRefreshedHandler(TermAction handler)
		{
			TermAction observed = nodeRefreshedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeRefreshedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeProcess's list. TermHandler handlers also get the IRunnable passed to
		/// OnNodeProcess; this class only forwards it and never runs it.
		/// </summary>
		[SpecialName]
		public void AddNodeProcessHandler(TermHandler handler)
		{
			TermHandler observed = nodeProcessHandlers;
			TermHandler expected;
			do
			{
				expected = observed;
				TermHandler updated = (TermHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeProcessHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeProcess's list, typed for TermHandler.
		/// </summary>
		[SpecialName]
		public void RemoveNodeProcessHandler(TermHandler handler)
		{
			TermHandler observed = nodeProcessHandlers;
			TermHandler expected;
			do
			{
				expected = observed;
				TermHandler updated = (TermHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeProcessHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnNodeCommitted's list, invoked with this host and the unit.
		/// </summary>
		[SpecialName]
		public void AddNodeCommittedHandler(TermAction handler)
		{
			TermAction observed = nodeCommittedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeCommittedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnNodeCommitted's list.
		/// </summary>
		[SpecialName]
		public void RemoveNodeCommittedHandler(TermAction handler)
		{
			TermAction observed = nodeCommittedHandlers;
			TermAction expected;
			do
			{
				expected = observed;
				TermAction updated = (TermAction)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref nodeCommittedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to the list that FinishRequest invokes with a ComponentBase.
		/// </summary>
		[SpecialName]
		public void AddFinishRequestHandler(ComponentHandler handler)
		{
			ComponentHandler observed = finishRequestHandlers;
			ComponentHandler expected;
			do
			{
				expected = observed;
				ComponentHandler updated = (ComponentHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref finishRequestHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from FinishRequest's list; the componentFinished list is separate.
		/// </summary>
		[SpecialName]
		public void RemoveFinishRequestHandler(ComponentHandler handler)
		{
			ComponentHandler observed = finishRequestHandlers;
			ComponentHandler expected;
			do
			{
				expected = observed;
				ComponentHandler updated = (ComponentHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref finishRequestHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnComponentFinished's list. It and the finish-request list are separate
		/// fields of the same ComponentHandler type.
		/// </summary>
		[SpecialName]
		public void AddComponentFinishedHandler(ComponentHandler handler)
		{
			ComponentHandler observed = componentFinishedHandlers;
			ComponentHandler expected;
			do
			{
				expected = observed;
				ComponentHandler updated = (ComponentHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref componentFinishedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnComponentFinished's list.
		/// </summary>
		[SpecialName]
		public void RemoveComponentFinishedHandler(ComponentHandler handler)
		{
			ComponentHandler observed = componentFinishedHandlers;
			ComponentHandler expected;
			do
			{
				expected = observed;
				ComponentHandler updated = (ComponentHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref componentFinishedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to the list that ForwardContextOpen invokes with a ChangeArgs.
		/// </summary>
		[SpecialName]
		public void AddForwardContextOpenHandler(BlockHandler handler)
		{
			BlockHandler observed = forwardContextOpenHandlers;
			BlockHandler expected;
			do
			{
				expected = observed;
				BlockHandler updated = (BlockHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref forwardContextOpenHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from ForwardContextOpen's list.
		/// </summary>
		[SpecialName]
		public void RemoveForwardContextOpenHandler(BlockHandler handler)
		{
			BlockHandler observed = forwardContextOpenHandlers;
			BlockHandler expected;
			do
			{
				expected = observed;
				BlockHandler updated = (BlockHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref forwardContextOpenHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to the list ForwardContextClose invokes. Open and close subscriptions are
		/// independent, so a handler wanting both must be added twice.
		/// </summary>
		[SpecialName]
		public void AddForwardContextCloseHandler(BlockHandler handler)
		{
			BlockHandler observed = forwardContextCloseHandlers;
			BlockHandler expected;
			do
			{
				expected = observed;
				BlockHandler updated = (BlockHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref forwardContextCloseHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from ForwardContextClose's list.
		/// </summary>
		[SpecialName]
		public void RemoveForwardContextCloseHandler(BlockHandler handler)
		{
			BlockHandler observed = forwardContextCloseHandlers;
			BlockHandler expected;
			do
			{
				expected = observed;
				BlockHandler updated = (BlockHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref forwardContextCloseHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnContextChanged's list, a BlockHandler list invoked with this host and the
		/// ChangeArgs.
		/// </summary>
		[SpecialName]
		public void AddContextChangedHandler(BlockHandler handler)
		{
			BlockHandler observed = contextChangedHandlers;
			BlockHandler expected;
			do
			{
				expected = observed;
				BlockHandler updated = (BlockHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref contextChangedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnContextChanged's list.
		/// </summary>
		[SpecialName]
		public void RemoveContextChangedHandler(BlockHandler handler)
		{
			BlockHandler observed = contextChangedHandlers;
			BlockHandler expected;
			do
			{
				expected = observed;
				BlockHandler updated = (BlockHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref contextChangedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnContextProcess's list. BlockVisitor handlers also get the IRunnable; the
		/// exchange loop is the same as for the BlockHandler lists.
		/// </summary>
		[SpecialName]
		public void AddContextProcessHandler(BlockVisitor handler)
		{
			BlockVisitor observed = contextProcessHandlers;
			BlockVisitor expected;
			do
			{
				expected = observed;
				BlockVisitor updated = (BlockVisitor)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref contextProcessHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnContextProcess's list, typed for BlockVisitor.
		/// </summary>
		[SpecialName]
		public void RemoveContextProcessHandler(BlockVisitor handler)
		{
			BlockVisitor observed = contextProcessHandlers;
			BlockVisitor expected;
			do
			{
				expected = observed;
				BlockVisitor updated = (BlockVisitor)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref contextProcessHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnContextReset's list.
		/// </summary>
		[SpecialName]
		public void AddContextResetHandler(BlockHandler handler)
		{
			BlockHandler observed = contextResetHandlers;
			BlockHandler expected;
			do
			{
				expected = observed;
				BlockHandler updated = (BlockHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref contextResetHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnContextReset's list; this is the last of the ChangeArgs lists.
		/// </summary>
		[SpecialName]
		public void RemoveContextResetHandler(BlockHandler handler)
		{
			BlockHandler observed = contextResetHandlers;
			BlockHandler expected;
			do
			{
				expected = observed;
				BlockHandler updated = (BlockHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref contextResetHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnOpening's list. ChangeHandler handlers receive a TrackedSet instead of a
		/// DataUnit.
		/// </summary>
		[SpecialName]
		public void AddOpeningHandler(ChangeHandler handler)
		{
			ChangeHandler observed = openingHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref openingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnOpening's list.
		/// </summary>
		[SpecialName]
		public void RemoveOpeningHandler(ChangeHandler handler)
		{
			ChangeHandler observed = openingHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref openingHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnOpened's list, which is separate from the opening list.
		/// </summary>
		[SpecialName]
		public void AddOpenedHandler(ChangeHandler handler)
		{
			ChangeHandler observed = openedHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref openedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnOpened's list.
		/// </summary>
		[SpecialName]
		public void RemoveOpenedHandler(ChangeHandler handler)
		{
			ChangeHandler observed = openedHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref openedHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnBegin's list.
		/// </summary>
		[SpecialName]
		public void AddBeginHandler(ChangeHandler handler)
		{
			ChangeHandler observed = beginHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref beginHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnBegin's list.
		/// </summary>
		[SpecialName]
		public void RemoveBeginHandler(ChangeHandler handler)
		{
			ChangeHandler observed = beginHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref beginHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnFinish's list.
		/// </summary>
		[SpecialName]
		public void AddFinishHandler(ChangeHandler handler)
		{
			ChangeHandler observed = finishHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref finishHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnFinish's list.
		/// </summary>
		[SpecialName]
		public void RemoveFinishHandler(ChangeHandler handler)
		{
			ChangeHandler observed = finishHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref finishHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnLoad's list.
		/// </summary>
		[SpecialName]
		public void AddLoadHandler(ChangeHandler handler)
		{
			ChangeHandler observed = loadHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref loadHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnLoad's list; unloadHandlers is unaffected.
		/// </summary>
		[SpecialName]
		public void RemoveLoadHandler(ChangeHandler handler)
		{
			ChangeHandler observed = loadHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref loadHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnUnload's list.
		/// </summary>
		[SpecialName]
		public void AddUnloadHandler(ChangeHandler handler)
		{
			ChangeHandler observed = unloadHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref unloadHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnUnload's list.
		/// </summary>
		[SpecialName]
		public void RemoveUnloadHandler(ChangeHandler handler)
		{
			ChangeHandler observed = unloadHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref unloadHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnInit's list.
		/// </summary>
		[SpecialName]
		public void AddInitHandler(ChangeHandler handler)
		{
			ChangeHandler observed = initHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref initHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnInit's list.
		/// </summary>
		[SpecialName]
		public void RemoveInitHandler(ChangeHandler handler)
		{
			ChangeHandler observed = initHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref initHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnProcess's list. ProcessHandler handlers receive the TrackedSet and the
		/// IRunnable given to OnProcess.
		/// </summary>
		[SpecialName]
		public void AddProcessHandler(ProcessHandler handler)
		{
			ProcessHandler observed = processHandlers;
			ProcessHandler expected;
			do
			{
				expected = observed;
				ProcessHandler updated = (ProcessHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref processHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnProcess's list, typed for ProcessHandler.
		/// </summary>
		[SpecialName]
		public void RemoveProcessHandler(ProcessHandler handler)
		{
			ProcessHandler observed = processHandlers;
			ProcessHandler expected;
			do
			{
				expected = observed;
				ProcessHandler updated = (ProcessHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref processHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Appends to OnClose's list, the last of the TrackedSet lists.
		/// </summary>
		[SpecialName]
		public void AddCloseHandler(ChangeHandler handler)
		{
			ChangeHandler observed = closeHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Combine(expected, handler);
				observed = Interlocked.CompareExchange(ref closeHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Removes from OnClose's list.
		/// </summary>
		[SpecialName]
		public void RemoveCloseHandler(ChangeHandler handler)
		{
			ChangeHandler observed = closeHandlers;
			ChangeHandler expected;
			do
			{
				expected = observed;
				ChangeHandler updated = (ChangeHandler)Delegate.Remove(expected, handler);
				observed = Interlocked.CompareExchange(ref closeHandlers, updated, expected);
			}
			while (observed != expected);
		}

		/// <summary>
		/// Invokes the opening subscribers with this host and set. An override can act before or
		/// after calling the base method, or skip it so the opening subscribers do not run.
		/// </summary>
		protected virtual void OnOpening(TrackedSet set)
		{
			// Skips the call when the field is null, which is the state with no subscribers;
			// invoking a null delegate would throw NullReferenceException.
			if (openingHandlers != null)
			{
				// Runs the subscribed handlers synchronously on the caller's thread, in
				// subscription order. An exception from one stops the rest and propagates out of
				// OnOpening.
				openingHandlers(this, set);
			}
		}

		/// <summary>
		/// Invokes the opened subscribers with this host and set; does nothing when none are
		/// subscribed.
		/// </summary>
		protected virtual void OnOpened(TrackedSet set)
		{
			if (openedHandlers != null)
			{
				openedHandlers(this, set);
			}
		}

		/// <summary>
		/// Invokes the begin subscribers with this host and set.
		/// </summary>
		protected virtual void OnBegin(TrackedSet set)
		{
			if (beginHandlers != null)
			{
				beginHandlers(this, set);
			}
		}

		/// <summary>
		/// Invokes the finish subscribers with this host and set.
		/// </summary>
		protected virtual void OnFinish(TrackedSet set)
		{
			if (finishHandlers != null)
			{
				finishHandlers(this, set);
			}
		}

		/// <summary>
		/// Invokes the load subscribers. The TrackedSet passes through unchanged and is not checked
		/// for null here.
		/// </summary>
		protected virtual void OnLoad(TrackedSet set)
		{
			if (loadHandlers != null)
			{
				loadHandlers(this, set);
			}
		}

		/// <summary>
		/// Invokes the unload subscribers with this host and set.
		/// </summary>
		protected virtual void OnUnload(TrackedSet set)
		{
			if (unloadHandlers != null)
			{
				unloadHandlers(this, set);
			}
		}

		/// <summary>
		/// Invokes the init subscribers with this host and set.
		/// </summary>
		protected virtual void OnInit(TrackedSet set)
		{
			if (initHandlers != null)
			{
				initHandlers(this, set);
			}
		}

		/// <summary>
		/// Invokes the process subscribers with this host, set and runnable. The runnable is handed
		/// on as given; this method never runs it.
		/// </summary>
		protected virtual void OnProcess(TrackedSet set, IRunnable runnable)
		{
			if (processHandlers != null)
			{
				processHandlers(this, set, runnable);
			}
		}

		/// <summary>
		/// Invokes the close subscribers with this host and set.
		/// </summary>
		protected virtual void OnClose(TrackedSet set)
		{
			if (closeHandlers != null)
			{
				closeHandlers(this, set);
			}
		}

		/// <summary>
		/// Invokes the booting subscribers with this host and unit; does nothing when none are
		/// subscribed.
		/// </summary>
		protected virtual void OnBooting(DataUnit unit)
		{
			if (bootingHandlers != null)
			{
				bootingHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the booted subscribers. Each handler runs before OnBooted returns to its caller.
		/// </summary>
		protected virtual void OnBooted(DataUnit unit)
		{
			if (bootedHandlers != null)
			{
				bootedHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the create-request subscribers with this host and unit, in subscription order.
		/// </summary>
		protected virtual void CreateRequest(DataUnit unit)
		{
			if (createRequestHandlers != null)
			{
				createRequestHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the created subscribers with this host and unit.
		/// </summary>
		protected virtual void OnCreated(DataUnit unit)
		{
			if (createdHandlers != null)
			{
				createdHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the node-starting subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeStarting(DataUnit unit)
		{
			if (nodeStartingHandlers != null)
			{
				nodeStartingHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the node-started subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeStarted(DataUnit unit)
		{
			if (nodeStartedHandlers != null)
			{
				nodeStartedHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the node-stopping subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeStopping(DataUnit unit)
		{
			if (nodeStoppingHandlers != null)
			{
				nodeStoppingHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the node-stopped subscribers. If one throws, the exception leaves this method
		/// and later handlers are skipped.
		/// </summary>
		protected virtual void OnNodeStopped(DataUnit unit)
		{
			if (nodeStoppedHandlers != null)
			{
				nodeStoppedHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the node-suspending subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeSuspending(DataUnit unit)
		{
			if (nodeSuspendingHandlers != null)
			{
				nodeSuspendingHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the node-suspended subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeSuspended(DataUnit unit)
		{
			if (nodeSuspendedHandlers != null)
			{
				nodeSuspendedHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the node-left subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeLeft(DataUnit unit)
		{
			if (nodeLeftHandlers != null)
			{
				nodeLeftHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the node-disposed subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeDisposed(DataUnit unit)
		{
			if (nodeDisposedHandlers != null)
			{
				nodeDisposedHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the node-resuming subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeResuming(DataUnit unit)
		{
			if (nodeResumingHandlers != null)
			{
				nodeResumingHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the node-resumed subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeResumed(DataUnit unit)
		{
			if (nodeResumedHandlers != null)
			{
				nodeResumedHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the node-changing subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeChanging(DataUnit unit)
		{
			if (nodeChangingHandlers != null)
			{
				nodeChangingHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the node-changed subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeChanged(DataUnit unit)
		{
			if (nodeChangedHandlers != null)
			{
				nodeChangedHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the value-changing subscribers with this host, unit and value. The value object
		/// reaches every handler as the same reference.
		/// </summary>
		protected virtual void OnNodeValueChanging(DataUnit unit, object value)
		{
			if (nodeValueChangingHandlers != null)
			{
				nodeValueChangingHandlers(this, unit, value);
			}
		}

		/// <summary>
		/// Invokes the value-changed subscribers with this host, unit and value.
		/// </summary>
		protected virtual void OnNodeValueChanged(DataUnit unit, object value)
		{
			if (nodeValueChangedHandlers != null)
			{
				nodeValueChangedHandlers(this, unit, value);
			}
		}

		/// <summary>
		/// Invokes the child-added subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeChildAdded(DataUnit unit)
		{
			if (nodeChildAddedHandlers != null)
			{
				nodeChildAddedHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the node-entered subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeEntered(DataUnit unit)
		{
			if (nodeEnteredHandlers != null)
			{
				nodeEnteredHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the child-removed subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeChildRemoved(DataUnit unit)
		{
			if (nodeChildRemovedHandlers != null)
			{
				nodeChildRemovedHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the sibling-added subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeSiblingAdded(DataUnit unit)
		{
			if (nodeSiblingAddedHandlers != null)
			{
				nodeSiblingAddedHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the sibling-removed subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeSiblingRemoved(DataUnit unit)
		{
			if (nodeSiblingRemovedHandlers != null)
			{
				nodeSiblingRemovedHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the linked subscribers with this host, unit and other, keeping the argument
		/// order the caller used.
		/// </summary>
		protected virtual void OnNodeLinked(DataUnit unit, DataUnit other)
		{
			if (nodeLinkedHandlers != null)
			{
				nodeLinkedHandlers(this, unit, other);
			}
		}

		/// <summary>
		/// Invokes the unlinked subscribers with this host, unit and other.
		/// </summary>
		protected virtual void OnNodeUnlinked(DataUnit unit, DataUnit other)
		{
			if (nodeUnlinkedHandlers != null)
			{
				nodeUnlinkedHandlers(this, unit, other);
			}
		}

		/// <summary>
		/// Invokes the moving subscribers with this host, unit and other.
		/// </summary>
		protected virtual void OnNodeMoving(DataUnit unit, DataUnit other)
		{
			if (nodeMovingHandlers != null)
			{
				nodeMovingHandlers(this, unit, other);
			}
		}

		/// <summary>
		/// Invokes the moved subscribers with this host, unit and other.
		/// </summary>
		protected virtual void OnNodeMoved(DataUnit unit, DataUnit other)
		{
			if (nodeMovedHandlers != null)
			{
				nodeMovedHandlers(this, unit, other);
			}
		}

		/// <summary>
		/// Invokes the attached subscribers with this host, unit and other.
		/// </summary>
		protected virtual void OnNodeAttached(DataUnit unit, DataUnit other)
		{
			if (nodeAttachedHandlers != null)
			{
				nodeAttachedHandlers(this, unit, other);
			}
		}

		/// <summary>
		/// Invokes the detached subscribers with this host, unit and other.
		/// </summary>
		protected virtual void OnNodeDetached(DataUnit unit, DataUnit other)
		{
			if (nodeDetachedHandlers != null)
			{
				nodeDetachedHandlers(this, unit, other);
			}
		}

		/// <summary>
		/// Invokes the replacing subscribers with this host, unit and other.
		/// </summary>
		protected virtual void OnNodeReplacing(DataUnit unit, DataUnit other)
		{
			if (nodeReplacingHandlers != null)
			{
				nodeReplacingHandlers(this, unit, other);
			}
		}

		/// <summary>
		/// Invokes the replaced subscribers with this host, unit and other.
		/// </summary>
		protected virtual void OnNodeReplaced(DataUnit unit, DataUnit other)
		{
			if (nodeReplacedHandlers != null)
			{
				nodeReplacedHandlers(this, unit, other);
			}
		}

		/// <summary>
		/// Invokes the bound subscribers with this host, unit and other.
		/// </summary>
		protected virtual void OnNodeBound(DataUnit unit, DataUnit other)
		{
			if (nodeBoundHandlers != null)
			{
				nodeBoundHandlers(this, unit, other);
			}
		}

		/// <summary>
		/// Invokes the unbound subscribers with this host, unit and other.
		/// </summary>
		protected virtual void OnNodeUnbound(DataUnit unit, DataUnit other)
		{
			if (nodeUnboundHandlers != null)
			{
				nodeUnboundHandlers(this, unit, other);
			}
		}

		/// <summary>
		/// Invokes the refreshed subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeRefreshed(DataUnit unit)
		{
			if (nodeRefreshedHandlers != null)
			{
				nodeRefreshedHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the node-process subscribers with this host, unit and runnable, which is
		/// forwarded as given.
		/// </summary>
		protected virtual void OnNodeProcess(DataUnit unit, IRunnable runnable)
		{
			if (nodeProcessHandlers != null)
			{
				nodeProcessHandlers(this, unit, runnable);
			}
		}

		/// <summary>
		/// Invokes the committed subscribers with this host and unit.
		/// </summary>
		protected virtual void OnNodeCommitted(DataUnit unit)
		{
			if (nodeCommittedHandlers != null)
			{
				nodeCommittedHandlers(this, unit);
			}
		}

		/// <summary>
		/// Invokes the finish-request subscribers with this host and component.
		/// </summary>
		protected virtual void FinishRequest(ComponentBase component)
		{
			if (finishRequestHandlers != null)
			{
				finishRequestHandlers(this, component);
			}
		}

		/// <summary>
		/// Invokes the component-finished subscribers with this host and component.
		/// </summary>
		protected virtual void OnComponentFinished(ComponentBase component)
		{
			if (componentFinishedHandlers != null)
			{
				componentFinishedHandlers(this, component);
			}
		}

		/// <summary>
		/// Invokes the forward-open subscribers with this host and the ChangeArgs.
		/// </summary>
		protected virtual void ForwardContextOpen(ChangeArgs args)
		{
			if (forwardContextOpenHandlers != null)
			{
				forwardContextOpenHandlers(this, args);
			}
		}

		/// <summary>
		/// Invokes the forward-close subscribers with this host and the ChangeArgs.
		/// </summary>
		protected virtual void ForwardContextClose(ChangeArgs args)
		{
			if (forwardContextCloseHandlers != null)
			{
				forwardContextCloseHandlers(this, args);
			}
		}

		/// <summary>
		/// Invokes the context-changed subscribers with this host and the ChangeArgs.
		/// </summary>
		protected virtual void OnContextChanged(ChangeArgs args)
		{
			if (contextChangedHandlers != null)
			{
				contextChangedHandlers(this, args);
			}
		}

		/// <summary>
		/// Invokes the context-process subscribers with this host, args and runnable.
		/// </summary>
		protected virtual void OnContextProcess(ChangeArgs args, IRunnable runnable)
		{
			if (contextProcessHandlers != null)
			{
				contextProcessHandlers(this, args, runnable);
			}
		}

		/// <summary>
		/// Invokes the context-reset subscribers with this host and the ChangeArgs; does nothing
		/// when none are subscribed.
		/// </summary>
		protected virtual void OnContextReset(ChangeArgs args)
		{
			if (contextResetHandlers != null)
			{
				contextResetHandlers(this, args);
			}
		}
	}
}
