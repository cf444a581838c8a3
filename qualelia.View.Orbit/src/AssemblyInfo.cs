// The plugin entry the client looks for (the part's AssemblyInfo is missing).
using qualelia.Client.View;
using qualelia.View.Orbit;

[assembly: ViewPluginClass(typeof(OrbitViewPlugin))]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("qualelia.Tests")]
