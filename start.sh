#!/usr/bin/env bash
# Builds and starts the program under xvfb-run with what it needs from stubs/: the serial shim,
# the controller stand-in on COM7 (its log in controller.log), the block editor stand-in in Mono's
# registry store, and the file manager and media player stand-ins on PATH. Typed commands are read
# from standard input (see README.md). Runs in the current folder, the program's working directory.
# SCENE=GUIExample (or GUIExample20131112, GraphSample, UIList3Example) starts an example scene.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dotnet build "$here/TaskEditor.csproj" -v q -nologo >&2
gcc -shared -fPIC -O2 -o "$here/bin/ptyshim.so" "$here/stubs/serial/ptyshim.c" -ldl

registry=/etc/mono/registry/LocalMachine/software/microsoft/windows/currentversion/uninstall/edu.media.mit.scratch2editor
if mkdir -p "$registry" 2>/dev/null; then
  printf '<values><value name="DisplayIcon" type="string">%s</value></values>\n' "$here/stubs/editor/editor" > "$registry/values.xml"
fi
export PATH="$here/stubs/host:$PATH"

python3 "$here/stubs/serial/controller.py" --dir "$PWD" --name COM7 --log "$PWD/controller.log" &
controller=$!
trap 'kill $controller 2>/dev/null || true' EXIT
sleep 0.5
# On a display of its own (xvfb-run), unless one is given: the file dialogs show there.
if [ -n "${DISPLAY:-}" ]; then
  LD_PRELOAD="$here/bin/ptyshim.so" mono "$here/bin/Debug/net48/TaskEditor.exe" "$@"
else
  LD_PRELOAD="$here/bin/ptyshim.so" xvfb-run -a mono "$here/bin/Debug/net48/TaskEditor.exe" "$@"
fi
