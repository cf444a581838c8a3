using qualelia.Client.View;

// Lets the client find the event table plugin.
[assembly: ViewPluginClass(typeof(qualelia.View.EventTable.EventTablePlugin))]
