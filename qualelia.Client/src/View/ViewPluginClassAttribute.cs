/*
 * Assembly-level attribute naming one plugin type. The default of AttributeUsage allows at most
 * one per assembly.
 */
using System;

namespace qualelia.Client.View
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ViewPluginClassAttribute : Attribute
    {
        public ViewPluginClassAttribute(Type pluginType)
        {
            PluginType = pluginType;
        }

        public Type PluginType { get; }
    }
}
