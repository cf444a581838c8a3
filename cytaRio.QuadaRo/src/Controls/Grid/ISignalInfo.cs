/*
 * Lookup contract that maps a qualelia SignalId to its display name and its Image.
 */
using System.Drawing;
using qualelia;

namespace cytaRio.QuadaRo.Controls.Grid
{
	public interface ISignalInfo
	{
		string GetDisplayName(SignalId id);

		Image GetImage(SignalId id);
	}
}
