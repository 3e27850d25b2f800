#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under Mono inside Xvfb (kept from resetting between the
# studio processes the tests start, which could otherwise find no display); prints the names of the failed
# tests and 'N passed, N failed'.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build Studio.slnx -c Debug -nologo -v q
runner=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472)
export MONO_IOMAP=all
set +e
xvfb-run -a -s "-screen 0 1280x900x24 -noreset" mono "$runner/xunit.console.exe" tests/bin/Debug/net48/Tests.dll -noshadow -xml tests/bin/results.xml
rc=$?
set -e
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse('tests/bin/results.xml').getroot().find('assembly')
for t in a.iter('test'):
    if t.get('result') == 'Fail':
        print('Failed:', t.get('name'))
print(f"Tests: {a.get('passed')} passed, {a.get('failed')} failed, {a.get('skipped')} skipped")
PY
exit $rc
