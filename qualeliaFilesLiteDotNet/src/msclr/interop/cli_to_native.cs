/*
 * Helpers that copy managed strings into native buffers and free them later. WideStringContextNode
 * copies a string into unmanaged memory and writes the buffer's address to the caller's pointer.
 * It frees that memory with FreeHGlobal on Dispose. AnsiStringContextNode frees its buffer through
 * Module1.FreeAnsiString. marshal_context keeps such nodes in a list and disposes them all when it
 * is disposed, so the buffers stay valid only until then.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
  internal class context_node_base
  {
    public static bool _Needs_Context = true;
  }

  internal partial class AnsiStringContextNode : context_node_base, IDisposable
  {
    private unsafe sbyte* _ptr;

    private unsafe void FreeBuffer()
    {
      Module1.FreeAnsiString((void*) this._ptr);
      GC.KeepAlive(this);
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Both branches release the same buffer; the other branch goes through FreeBuffer.
      if (disposing)
      {
        Module1.FreeAnsiString((void*) this._ptr);
        GC.KeepAlive(this);
      }
      else
      {
        this.FreeBuffer();
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
  }

  internal class WideStringContextNode : context_node_base, IDisposable
  {
    private IntPtr _ip;

    /// <summary>
    /// The caller gets a pointer into memory this node owns, which stays valid until Dispose.
    /// </summary>
    public unsafe WideStringContextNode(char** _to_object, string _from_object)
    {
      // A null string gives IntPtr.Zero, which FreeString then skips.
      IntPtr _ip = Marshal.StringToHGlobalUni(_from_object);
      this._ip = _ip;
      *_to_object = (char*) this._ip.ToPointer();
      GC.KeepAlive(this);
    }

    private void FreeString()
    {
      if (this._ip != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(this._ip);
      }
      GC.KeepAlive(this);
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Both branches free the string the same way.
      if (disposing)
      {
        this.FreeString();
      }
      else
      {
        this.FreeString();
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
  }

  internal partial class marshal_context : IDisposable
  {
    internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

    public marshal_context()
    {
    }

    // Disposes every node held by this context.
    private void CleanUp()
    {
      // Disposes items in insertion order, and entries that are not IDisposable are skipped.
      LinkedList<object>.Enumerator enumerator = this._clean_up_list.GetEnumerator();
      bool has_items_to_remove = enumerator.MoveNext();
      while (has_items_to_remove)
      {
        IDisposable item_obj = enumerator.Current as IDisposable;
        if (item_obj != null) item_obj.Dispose();
        has_items_to_remove = enumerator.MoveNext();
      }
      // Emptying the list means a later CleanUp finds nothing left to dispose.
      this._clean_up_list.Clear();
      GC.KeepAlive(this);
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        this.CleanUp();
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Nested class with no members.
    /// </summary>
    public class StringConversion
    {
    }
  }
}
