/*
 * Callback type that receives a CExpressionCompilerBase and returns nothing.
 */
namespace cytaRio.QuadaRo.Controls.Grid
{
	public delegate void DoAdditionalCompilationHandler(CExpressionCompilerBase compiler);
}
