using qualelia.Expressions.Functions;
using qualelia.Expressions.Data;

namespace qualelia.Expressions.Plugin
{
    /// <summary>
    /// Interface for a plugin manager class.
    /// </summary>
    public interface IPluginManager
    {
        /// <summary>
        /// Creates an <see cref="IExpressionFunction"/> based on the plugin name and the function name.
        /// </summary>
        /// <param name="pluginName">The name of the DLL the function is located in.</param>
        /// <param name="functionName">The name of the function.</param>
        /// <returns>An instance of a class implementing <see cref="IExpressionFunction"/>.</returns>
        IExpressionFunction CreateFunction(string pluginName, string functionName);
    }
}
