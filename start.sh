#!/usr/bin/env bash
# Builds and starts the program under xvfb-run with what it needs from stubs/.
# Typed commands are read from standard input (see README.md).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dotnet build "$here/TaskEditor.csproj" -v q -nologo >&2
exec xvfb-run -a mono "$here/bin/Debug/net48/TaskEditor.exe" "$@"
