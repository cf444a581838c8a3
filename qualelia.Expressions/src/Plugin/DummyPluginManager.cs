/*
 * Creates plugin expression functions from the static plugin function table without any plugin
 * implementation, so the results carry only function metadata.
 */
using System.Collections;
using qualelia.Expressions.Functions;

namespace qualelia.Expressions.Plugin
{
	/// <summary>
	/// A dummy plugin manager to compile/check formulas offline.
	/// </summary>
	public class DummyPluginManager : IPluginManager
	{
		public DummyPluginManager()
		{
		}

		/// <summary>
		/// Scans the table for the plugin name, then scans that plugin's functions for the function
		/// name. The wrapper is built with a null implementation, so its CanOptimize is false.
		/// Returns null when either name is not found.
		/// </summary>
		public IExpressionFunction CreateFunction(string pluginName, string functionName)
        {
            SortedList pluginFunctions = Functions.FunctionTable.PluginFunctions;
			for (int i = 0; i < pluginFunctions.Count; i++)
			{
				if ((string) pluginFunctions.GetKey(i) != pluginName)
					continue;
				
				PluginInfo plugin = (PluginInfo) pluginFunctions.GetByIndex(i);
				for (int j = 0; j < plugin.Functions.Length; j++)
				{
					if (plugin.Functions[j].Name == functionName)
						return PluginExpressionFunction.Create(plugin.Functions[j], null);
				}
			}
            return null;
        }
	}
}
