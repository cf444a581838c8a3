using System.Runtime.InteropServices;

namespace msclr.interop
{
  internal partial class AnsiStringContextNode
  {
    /// <summary>
    /// Copies the string into an ANSI buffer that this node owns and frees on Dispose.
    /// </summary>
    public unsafe AnsiStringContextNode(sbyte** _to_object, string _from_object)
    {
      this._ptr = (sbyte*) Marshal.StringToHGlobalAnsi(_from_object).ToPointer();
      *_to_object = this._ptr;
    }
  }

  internal partial class marshal_context
  {
    /// <summary>
    /// Returns an ANSI copy of the string, valid until this context is disposed.
    /// </summary>
    public unsafe sbyte* marshal_as(string _from_object)
    {
      sbyte* ret;
      this._clean_up_list.AddLast(new AnsiStringContextNode(&ret, _from_object));
      return ret;
    }
  }
}
