using System.Collections.Generic;
using System.Windows.Forms;
using cytaRio.QuadaRo.Common.Controls;

namespace cytaRio.QuadaRo.Common.Protection
{
	/// <summary>
	/// Confirms an import that would drop protection from protected measurements.
	/// </summary>
	public interface IConfirmImportWithoutProtection
	{
		/// <summary>
		/// Ask the user for confirmation about the overwriting of protected measurements.
		/// Assumes that scheme has AreAllElementsowned set.
		/// </summary>
		/// <param name="elements">the elements that were umprotected/would be unprotected</param>
		DialogResult GetPasswordConfirmation(CProtectionScheme scheme, List<IProtectableElement> elements);

		/// <summary>
		/// Ask the user for confirmation about the overwriting of protected measurements.
		/// Assumes that scheme has AreAllElementsowned set.
		/// </summary>
		/// <param name="scheme">The protection scheme</param>
		DialogResult GetPasswordConfirmation(CProtectionScheme scheme);

	}
}
