/*
 * Two header-clicking modes for the grid: Standard is 0 and Name is 1.
 */
namespace cytaRio.QuadaRo.Controls.Grid
{
	public enum HeaderClickingMode
	{
		Standard,
		Name,
	}
}
