using System.Windows.Forms;

namespace cytaRio.QuadaRo.Controls
{
	/// <summary>
	/// Handler for D&D of properties
	/// </summary>
	public delegate void PropertyDropHandler(DragEventArgs drgevent, string pdTag);

	/// <summary>
	/// Handler to test to property D&D is supported
	/// </summary>
	public delegate bool PropertySupportedHandler(string pdTag, DragEventArgs drgevent);
}
