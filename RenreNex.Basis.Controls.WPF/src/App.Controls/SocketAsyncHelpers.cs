/*
 * Adapts SocketAsyncEventArgs operations, a WPF Dispatcher and HttpWebRequest Begin/End pairs into
 * F# async workflows, each step written as an explicit FSharpFunc closure. ConnectAwaiter attaches
 * a Completed handler that removes itself, starts a socket call through its Condition function,
 * and resumes the success or error continuation either at once (synchronous finish) or later from
 * CompletionHandler. Send steps copy the caller's array into the args' own buffer one chunk at a
 * time and continue from the copied count. Receive steps append every transferred byte to one
 * shared List<byte>, stop when a completed receive reports no bytes, and return the list as an
 * array. Dispatcher work goes through RunWithContinuations, which reports its outcome on a newly
 * started async.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core.CompilerServices;
using System.Net.Sockets;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace App.Controls;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class SocketAsyncHelpers
{
  /// <summary>
  /// Runs work synchronously on the calling thread, then reports the outcome on a separately
  /// started async, so onSuccess or onError never runs inside this call's own stack frame. Exactly
  /// one of the two is scheduled: onSuccess with the value if work returned, onError with the
  /// exception if it threw. DispatcherCallback.Run calls this on the dispatcher thread.
  /// </summary>
  internal static void RunWithContinuations<T>(FSharpFunc<Unit, T> work, FSharpFunc<Exception, Unit> onError, FSharpFunc<T, Unit> onSuccess, Unit unit)
  {
    // The outcome is kept in FSharpRef cells so the closures built below read the value stored by
    // the try block; result stays default(T) when work throws.
    FSharpRef<T> result = new FSharpRef<T>(default(T));
    FSharpRef<Exception> error = new FSharpRef<Exception>(null);
    try
    {
      // Work receives a null Unit, which is how F# represents ().
      result.contents = work.Invoke(null);
    }
    catch (global::System.Exception ex)
    {
      // Objects thrown that do not derive from Exception arrive wrapped in
      // RuntimeWrappedException; unwrapping lets onError see what was actually thrown.
      object obj = ex is RuntimeWrappedException ? ((RuntimeWrappedException) ex).WrappedException : ex;
      error.contents = (Exception) obj;
    }
    FSharpAsync<Unit> fsharpAsync;
    // A null error means work returned normally, whatever it returned, including null or
    // default(T).
    if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Exception>(error.contents, null))
    {
      // Delay defers ResultCapture until the async runs; Start without a cancellation token queues
      // it on the thread pool, and this method returns without waiting for it.
      fsharpAsync = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new SocketAsyncHelpers.ResultCapture<T>(onSuccess, result));
      FSharpAsync.Start(fsharpAsync, null);
      return;
    }
    // Failure path: the captured exception reaches onError through the same kind of delayed,
    // started async.
    fsharpAsync = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new SocketAsyncHelpers.ExceptionHandlerInvoker(onError, error));
    FSharpAsync.Start(fsharpAsync, null);
  }

  /// <summary>
  /// Body of a continuation-based async that runs one SocketAsyncEventArgs operation picked by
  /// Condition and resumes when it finishes. Condition has the shape of ConnectAsyncCall,
  /// SendAsyncCall and ReceiveAsyncCall. The continuation tuple holds success, error and
  /// cancellation callbacks.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ConnectAwaiter : 
    FSharpFunc<Tuple<FSharpFunc<Unit, Unit>, FSharpFunc<Exception, Unit>, FSharpFunc<OperationCanceledException, Unit>>, Unit>
  {
    /// <summary>
    /// Starts the operation; true means it is still pending and Completed will fire later, false
    /// means it already finished synchronously.
    /// </summary>
    public FSharpFunc<SocketAsyncEventArgs, bool> Condition;
    /// <summary>
    /// Args whose Completed event carries the handler; the same object is used to start the
    /// operation and to read its outcome.
    /// </summary>
    public SocketAsyncEventArgs EventArgs;

    [DebuggerNonUserCode]
    internal ConnectAwaiter(FSharpFunc<SocketAsyncEventArgs, bool> condition, SocketAsyncEventArgs eventArgs)
    {
      this.Condition = condition;
      this.EventArgs = eventArgs;
    }

    public override Unit Invoke(Tuple<FSharpFunc<Unit, Unit>, FSharpFunc<Exception, Unit>, FSharpFunc<OperationCanceledException, Unit>> continuations)
    {
      FSharpFunc<Unit, Unit> onSuccess = continuations.Item1;
      FSharpFunc<Exception, Unit> onError = continuations.Item2;
      // The handler has to be able to remove itself, so it is built through a Lazy that the
      // factory also holds: the factory starts with a null Lazy, the Lazy is built over the
      // factory, and the factory's Handler is patched before Value is forced.
      Lazy<EventHandler<SocketAsyncEventArgs>> lazy = null;
      SocketAsyncHelpers.ConnectHandlerFactory factory = new SocketAsyncHelpers.ConnectHandlerFactory(this.EventArgs, onSuccess, onError, lazy);
      lazy = LazyExtensions.Create<EventHandler<SocketAsyncEventArgs>>(factory);
      // Must run before lazy.Value below: forcing the Lazy calls factory.Invoke, which copies
      // Handler into the new CompletionHandler; without this step that handler would hold null and
      // fail when it tries to detach itself.
      factory.Handler = lazy;
      // Forcing once caches the delegate, so every later read of the Lazy returns this same
      // instance, which is what lets the -= in the remove functions find it.
      EventHandler<SocketAsyncEventArgs> handler = lazy.Value;
            // Subscribes before the socket call starts, so a completion raised on another thread
            // right after the call cannot be missed.
            Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<EventHandler<SocketAsyncEventArgs>, SocketAsyncEventArgs>(new SocketAsyncHelpers.SubscribeCompleted(this.EventArgs), new SocketAsyncHelpers.UnsubscribeCompleted(this.EventArgs), ReceiveHandlerInvokerFactory.Instance).AddHandler(handler);
      // pending stays false if Condition throws, which sends the exception down the synchronous
      // branch below.
      bool pending = false;
      Exception error = null;
      try
      {
        pending = this.Condition.Invoke(this.EventArgs);
      }
      catch (global::System.Exception ex)
      {
        object obj = ex is RuntimeWrappedException ? ((RuntimeWrappedException) ex).WrappedException : ex;
        error = (Exception) obj;
      }
      // A false return means Completed is not raised for this operation, so the handler is
      // detached here and the outcome is reported directly on this thread.
      if (!pending)
      {
                // Removes the delegate added above; this wrapper's remove function also targets
                // Completed, so the same subscription is taken out.
                Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<EventHandler<SocketAsyncEventArgs>, SocketAsyncEventArgs>(new SocketAsyncHelpers.SubscribeReceive(this.EventArgs), new SocketAsyncHelpers.UnsubscribeReceive(this.EventArgs), SendHandlerInvokerFactory.Instance).RemoveHandler(handler);
        // On the synchronous path a thrown exception or a non-success args.SocketError counts as
        // failure, matching CompletionHandler.
        if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Exception>(error, null))
        {
          // Example: a synchronous finish with SocketError.ConnectionRefused skips onSuccess and
          // yields a SocketException built from that enum's integer value.
          if (this.EventArgs.SocketError == SocketError.Success)
            return onSuccess.Invoke(null);
          return onError.Invoke(new SocketException((int)this.EventArgs.SocketError));
        }
        return onError.Invoke(error);
      }
      // Pending: return at once; CompletionHandler.OnCompleted resumes the async later from the
      // Completed event.
      return null;
    }
  }

  /// <summary>
  /// Lazy factory for the Completed handler of ConnectAwaiter; it carries the Lazy that wraps
  /// itself, so the handler it builds can later detach itself.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ConnectHandlerFactory : FSharpFunc<Unit, EventHandler<SocketAsyncEventArgs>>
  {
    public SocketAsyncEventArgs EventArgs;
    public FSharpFunc<Unit, Unit> Continuation;
    public FSharpFunc<Exception, Unit> ErrorContinuation;
    /// <summary>
    /// Set by ConnectAwaiter after construction; it is null until then, and must be set before
    /// Invoke runs.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Lazy<EventHandler<SocketAsyncEventArgs>> Handler;

    [DebuggerNonUserCode]
    internal ConnectHandlerFactory(SocketAsyncEventArgs eventArgs, FSharpFunc<Unit, Unit> continuation, FSharpFunc<Exception, Unit> errorContinuation, Lazy<EventHandler<SocketAsyncEventArgs>> handler)
    {
      this.EventArgs = eventArgs;
      this.Continuation = continuation;
      this.ErrorContinuation = errorContinuation;
      this.Handler = handler;
    }

    public override EventHandler<SocketAsyncEventArgs> Invoke(Unit unit)
    {
      // Each call builds a new CompletionHandler and delegate, so it should be reached only
      // through the Lazy; a second delegate would not match the subscribed one on removal.
      return new EventHandler<SocketAsyncEventArgs>(new SocketAsyncHelpers.CompletionHandler(this.EventArgs, this.Continuation, this.ErrorContinuation, this.Handler).OnCompleted);
    }
  }

  /// <summary>
  /// Runs when a pending socket operation completes: detaches itself from Completed, then resumes
  /// the awaiting async with success or a SocketException.
  /// </summary>
  [global::System.Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [CompilerGenerated]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class CompletionHandler
  {
    public SocketAsyncEventArgs EventArgs;
    public FSharpFunc<Unit, Unit> Continuation;
    public FSharpFunc<Exception, Unit> ErrorContinuation;
    /// <summary>
    /// Lazy whose Value is this handler's own delegate; it is already forced by ConnectAwaiter
    /// before any completion can fire.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Lazy<EventHandler<SocketAsyncEventArgs>> LazyHandler;

    public CompletionHandler(SocketAsyncEventArgs eventArgs, FSharpFunc<Unit, Unit> continuation, FSharpFunc<Exception, Unit> errorContinuation, Lazy<EventHandler<SocketAsyncEventArgs>> lazyHandler)
    {
      this.EventArgs = eventArgs;
      this.Continuation = continuation;
      this.ErrorContinuation = errorContinuation;
      this.LazyHandler = lazyHandler;
    }

    internal void OnCompleted(object sender, SocketAsyncEventArgs args)
    {
            // Detaching first means the handler fires at most once per await, so the args can be
            // reused for the next operation without calling a stale continuation.
            Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<EventHandler<SocketAsyncEventArgs>, SocketAsyncEventArgs>(new SocketAsyncHelpers.AddCompletedHandler(this.EventArgs), new SocketAsyncHelpers.RemoveCompletedHandler(this.EventArgs), CompletedHandlerInvokerFactory.Instance).RemoveHandler(this.LazyHandler.Value);
      // Any SocketError other than Success, for example ConnectionReset, becomes a SocketException
      // whose error code is the enum's integer value.
      if (args.SocketError == SocketError.Success)
      {
        this.Continuation.Invoke(null);
      }
      else
      {
        this.ErrorContinuation.Invoke(new SocketException((int)args.SocketError));
      }
    }
  }

  /// <summary>
  /// Add function for an event wrapper over EventArgs.Completed; CompletionHandler builds its
  /// wrapper from this pair.
  /// </summary>
  [global::System.Serializable]
  internal sealed class AddCompletedHandler : FSharpFunc<EventHandler<SocketAsyncEventArgs>, Unit>
  {
    public SocketAsyncEventArgs EventArgs;

    [DebuggerNonUserCode]
    internal AddCompletedHandler(SocketAsyncEventArgs eventArgs) => this.EventArgs = eventArgs;

    public override Unit Invoke(EventHandler<SocketAsyncEventArgs> handler)
    {
      this.EventArgs.Completed += handler;
      return null;
    }
  }

  /// <summary>
  /// Remove function paired with AddCompletedHandler; -= takes out one occurrence of the exact
  /// delegate and does nothing if it is not subscribed.
  /// </summary>
  [global::System.Serializable]
  internal sealed class RemoveCompletedHandler : FSharpFunc<EventHandler<SocketAsyncEventArgs>, Unit>
  {
    public SocketAsyncEventArgs EventArgs;

    [DebuggerNonUserCode]
    internal RemoveCompletedHandler(SocketAsyncEventArgs eventArgs) => this.EventArgs = eventArgs;

    public override Unit Invoke(EventHandler<SocketAsyncEventArgs> handler)
    {
      this.EventArgs.Completed -= handler;
      return null;
    }
  }

  /// <summary>
  /// Adapts a curried F# handler, taking sender then args, into an EventHandler method; InvokeFast
  /// applies both arguments in one call.
  /// </summary>
  [global::System.Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [CompilerGenerated]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class CompletedHandlerInvoker
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<SocketAsyncEventArgs, Unit>> Handler;

    public CompletedHandlerInvoker(FSharpFunc<object, FSharpFunc<SocketAsyncEventArgs, Unit>> handler) => this.Handler = handler;

    internal void Handle(object sender, SocketAsyncEventArgs args)
    {
      FSharpFunc<object, SocketAsyncEventArgs>.InvokeFast<Unit>(this.Handler, sender, args);
    }
  }

  /// <summary>
  /// Delegate converter handed to CreateEvent; it wraps an F# function in a
  /// CompletedHandlerInvoker. The AddHandler and RemoveHandler calls here pass delegates that are
  /// already built.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CompletedHandlerInvokerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<SocketAsyncEventArgs, Unit>>, EventHandler<SocketAsyncEventArgs>>
  {
    [DebuggerNonUserCode]
    internal CompletedHandlerInvokerFactory()
    {
    }

    public override EventHandler<SocketAsyncEventArgs> Invoke(
      FSharpFunc<object, FSharpFunc<SocketAsyncEventArgs, Unit>> handler)
    {
      return new EventHandler<SocketAsyncEventArgs>(new SocketAsyncHelpers.CompletedHandlerInvoker(handler).Handle);
    }

    /// <summary>
    /// One shared instance is enough because the factory keeps no state.
    /// </summary>
    internal static readonly SocketAsyncHelpers.CompletedHandlerInvokerFactory Instance = new SocketAsyncHelpers.CompletedHandlerInvokerFactory();
  }

  /// <summary>
  /// Add function ConnectAwaiter uses to attach its handler to EventArgs.Completed.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SubscribeCompleted : FSharpFunc<EventHandler<SocketAsyncEventArgs>, Unit>
  {
    public SocketAsyncEventArgs EventArgs;

    [DebuggerNonUserCode]
    internal SubscribeCompleted(SocketAsyncEventArgs eventArgs) => this.EventArgs = eventArgs;

    public override Unit Invoke(EventHandler<SocketAsyncEventArgs> handler)
    {
      this.EventArgs.Completed += handler;
      return null;
    }
  }

  /// <summary>
  /// Remove function paired with SubscribeCompleted, also on EventArgs.Completed.
  /// </summary>
  [global::System.Serializable]
  internal sealed class UnsubscribeCompleted : FSharpFunc<EventHandler<SocketAsyncEventArgs>, Unit>
  {
    public SocketAsyncEventArgs EventArgs;

    [DebuggerNonUserCode]
    internal UnsubscribeCompleted(SocketAsyncEventArgs eventArgs) => this.EventArgs = eventArgs;

    public override Unit Invoke(EventHandler<SocketAsyncEventArgs> handler)
    {
      this.EventArgs.Completed -= handler;
      return null;
    }
  }

  /// <summary>
  /// Same sender-then-args adapter as CompletedHandlerInvoker, created by
  /// ReceiveHandlerInvokerFactory.
  /// </summary>
  [global::System.Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [CompilerGenerated]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class ReceiveHandlerInvoker
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<SocketAsyncEventArgs, Unit>> Handler;

    public ReceiveHandlerInvoker(FSharpFunc<object, FSharpFunc<SocketAsyncEventArgs, Unit>> handler) => this.Handler = handler;

    internal void Handle(object sender, SocketAsyncEventArgs args)
    {
      FSharpFunc<object, SocketAsyncEventArgs>.InvokeFast<Unit>(this.Handler, sender, args);
    }
  }

  /// <summary>
  /// Converter given to CreateEvent together with SubscribeCompleted in ConnectAwaiter.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ReceiveHandlerInvokerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<SocketAsyncEventArgs, Unit>>, EventHandler<SocketAsyncEventArgs>>
  {
    [DebuggerNonUserCode]
    internal ReceiveHandlerInvokerFactory()
    {
    }

    public override EventHandler<SocketAsyncEventArgs> Invoke(
      FSharpFunc<object, FSharpFunc<SocketAsyncEventArgs, Unit>> handler)
    {
      return new EventHandler<SocketAsyncEventArgs>(new SocketAsyncHelpers.ReceiveHandlerInvoker(handler).Handle);
    }

    internal static readonly SocketAsyncHelpers.ReceiveHandlerInvokerFactory Instance = new SocketAsyncHelpers.ReceiveHandlerInvokerFactory();
  }

  /// <summary>
  /// Attaches to EventArgs.Completed, the same event as SubscribeCompleted; ConnectAwaiter builds
  /// its synchronous-path event wrapper from this pair.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SubscribeReceive : FSharpFunc<EventHandler<SocketAsyncEventArgs>, Unit>
  {
    public SocketAsyncEventArgs EventArgs;

    [DebuggerNonUserCode]
    internal SubscribeReceive(SocketAsyncEventArgs eventArgs) => this.EventArgs = eventArgs;

    public override Unit Invoke(EventHandler<SocketAsyncEventArgs> handler)
    {
      this.EventArgs.Completed += handler;
      return null;
    }
  }

  /// <summary>
  /// Detaches from Completed; this is the half ConnectAwaiter calls when the operation finished
  /// synchronously.
  /// </summary>
  [global::System.Serializable]
  internal sealed class UnsubscribeReceive : FSharpFunc<EventHandler<SocketAsyncEventArgs>, Unit>
  {
    public SocketAsyncEventArgs EventArgs;

    [DebuggerNonUserCode]
    internal UnsubscribeReceive(SocketAsyncEventArgs eventArgs) => this.EventArgs = eventArgs;

    public override Unit Invoke(EventHandler<SocketAsyncEventArgs> handler)
    {
      this.EventArgs.Completed -= handler;
      return null;
    }
  }

  /// <summary>
  /// Same sender-then-args adapter, created by SendHandlerInvokerFactory.
  /// </summary>
  [global::System.Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [CompilerGenerated]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class SendHandlerInvoker
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<object, FSharpFunc<SocketAsyncEventArgs, Unit>> Handler;

    public SendHandlerInvoker(FSharpFunc<object, FSharpFunc<SocketAsyncEventArgs, Unit>> handler) => this.Handler = handler;

    internal void Handle(object sender, SocketAsyncEventArgs args)
    {
      FSharpFunc<object, SocketAsyncEventArgs>.InvokeFast<Unit>(this.Handler, sender, args);
    }
  }

  /// <summary>
  /// Converter paired with the SubscribeReceive and UnsubscribeReceive wrapper in ConnectAwaiter.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SendHandlerInvokerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<SocketAsyncEventArgs, Unit>>, EventHandler<SocketAsyncEventArgs>>
  {
    [DebuggerNonUserCode]
    internal SendHandlerInvokerFactory()
    {
    }

    public override EventHandler<SocketAsyncEventArgs> Invoke(
      FSharpFunc<object, FSharpFunc<SocketAsyncEventArgs, Unit>> handler)
    {
      return new EventHandler<SocketAsyncEventArgs>(new SocketAsyncHelpers.SendHandlerInvoker(handler).Handle);
    }

    internal static readonly SocketAsyncHelpers.SendHandlerInvokerFactory Instance = new SocketAsyncHelpers.SendHandlerInvokerFactory();
  }

  /// <summary>
  /// Condition for ConnectAwaiter: starts a connect to args.RemoteEndPoint and returns the pending
  /// flag; anything it throws is caught by ConnectAwaiter and passed to the error continuation.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ConnectAsyncCall : FSharpFunc<SocketAsyncEventArgs, bool>
  {
    public Socket Socket;

    [DebuggerNonUserCode]
    internal ConnectAsyncCall(Socket socket) => this.Socket = socket;

    public override bool Invoke(SocketAsyncEventArgs args) => this.Socket.ConnectAsync(args);
  }

  /// <summary>
  /// Condition that sends the bytes in the args' current buffer window, the Offset and Count last
  /// set through SetBuffer.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SendAsyncCall : FSharpFunc<SocketAsyncEventArgs, bool>
  {
    public Socket Socket;

    [DebuggerNonUserCode]
    internal SendAsyncCall(Socket socket) => this.Socket = socket;

    public override bool Invoke(SocketAsyncEventArgs args) => this.Socket.SendAsync(args);
  }

  /// <summary>
  /// Condition that receives into the args' buffer window; afterwards BytesTransferred holds the
  /// number of bytes read, which ReceiveLoopWorkflow checks.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ReceiveAsyncCall : FSharpFunc<SocketAsyncEventArgs, bool>
  {
    public Socket Socket;

    [DebuggerNonUserCode]
    internal ReceiveAsyncCall(Socket socket) => this.Socket = socket;

    public override bool Invoke(SocketAsyncEventArgs args) => this.Socket.ReceiveAsync(args);
  }

  /// <summary>
  /// Delayed body for sending a whole byte array from index 0 to Buffer.Length.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SendBytesWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    public Socket Socket;
    public byte[] Buffer;
    public SocketAsyncEventArgs EventArgs;

    [DebuggerNonUserCode]
    internal SendBytesWorkflow(Socket socket, byte[] buffer, SocketAsyncEventArgs eventArgs)
    {
      this.Socket = socket;
      this.Buffer = buffer;
      this.EventArgs = eventArgs;
    }

    public override FSharpAsync<Unit> Invoke(Unit unit)
    {
      // Length is never negative, so this only matches an empty array, which completes with unit
      // without touching the socket.
      return this.Buffer.Length <= 0 ? ExtraTopLevelOperators.DefaultAsyncBuilder.Zero() : SocketAsyncHelpers.SendRange(this.Socket, this.Buffer, this.EventArgs, 0, this.Buffer.Length);
    }
  }

  /// <summary>
  /// Sends one chunk of Buffer from StartOffset up to the exclusive EndOffset through the args' own
  /// buffer, then hands what is left to SendRemainderWorkflow.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SendChunkWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    public Socket Socket;
    public byte[] Buffer;
    public SocketAsyncEventArgs EventArgs;
    public int StartOffset;
    public int EndOffset;

    [DebuggerNonUserCode]
    internal SendChunkWorkflow(Socket socket, byte[] buffer, SocketAsyncEventArgs eventArgs, int startOffset, int endOffset)
    {
      this.Socket = socket;
      this.Buffer = buffer;
      this.EventArgs = eventArgs;
      this.StartOffset = startOffset;
      this.EndOffset = endOffset;
    }

    public override FSharpAsync<Unit> Invoke(Unit unit)
    {
      // The args must already own a buffer; its length is the chunk size, and the caller's array
      // is never handed to the socket directly.
      byte[] chunk = this.EventArgs.Buffer;
      int capacity = chunk.Length;
      int remaining = this.EndOffset - this.StartOffset;
      // Example: a 4096-byte args buffer with StartOffset 0 and EndOffset 10000 gives remaining
      // 10000 and count 4096; with EndOffset 1000 the count is 1000.
      int count = capacity < remaining ? capacity : remaining;
      Array.Copy(Buffer, this.StartOffset, chunk, 0, count);
      // Resets Offset to 0 and Count to the copied length, so the send covers only the fresh bytes
      // and not leftovers from a larger earlier chunk.
      this.EventArgs.SetBuffer(0, count);
      FSharpAsync<Unit> send = SocketAsyncHelpers.AwaitSend(this.Socket, this.EventArgs);
      // count is passed on as ChunkSize so the remainder step knows how far this chunk reached.
      FSharpFunc<Unit, FSharpAsync<Unit>> next = new SocketAsyncHelpers.SendRemainderWorkflow(this.Socket, this.Buffer, this.EventArgs, this.StartOffset, this.EndOffset, count);
      // Bind runs the send to completion before building the remainder step, so the args buffer is
      // not refilled while a send is still in flight.
      return AsyncPrimitives.MakeAsync<Unit>(new SocketAsyncHelpers.BindSendContinuation(send, next));
    }
  }

  /// <summary>
  /// Runs after a chunk was sent and decides whether any of the range is left to send.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SendRemainderWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    public Socket Socket;
    public byte[] Buffer;
    public SocketAsyncEventArgs EventArgs;
    public int StartOffset;
    public int EndOffset;
    public int ChunkSize;

    [DebuggerNonUserCode]
    internal SendRemainderWorkflow(Socket socket, byte[] buffer, SocketAsyncEventArgs eventArgs, int startOffset, int endOffset, int chunkSize)
    {
      this.Socket = socket;
      this.Buffer = buffer;
      this.EventArgs = eventArgs;
      this.StartOffset = startOffset;
      this.EndOffset = endOffset;
      this.ChunkSize = chunkSize;
    }

    public override FSharpAsync<Unit> Invoke(Unit unit)
    {
      // Advances by the copied count, not by BytesTransferred. Example: StartOffset 0, EndOffset
      // 10000 and ChunkSize 4096 leave 10000, which is more than 4096, so 4096 to 10000 is sent
      // next; with EndOffset 4000 the send ends here.
      if (this.EndOffset - this.StartOffset <= this.ChunkSize)
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
      FSharpAsync<Unit> rest = SocketAsyncHelpers.SendRange(this.Socket, this.Buffer, this.EventArgs, this.StartOffset + this.ChunkSize, this.EndOffset);
      // Trailing step that only completes with unit once the rest of the range is sent.
      FSharpFunc<Unit, FSharpAsync<Unit>> next = SocketAsyncHelpers.ZeroAsyncActivation.Instance;
      return AsyncPrimitives.MakeAsync<Unit>(new SocketAsyncHelpers.BindSendRemainder(rest, next));
    }
  }

  /// <summary>
  /// Async body that runs First, then the async returned by Continuation; Bind passes an exception
  /// or cancellation from First on without calling Continuation.
  /// </summary>
  [global::System.Serializable]
  internal sealed class BindSendContinuation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> First;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, FSharpAsync<Unit>> Continuation;

    [DebuggerNonUserCode]
    internal BindSendContinuation(FSharpAsync<Unit> first, FSharpFunc<Unit, FSharpAsync<Unit>> continuation)
    {
      this.First = first;
      this.Continuation = continuation;
    }

    public override AsyncReturn Invoke(AsyncActivation<Unit> activation)
    {
      return AsyncPrimitives.Bind<Unit, Unit>(activation, this.First, this.Continuation);
    }
  }

  /// <summary>
  /// Async body that completes at once with unit.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SuccessActivation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
  {
    [DebuggerNonUserCode]
    internal SuccessActivation()
    {
    }

    public override AsyncReturn Invoke(AsyncActivation<Unit> activation)
    {
      return AsyncActivation<Unit>.Success(activation, null);
    }

    internal static readonly SocketAsyncHelpers.SuccessActivation Instance = new SocketAsyncHelpers.SuccessActivation();
  }

  /// <summary>
  /// Continuation that ignores its input and returns an async that succeeds at once; it is the last
  /// step after the remainder of a send range.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ZeroAsyncActivation : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    [DebuggerNonUserCode]
    internal ZeroAsyncActivation()
    {
    }

    public override FSharpAsync<Unit> Invoke(Unit unit)
    {
      return AsyncPrimitives.MakeAsync<Unit>(SuccessActivation.Instance);
    }

    internal static readonly SocketAsyncHelpers.ZeroAsyncActivation Instance = new SocketAsyncHelpers.ZeroAsyncActivation();
  }

  /// <summary>
  /// Same sequencing as BindSendContinuation, used for the remainder send followed by
  /// ZeroAsyncActivation.
  /// </summary>
  [global::System.Serializable]
  internal sealed class BindSendRemainder : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> First;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, FSharpAsync<Unit>> Continuation;

    [DebuggerNonUserCode]
    internal BindSendRemainder(FSharpAsync<Unit> first, FSharpFunc<Unit, FSharpAsync<Unit>> continuation)
    {
      this.First = first;
      this.Continuation = continuation;
    }

    public override AsyncReturn Invoke(AsyncActivation<Unit> activation)
    {
      return AsyncPrimitives.Bind<Unit, Unit>(activation, this.First, this.Continuation);
    }
  }

  /// <summary>
  /// Receives until the loop ends and returns everything as one array; a fresh list per run keeps
  /// separate runs from sharing bytes.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ReceiveBytesWorkflow : FSharpFunc<Unit, FSharpAsync<byte[]>>
  {
    public Socket Socket;
    public SocketAsyncEventArgs EventArgs;

    [DebuggerNonUserCode]
    internal ReceiveBytesWorkflow(Socket socket, SocketAsyncEventArgs eventArgs)
    {
      this.Socket = socket;
      this.EventArgs = eventArgs;
    }

    public override FSharpAsync<byte[]> Invoke(Unit unit)
    {
      List<byte> received = new List<byte>();
      // ReceiveAll fills received; the last argument is unit.
      FSharpAsync<Unit> receive = SocketAsyncHelpers.ReceiveAll(this.Socket, this.EventArgs, received, null);
      // The array is taken only after the receive async completes, so it holds every appended
      // chunk in arrival order.
      FSharpFunc<Unit, FSharpAsync<byte[]>> next = new SocketAsyncHelpers.ReceivedBytesToArray(received);
      return AsyncPrimitives.MakeAsync<byte[]>(new SocketAsyncHelpers.BindBytesResult(receive, next));
    }
  }

  /// <summary>
  /// Runs after each completed receive: copies the transferred bytes into Received and, if any
  /// arrived, goes on to another receive round.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ReceiveLoopWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    public Socket Socket;
    public SocketAsyncEventArgs EventArgs;
    public List<byte> Received;

    [DebuggerNonUserCode]
    internal ReceiveLoopWorkflow(Socket socket, SocketAsyncEventArgs eventArgs, List<byte> received)
    {
      this.Socket = socket;
      this.EventArgs = eventArgs;
      this.Received = received;
    }

    public override FSharpAsync<Unit> Invoke(Unit unit)
    {
      // No bytes on a completed receive is the usual sign that the peer closed its sending side;
      // the loop ends and the list keeps what arrived so far.
      if (this.EventArgs.BytesTransferred <= 0)
        return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
      byte[] buffer = this.EventArgs.Buffer;
      int offset = this.EventArgs.Offset;
      // Inclusive upper index. Example: Offset 0 and BytesTransferred 512 copy indices 0 to 511;
      // Offset 100 and 3 bytes copy 100, 101 and 102.
      int last = this.EventArgs.Offset + this.EventArgs.BytesTransferred - 1;
      // For runs CopyReceivedByte once per index in ascending order, which keeps the byte order in
      // the list.
      FSharpAsync<Unit> copy = ExtraTopLevelOperators.DefaultAsyncBuilder.For<int>(Operators.OperatorIntrinsics.RangeInt32(offset, 1, last), new SocketAsyncHelpers.CopyReceivedByte(this.Received, buffer));
      // Delay keeps the next receive from starting until the copy has finished, since that receive
      // reuses the same args buffer.
      FSharpAsync<Unit> fsharpAsync = ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new SocketAsyncHelpers.ReceiveAndAppendWorkflow(this.Socket, this.EventArgs, this.Received));
      // The prebuilt async becomes the Bind continuation, which discards the unit result of the
      // copy.
      FSharpFunc<Unit, FSharpAsync<Unit>> next = new SocketAsyncHelpers.ReturnAsyncOperation(fsharpAsync);
      return AsyncPrimitives.MakeAsync<Unit>(new SocketAsyncHelpers.BindReturnOperation(copy, next));
    }
  }

  /// <summary>
  /// Sequences a receive with ReceiveLoopWorkflow, so BytesTransferred is read only after the
  /// operation has completed.
  /// </summary>
  [global::System.Serializable]
  internal sealed class BindReceiveLoop : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> First;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, FSharpAsync<Unit>> Continuation;

    [DebuggerNonUserCode]
    internal BindReceiveLoop(FSharpAsync<Unit> first, FSharpFunc<Unit, FSharpAsync<Unit>> continuation)
    {
      this.First = first;
      this.Continuation = continuation;
    }

    public override AsyncReturn Invoke(AsyncActivation<Unit> activation)
    {
      return AsyncPrimitives.Bind<Unit, Unit>(activation, this.First, this.Continuation);
    }
  }

  /// <summary>
  /// One receive round: await a receive on the args, then check and copy what arrived.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ReceiveAndCopyWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    public Socket Socket;
    public SocketAsyncEventArgs EventArgs;
    public List<byte> Received;

    [DebuggerNonUserCode]
    internal ReceiveAndCopyWorkflow(Socket socket, SocketAsyncEventArgs eventArgs, List<byte> received)
    {
      this.Socket = socket;
      this.EventArgs = eventArgs;
      this.Received = received;
    }

    public override FSharpAsync<Unit> Invoke(Unit unit)
    {
      FSharpAsync<Unit> receive = SocketAsyncHelpers.AwaitReceive(this.Socket, this.EventArgs);
      FSharpFunc<Unit, FSharpAsync<Unit>> next = new SocketAsyncHelpers.ReceiveLoopWorkflow(this.Socket, this.EventArgs, this.Received);
      return AsyncPrimitives.MakeAsync<Unit>(new SocketAsyncHelpers.BindReceiveLoop(receive, next));
    }
  }

  /// <summary>
  /// Loop body for the copy step; index is an absolute position in Buffer that already includes
  /// args.Offset.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CopyReceivedByte : FSharpFunc<int, FSharpAsync<Unit>>
  {
    public List<byte> Received;
    public byte[] Buffer;

    [DebuggerNonUserCode]
    internal CopyReceivedByte(List<byte> received, byte[] buffer)
    {
      this.Received = received;
      this.Buffer = buffer;
    }

    public override FSharpAsync<Unit> Invoke(int index)
    {
      this.Received.Add(this.Buffer[index]);
      return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
    }
  }

  /// <summary>
  /// Continuation that returns the same stored async on every call; because that async was made
  /// with Delay, its work still runs only when it is started.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ReturnAsyncOperation : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> Async;

    [DebuggerNonUserCode]
    internal ReturnAsyncOperation(FSharpAsync<Unit> async) => this.Async = async;

    public override FSharpAsync<Unit> Invoke(Unit unit) => this.Async;
  }

  /// <summary>
  /// Runs the byte copy, then the delayed next receive round.
  /// </summary>
  [global::System.Serializable]
  internal sealed class BindReturnOperation : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> First;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, FSharpAsync<Unit>> Continuation;

    [DebuggerNonUserCode]
    internal BindReturnOperation(FSharpAsync<Unit> first, FSharpFunc<Unit, FSharpAsync<Unit>> continuation)
    {
      this.First = first;
      this.Continuation = continuation;
    }

    public override AsyncReturn Invoke(AsyncActivation<Unit> activation)
    {
      return AsyncPrimitives.Bind<Unit, Unit>(activation, this.First, this.Continuation);
    }
  }

  /// <summary>
  /// Async body that completes at once with unit.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SuccessReturnUnit : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
  {
    [DebuggerNonUserCode]
    internal SuccessReturnUnit()
    {
    }

    public override AsyncReturn Invoke(AsyncActivation<Unit> activation)
    {
      return AsyncActivation<Unit>.Success(activation, null);
    }

    internal static readonly SocketAsyncHelpers.SuccessReturnUnit Instance = new SocketAsyncHelpers.SuccessReturnUnit();
  }

  /// <summary>
  /// Final continuation after a nested ReceiveAll, completing with unit.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ZeroReturnUnit : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    [DebuggerNonUserCode]
    internal ZeroReturnUnit()
    {
    }

    public override FSharpAsync<Unit> Invoke(Unit unit)
    {
      return AsyncPrimitives.MakeAsync<Unit>(SuccessReturnUnit.Instance);
    }

    internal static readonly SocketAsyncHelpers.ZeroReturnUnit Instance = new SocketAsyncHelpers.ZeroReturnUnit();
  }

  /// <summary>
  /// Runs a nested ReceiveAll, then ZeroReturnUnit.
  /// </summary>
  [global::System.Serializable]
  internal sealed class BindReceiveThen : FSharpFunc<AsyncActivation<Unit>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> First;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, FSharpAsync<Unit>> Continuation;

    [DebuggerNonUserCode]
    internal BindReceiveThen(FSharpAsync<Unit> first, FSharpFunc<Unit, FSharpAsync<Unit>> continuation)
    {
      this.First = first;
      this.Continuation = continuation;
    }

    public override AsyncReturn Invoke(AsyncActivation<Unit> activation)
    {
      return AsyncPrimitives.Bind<Unit, Unit>(activation, this.First, this.Continuation);
    }
  }

  /// <summary>
  /// Next receive round for ReceiveLoopWorkflow; ReceiveAll gets the same list again, so later
  /// bytes are appended after earlier ones.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ReceiveAndAppendWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    public Socket Socket;
    public SocketAsyncEventArgs EventArgs;
    public List<byte> Received;

    [DebuggerNonUserCode]
    internal ReceiveAndAppendWorkflow(Socket socket, SocketAsyncEventArgs eventArgs, List<byte> received)
    {
      this.Socket = socket;
      this.EventArgs = eventArgs;
      this.Received = received;
    }

    public override FSharpAsync<Unit> Invoke(Unit unit)
    {
      FSharpAsync<Unit> receive = SocketAsyncHelpers.ReceiveAll(this.Socket, this.EventArgs, this.Received, null);
      FSharpFunc<Unit, FSharpAsync<Unit>> next = SocketAsyncHelpers.ZeroReturnUnit.Instance;
      return AsyncPrimitives.MakeAsync<Unit>(new SocketAsyncHelpers.BindReceiveThen(receive, next));
    }
  }

  /// <summary>
  /// Copies the accumulated list into a new array; bytes added to the list afterwards would not
  /// change the returned array.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ReceivedBytesToArray : FSharpFunc<Unit, FSharpAsync<byte[]>>
  {
    public List<byte> Received;

    [DebuggerNonUserCode]
    internal ReceivedBytesToArray(List<byte> received) => this.Received = received;

    public override FSharpAsync<byte[]> Invoke(Unit unit)
    {
      byte[] returned = this.Received.ToArray();
      return AsyncPrimitives.MakeAsync<byte[]>(new SocketAsyncHelpers.ReturnBytesActivation(returned));
    }
  }

  /// <summary>
  /// Completes the byte[] async with the copied array, which is empty if nothing was received.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ReturnBytesActivation : FSharpFunc<AsyncActivation<byte[]>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public byte[] Bytes;

    [DebuggerNonUserCode]
    internal ReturnBytesActivation(byte[] bytes) => this.Bytes = bytes;

    public override AsyncReturn Invoke(AsyncActivation<byte[]> activation)
    {
      return AsyncActivation<byte[]>.Success(activation, this.Bytes);
    }
  }

  /// <summary>
  /// Bind whose first step yields unit and whose continuation yields byte[], so the receive loop
  /// feeds the array result.
  /// </summary>
  [global::System.Serializable]
  internal sealed class BindBytesResult : FSharpFunc<AsyncActivation<byte[]>, AsyncReturn>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpAsync<Unit> First;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Unit, FSharpAsync<byte[]>> Continuation;

    [DebuggerNonUserCode]
    internal BindBytesResult(FSharpAsync<Unit> first, FSharpFunc<Unit, FSharpAsync<byte[]>> continuation)
    {
      this.First = first;
      this.Continuation = continuation;
    }

    public override AsyncReturn Invoke(AsyncActivation<byte[]> activation)
    {
      return AsyncPrimitives.Bind<byte[], Unit>(activation, this.First, this.Continuation);
    }
  }

  /// <summary>
  /// Continuation-based body that runs Work on the given WPF Dispatcher and resumes the async with
  /// its result or exception; the calling thread does not wait.
  /// </summary>
  [global::System.Serializable]
  internal sealed class DispatcherInvoker<T> : 
    FSharpFunc<Tuple<FSharpFunc<T, Unit>, FSharpFunc<Exception, Unit>, FSharpFunc<OperationCanceledException, Unit>>, Unit>
  {
    public System.Windows.Threading.Dispatcher Dispatcher;
    public FSharpFunc<Unit, T> Work;

    [DebuggerNonUserCode]
    internal DispatcherInvoker(System.Windows.Threading.Dispatcher dispatcher, FSharpFunc<Unit, T> work)
    {
      this.Dispatcher = dispatcher;
      this.Work = work;
    }

    public override Unit Invoke(
      Tuple<FSharpFunc<T, Unit>, FSharpFunc<Exception, Unit>, FSharpFunc<OperationCanceledException, Unit>> continuations)
    {
      FSharpFunc<T, Unit> onSuccess = continuations.Item1;
      FSharpFunc<Exception, Unit> onError = continuations.Item2;
      // BeginInvoke only queues the callback; the continuations fire later from
      // RunWithContinuations on a pool-started async, not on the dispatcher thread.
      System.Windows.Threading.DispatcherExtensions.BeginInvoke(this.Dispatcher, new Action(new SocketAsyncHelpers.DispatcherCallback<T>(this.Work, onSuccess, onError).Run));
      return null;
    }
  }

  [global::System.Serializable]
  internal sealed partial class ResultCapture<T> : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    /// <summary>
    /// Success callback, together with the FSharpRef filled by RunWithContinuations; the cell is
    /// read only when the started async runs, after the try block has stored the value.
    /// </summary>
    public FSharpFunc<T, Unit> Continuation;
    public FSharpRef<T> Result;

    [DebuggerNonUserCode]
    internal ResultCapture(FSharpFunc<T, Unit> continuation, FSharpRef<T> result)
    {
      this.Continuation = continuation;
      this.Result = result;
    }

    /// <summary>
    /// Delivers the captured result to the success callback inside a started async.
    /// </summary>
    public override FSharpAsync<Unit> Invoke(Unit unit)
    {
      this.Continuation.Invoke(this.Result.contents);
      return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
    }
  }

  /// <summary>
  /// Failure counterpart of ResultCapture: passes the captured exception to the error callback
  /// inside the started async, then completes with unit.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ExceptionHandlerInvoker : FSharpFunc<Unit, FSharpAsync<Unit>>
  {
    public FSharpFunc<Exception, Unit> Continuation;
    public FSharpRef<Exception> Error;

    [DebuggerNonUserCode]
    internal ExceptionHandlerInvoker(FSharpFunc<Exception, Unit> continuation, FSharpRef<Exception> error)
    {
      this.Continuation = continuation;
      this.Error = error;
    }

    public override FSharpAsync<Unit> Invoke(Unit unit)
    {
      this.Continuation.Invoke(this.Error.contents);
      return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
    }
  }

  /// <summary>
  /// Holds the work and both callbacks for DispatcherInvoker until the dispatcher calls Run.
  /// </summary>
  [global::System.Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [CompilerGenerated]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class DispatcherCallback<T>
  {
    public FSharpFunc<Unit, T> Work;
    public FSharpFunc<T, Unit> Continuation;
    public FSharpFunc<Exception, Unit> ErrorHandler;

    public DispatcherCallback(FSharpFunc<Unit, T> work, FSharpFunc<T, Unit> continuation, FSharpFunc<Exception, Unit> errorHandler)
    {
      this.Work = work;
      this.Continuation = continuation;
      this.ErrorHandler = errorHandler;
    }

    /// <summary>
    /// RunWithContinuations takes the error handler before the success continuation, so the
    /// arguments follow that order.
    /// </summary>
    internal void Run() => SocketAsyncHelpers.RunWithContinuations<T>(this.Work, this.ErrorHandler, this.Continuation, null);
  }

  /// <summary>
  /// Begin half of an APM pair in the (callback, state) to IAsyncResult shape that F#
  /// Async.FromBeginEnd accepts; it starts fetching the response and returns the handle
  /// EndGetResponseCall consumes.
  /// </summary>
  [global::System.Serializable]
  internal sealed class BeginGetResponseCall : FSharpFunc<Tuple<AsyncCallback, object>, IAsyncResult>
  {
    public System.Net.HttpWebRequest Request;

    [DebuggerNonUserCode]
    internal BeginGetResponseCall(System.Net.HttpWebRequest request) => this.Request = request;

    public override IAsyncResult Invoke(Tuple<AsyncCallback, object> arguments)
    {
      AsyncCallback callback = arguments.Item1;
      object state = arguments.Item2;
      return this.Request.BeginGetResponse(callback, state);
    }
  }

  /// <summary>
  /// Completes the response fetch; errors from the request, such as a WebException, surface from
  /// this call.
  /// </summary>
  [global::System.Serializable]
  internal sealed class EndGetResponseCall : FSharpFunc<IAsyncResult, System.Net.WebResponse>
  {
    public System.Net.HttpWebRequest Request;

    [DebuggerNonUserCode]
    internal EndGetResponseCall(System.Net.HttpWebRequest request) => this.Request = request;

    public override System.Net.WebResponse Invoke(IAsyncResult result) => this.Request.EndGetResponse(result);
  }

  /// <summary>
  /// Begin half for opening the request body stream, in the same shape as BeginGetResponseCall.
  /// </summary>
  [global::System.Serializable]
  internal sealed class BeginGetRequestStreamCall : FSharpFunc<Tuple<AsyncCallback, object>, IAsyncResult>
  {
    public System.Net.HttpWebRequest Request;

    [DebuggerNonUserCode]
    internal BeginGetRequestStreamCall(System.Net.HttpWebRequest request) => this.Request = request;

    public override IAsyncResult Invoke(Tuple<AsyncCallback, object> arguments)
    {
      AsyncCallback callback = arguments.Item1;
      object state = arguments.Item2;
      return this.Request.BeginGetRequestStream(callback, state);
    }
  }

  /// <summary>
  /// Ends the stream request and returns the body stream, which the caller writes and closes.
  /// </summary>
  [global::System.Serializable]
  internal sealed class EndGetRequestStreamCall : FSharpFunc<IAsyncResult, System.IO.Stream>
  {
    public System.Net.HttpWebRequest Request;

    [DebuggerNonUserCode]
    internal EndGetRequestStreamCall(System.Net.HttpWebRequest request) => this.Request = request;

    public override System.IO.Stream Invoke(IAsyncResult result) => this.Request.EndGetRequestStream(result);
  }
}
