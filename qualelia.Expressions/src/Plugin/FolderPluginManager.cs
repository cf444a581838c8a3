using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using qualelia.Expressions.Functions;

namespace qualelia.Expressions.Plugin
{
	/// <summary>
	/// Loads the IPlugin implementations (public, with a parameterless constructor) of the
	/// assemblies in a folder and creates their functions. A plugin's key is its file name.
	/// </summary>
	public class FolderPluginManager : IPluginManager
	{
		private readonly SortedList plugins = new SortedList();

		/// <summary>
		/// Returns the table FunctionTable.UpdatePluginFunctions takes (key -> PluginInfo). Files
		/// that are no .NET assembly or cannot be loaded are skipped.
		/// </summary>
		public SortedList Load(string folder)
		{
			var infos = new SortedList();
			foreach (string file in Directory.GetFiles(folder, "*.dll"))
			{
				Type[] types;
				try
				{
					types = Assembly.LoadFrom(file).GetTypes();
				}
				catch (ReflectionTypeLoadException ex)
				{
					types = ex.Types;
				}
				catch (Exception)
				{
					continue;
				}
				foreach (Type t in types.Where(t => t != null && t.IsPublic && !t.IsAbstract && typeof(IPlugin).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
				{
					var plugin = (IPlugin)Activator.CreateInstance(t);
					string key = Path.GetFileName(file);
					plugins[key] = plugin;
					infos[key] = new PluginInfo(plugin.Name, plugin.GetFunctions())
					{
						Version = t.Assembly.GetName().Version.ToString(),
						FileSize = (int)new FileInfo(file).Length
					};
				}
			}
			return infos;
		}

		public IExpressionFunction CreateFunction(string pluginName, string functionName)
		{
			var plugin = plugins[pluginName] as IPlugin;
			var info = FunctionTable.PluginFunctions[pluginName] as PluginInfo;
			PluginFunctionInfo function = info?.Functions.FirstOrDefault(f => f.Name == functionName);
			if (plugin == null || function == null)
				return null;
			return PluginExpressionFunction.Create(function, plugin.CreateFunctionObject(functionName));
		}
	}
}
