using qualelia.Client.View;
using qualelia.View;

// The client finds the trend graph views through this attribute.
[assembly: ViewPluginClass(typeof(GraphManViewPlugin))]
