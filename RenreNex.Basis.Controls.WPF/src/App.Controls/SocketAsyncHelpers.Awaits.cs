using System.Collections.Generic;
using System.Net.Sockets;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace App.Controls;

public static partial class SocketAsyncHelpers
{
  /// <summary>
  /// Sends the range set on the args and completes when the send has.
  /// </summary>
  internal static FSharpAsync<Unit> AwaitSend(Socket socket, SocketAsyncEventArgs args)
  {
    return FSharpAsync.FromContinuations<Unit>(new SocketAsyncHelpers.ConnectAwaiter(new SocketAsyncHelpers.SendAsyncCall(socket), args));
  }

  /// <summary>
  /// Receives into the args buffer and completes when the receive has.
  /// </summary>
  internal static FSharpAsync<Unit> AwaitReceive(Socket socket, SocketAsyncEventArgs args)
  {
    return FSharpAsync.FromContinuations<Unit>(new SocketAsyncHelpers.ConnectAwaiter(new SocketAsyncHelpers.ReceiveAsyncCall(socket), args));
  }

  /// <summary>
  /// Sends buffer[start..end) chunk by chunk through the args buffer.
  /// </summary>
  internal static FSharpAsync<Unit> SendRange(Socket socket, byte[] buffer, SocketAsyncEventArgs args, int start, int end)
  {
    return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new SocketAsyncHelpers.SendChunkWorkflow(socket, buffer, args, start, end));
  }

  /// <summary>
  /// Receives round after round, appending the bytes, until a receive transfers none.
  /// </summary>
  internal static FSharpAsync<Unit> ReceiveAll(Socket socket, SocketAsyncEventArgs args, List<byte> received, Unit unit)
  {
    return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new SocketAsyncHelpers.ReceiveAndCopyWorkflow(socket, args, received));
  }
}
