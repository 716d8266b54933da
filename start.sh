#!/usr/bin/env bash
# Starts PBox under Mono, with the update-site stand-in; the arguments go on to PBox.exe.
source "$(dirname "$0")/setup.sh"
run=(env LD_PRELOAD="$PRELOAD" mono src/bin/Debug/net48/PBox.exe "$@")
if [ -z "${DISPLAY:-}" ]; then
    run=(xvfb-run -a -s "-screen 0 1024x768x24" "${run[@]}")
fi
"${run[@]}"
