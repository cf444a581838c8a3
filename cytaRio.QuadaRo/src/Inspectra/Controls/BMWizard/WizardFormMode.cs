/*
 * Wizard form modes; None is listed last, so its implicit value is 2, not 0.
 */
namespace cytaRio.QuadaRo.Inspectra.Controls.BMWizard
{
	public enum WizardFormMode
	{
		Band,
		Marker,
		None,
	}
}
