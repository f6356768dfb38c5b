using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace TelteRa.Network
{
  /// <summary>
  /// An async HTTP Server that supports Cancellation
  /// </summary>
  public class AsyncHttpServer
  {
    /// <summary>
    /// Try to listen asynchronously
    /// </summary>
    /// <param name="prefixes">Prefixes</param>
    /// <param name="cancelToken">Cancellation Token</param>
    /// <returns>Task</returns>
    /// <remarks>
    /// Cancellation Token DOES NOT GUARANTEE CANCELLATION.
    /// Tries to force cancellation of the request by, on a a best-effort basis, starting
    /// a new task that receives the cancellation token and stopping the HttpListener socket
    /// when cancellation is requested.
    /// </remarks>
    public async Task<AsyncHttpServerContext> ListenAsync(ICollection<string> prefixes, CancellationToken cancelToken)
    {
      // A new listener per call, so each call binds its prefixes afresh and owns that listener.
      var listener = new HttpListener();
      foreach (var x in prefixes)
        listener.Prefixes.Add(x);

      // The linked source lets the returned context cancel the watchdog on Dispose without
      // touching the caller's token.
      var derivedCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancelToken);
      CancellationToken derivedCancelToken = derivedCancelTokenSource.Token;

      // Without this flag the watchdog loop would exit at once, since IsListening is still false
      // before Start runs.
      bool listeningStarted = false;

      //Job is in charge of monitoring for cancellation.
      _ = Task.Run(() =>
        {
          // Keeps polling until Start has run and the listener has then stopped, in one-second
          // steps.
          while (!listeningStarted || listener.IsListening)
          {
            try
            {
              // The delay ends early on cancellation, which arrives as an AggregateException
              // because Wait is used.
              Task.Delay(TimeSpan.FromSeconds(1), derivedCancelToken).Wait();
              //If we timeout, then keep going
            }
            catch (AggregateException ae)
            {
              //only handle OperationCanceledExceptions or throw itself
              if ((ae.InnerException is OperationCanceledException) == false)
                throw;

              //Underlying exception has been handled.
              //Exiting into finally statement
            }
            finally
            {
              //if cancel requested and we're still listening, shut down socket
              if (derivedCancelToken.IsCancellationRequested && listener.IsListening)
                listener.Stop();
            }
          }
        }
      );

      // Start throws HttpListenerException if a prefix cannot be bound.
      try
      {
        listener.Start();
      }
      catch
      {
        // Lets the watchdog loop end, since the listener never started.
        listeningStarted = true;
        derivedCancelTokenSource.Cancel();
        listener.Close();
        throw;
      }
      listeningStarted = true;

      try
      {
        // Only the first request is accepted; the listener is not stopped here, and the watchdog
        // stops it once the token is canceled.
        HttpListenerContext context = await listener.GetContextAsync().ConfigureAwait(false);
        return new AsyncHttpServerContext(derivedCancelTokenSource, context);
      }
      catch (Exception e)
      {
        // The check uses the caller's token, so an error after a Dispose-only cancellation is
        // rethrown as is.
        if (cancelToken.IsCancellationRequested)
          throw new OperationCanceledException("AsyncHttpServer Task was Canceled.", e, cancelToken);
        else
          throw;
      }
    }

    /// <summary>
    /// Probes a prefix by starting and stopping a listener; only HttpListenerException counts as
    /// failure, and other exceptions escape.
    /// </summary>
    public bool CanBindToPrefix(string prefix)
    {
      var listener = new HttpListener();
      try
      {
        listener.Prefixes.Add(prefix);
        listener.Start();
        listener.Stop();
        return true;
      }
      catch (HttpListenerException)
      {
        listener.Close();
        return false;
      }
    }

    /// <summary>
    /// Owns the linked token source; disposing it closes the response and cancels the source, which
    /// makes the watchdog stop the listener.
    /// </summary>
    public class AsyncHttpServerContext : IDisposable
    {
      private CancellationTokenSource _derivedCancelTokenSource = null;

      public HttpListenerContext Context { get; private set; }
      public AsyncHttpServerContext(CancellationTokenSource derivedCancellationTokenSource, HttpListenerContext context)
      {
        _derivedCancelTokenSource = derivedCancellationTokenSource;
        Context = context;
      }

      public void Dispose()
      {
        try
        {
          ((IDisposable)Context.Response).Dispose();
        }
        catch (IOException)
        {
          //Can be thrown when the connection is already closed; safe to ignore.
        }

        // Canceling is what lets the monitoring task in ListenAsync call Stop and end its loop.
        _derivedCancelTokenSource.Cancel();
      }

      /// <summary>
      /// Finalizer calls Dispose as a fallback when the context is never disposed.
      /// </summary>
      ~AsyncHttpServerContext()
      {
        Dispose();
      }
    }
  }
}
