/*
 * Internal column kinds in the Units namespace, implicitly numbered from 0 (Category) to 7 (Test).
 */
namespace cytaRio.QuadaRo.Units
{
	internal enum ColumnType
	{
		Category,
		Description,
		Active,
		Name,
		Abbreviation,
		ScalingFactor,
		ScalingOffset,
		Test
	}
}
