#!/bin/sh
# Starts the client (builds it first when it is not built yet); inside Xvfb when no display is set.
cd "$(dirname "$0")"
[ -f bin/qualeliaClient.exe ] || dotnet build qualelia.slnx -nologo -v q -clp:ErrorsOnly || exit 1
export MONO_IOMAP=all
if [ -z "$DISPLAY" ]; then exec xvfb-run -a -s "-screen 0 1280x1024x24" mono bin/qualeliaClient.exe "$@"; fi
exec mono bin/qualeliaClient.exe "$@"
