// The files use 015's cytaRio.Shared names without their using.
global using cytaRio.Shared;
