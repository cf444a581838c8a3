/*
 * Contract that answers, for an integer module number, whether that module is allowed.
 */
namespace cytaRio.QuadaRo.Controls.Tree
{
	public interface IAllowedModules
	{
		bool IsAllowed(int modNb);
	}
}
