/*
 * Kinds of intellisense list; None is 0, which is the default value when no kind is set.
 */
namespace cytaRio.QuadaRo.Controls.Grid
{
	public enum IntellisenseType
	{
		None,
		SignalNames,
		SignalIds,
		Placeholders,
		Functions,
		Strings,
		TechnoSections,
	}
}
