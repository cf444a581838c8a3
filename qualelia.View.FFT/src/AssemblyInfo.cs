using qualelia.Client.View;

// Lets the client find the FFT and cycle views of this assembly.
[assembly: ViewPluginClass(typeof(qualelia.View.FFT.ViewPlugin))]
