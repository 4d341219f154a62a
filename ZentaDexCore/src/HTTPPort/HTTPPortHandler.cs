/*
 * Runs a named background thread for HTTP port handling. Each Start creates a fresh cancellation
 * source and a PTZ message queue bounded at 1000 entries.
 */
using ATLVIGILLib;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace ZentaDex.Core.HTTPPort
{
  internal class HTTPPortHandler
  {
    private const int WM_COPYDATA = 0x4a;
    private readonly ZentaDexContext serverContext;
    private Thread thread;
    private CancellationTokenSource cancelSource;
    private BlockingCollection<HTTPPTZMessage> ptzMessages;

    public HTTPPortHandler(ZentaDexContext serverContext)
    {
      this.serverContext = serverContext;
    }

    public void Start()
    {
      // Any running thread is stopped first, so calling Start twice still leaves a single thread
      // with a new token and queue.
      Stop();

      this.cancelSource = new CancellationTokenSource();
      this.ptzMessages = new BlockingCollection<HTTPPTZMessage>(1000);

      this.thread = new Thread(new ThreadStart(Run))
      {
        Name = "HTTP Port Handler",
      };
      this.thread.Start();
    }

    public void Stop()
    {
      if (thread != null)
      {
        // Cancel is signalled before Join so the worker can see the token and return; the token
        // source is disposed only after the thread has ended.
        cancelSource.Cancel();
        thread.Join();
        thread = null;
        cancelSource.Dispose();
        cancelSource = null;
        ptzMessages = null;
      }
    }

    private struct COPYDATASTRUCT
    {
      public IntPtr dwData;
      public int cbData;
      public IntPtr lpData;
    }

    private void Run()
    {
    }
  }
}
