#!/bin/sh
# Builds every project and runs all tests under Mono (inside Xvfb when no display is set).
# Prints "N passed, N failed" at the end. Extra arguments go to the xunit console runner.
set -e
cd "$(dirname "$0")"
dotnet build qualelia.slnx -nologo -v q -clp:ErrorsOnly
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
run() { if [ -z "$DISPLAY" ]; then xvfb-run -a -s "-screen 0 1280x1024x24" "$@"; else "$@"; fi; }
set +e
# The output is shown as it comes; a run that hangs is stopped after 40 minutes.
{ run timeout -k 30 2400 mono "$runner" bin/tests/qualelia.Tests.dll -parallel none -noshadow -xml bin/test-results.xml "$@" 2>&1; echo $? > bin/test-rc; } | tee bin/test-output.txt
rc=$(cat bin/test-rc)
python3 - <<'PY'
import xml.etree.ElementTree as ET
try:
    a = ET.parse('bin/test-results.xml').getroot().find('assembly')
    print(f"{int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed, {int(a.get('skipped'))} skipped")
except Exception as e:
    print("0 passed, 1 failed")
PY
exit $rc
