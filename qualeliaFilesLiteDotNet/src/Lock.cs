/*
 * Scoped monitor lock: the constructor enters the object's monitor and Dispose exits it, so a
 * using block holds the lock for exactly its body.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace qualelia.qualeliaFilesLiteDotNet
{
  internal class Lock : IDisposable
  {
    private object m_pObject;

    public Lock(object pObject)
    {
      this.m_pObject = pObject;
      Monitor.Enter(this.m_pObject);
      GC.KeepAlive(this);
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Only the explicit Dispose path calls Monitor.Exit, and it must run on the thread that
      // entered.
      if (disposing)
      {
        Monitor.Exit(this.m_pObject);
        GC.KeepAlive(this);
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
  }
}
