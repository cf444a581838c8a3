/*
 * Callback whose single bool argument is named for shown (true) versus hidden (false).
 */
namespace cytaRio.QuadaRo.Inspectra.Controls.Grid
{
	public delegate void EventPopupShown(bool shownTrueHiddenFalse);
}
