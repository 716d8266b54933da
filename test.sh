#!/usr/bin/env bash
# Installs what is missing, builds PBox and its tests and runs them under Mono and Xvfb, with the
# update-site stand-in; the tests start the device stand-in themselves. Ends with 'N passed, N failed'.
source "$(dirname "$0")/setup.sh"
dotnet build tests/PBox.Tests.csproj -nologo -v q
runner=$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console" -path '*/tools/net48/xunit.console.exe' | head -n 1)
xvfb-run -a -s "-screen 0 1024x768x24" env LD_PRELOAD="$PRELOAD" \
    mono "$runner" tests/bin/Debug/net48/PBox.Tests.dll -noshadow | tee stubs/bin/tests.log || true
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' stubs/bin/tests.log | tail -n 1 | tr -dc '0-9 ')
read -r total errors failed skipped <<< "${summary:-0 1 0 0}"
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$((failed + errors))" -eq 0 ]
