#!/usr/bin/env bash
# Builds the program and runs every test under Mono; ends with "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -o bin/ptyshim.so stubs/serial/ptyshim.c -ldl || exit 1
export LD_PRELOAD="$PWD/bin/ptyshim.so"
log=$(mktemp)
xvfb-run -a dotnet test tests/Tests.csproj --blame-hang-timeout 180s 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
line=$(grep -E 'Failed: +[0-9]+, Passed: +[0-9]+' "$log" | tail -1)
passed=$(echo "$line" | sed -E 's/.*Passed: +([0-9]+).*/\1/')
failed=$(echo "$line" | sed -E 's/.*Failed: +([0-9]+).*/\1/')
echo "${passed:-0} passed, ${failed:-0} failed"
[ "${passed:-0}" -gt 0 ] || exit 1
exit "$rc"
