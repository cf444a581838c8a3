/*
 * Internal contract for grid controls, with one call that hides type support and one that hides
 * the popup hint.
 */
namespace cytaRio.QuadaRo.Controls.Grid
{
	internal interface IControlWithHideSupport
	{
		void HideTypeSupport();
		void HidePopupHint();
	}
}
