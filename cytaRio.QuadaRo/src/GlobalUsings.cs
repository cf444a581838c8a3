// The files use alviTro's cytaRio.Shared names without their using.
global using cytaRio.Shared;
