/*
 * Contract for opening a preprocessor manager from the current preprocessor's name, returning a
 * bool.
 */
namespace cytaRio.QuadaRo.Common.Controls
{

	public interface IEditPreprocessors
	{
		bool OpenPreprocessorManager(string currentPreprocessorName);
	}

}
