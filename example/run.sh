#!/usr/bin/env bash
# The start: builds the program (and the modem-lines preload), then runs the Menu and Ski scenes in
# the stand-in player, in the current working directory (settings.cfg, gp.lock). Each line typed is
# one action of the person at the keyboard and mouse (see README).
#   example/run.sh [--devices [--com N]] [program arguments: --gpv3, --autostart N]
# --devices also starts the force plates (and with --com N the P5MP platform): their loads come
# from loads.txt in the working directory, and what they receive goes to devices.log.
set -euo pipefail
repo="$(cd "$(dirname "$0")/.." && pwd)"
devices="" com=""
while [ $# -gt 0 ]; do
  case "$1" in
    --devices) devices=1; shift ;;
    --com) com="--com $2"; shift 2 ;;
    *) break ;;
  esac
done
dotnet build "$repo/example/Start.csproj" -nologo -v q >&2
mkdir -p "$repo/stubs/Devices/bin"
gcc -shared -fPIC -o "$repo/stubs/Devices/bin/modemlines.so" "$repo/stubs/Devices/modemlines.c" -ldl
if [ -n "$devices" ]; then
  dotnet build "$repo/stubs/Devices/Devices.csproj" -nologo -v q >&2
  touch loads.txt && sed -i "/^quit$/d" loads.txt   # the quit left by the last run
  mono "$repo/stubs/Devices/bin/Debug/net48/Devices.exe" --loads loads.txt $com < /dev/null > devices.log 2>&1 &
  trap 'echo quit >> loads.txt; wait' EXIT
  sleep 2
fi
# A pseudo-terminal has no modem lines (the preload answers for them), and Mono's serial read
# timeouts only expire with cooperative thread suspension.
LD_PRELOAD="$repo/stubs/Devices/bin/modemlines.so" MONO_THREADS_SUSPEND=coop \
  mono "$repo/example/bin/Debug/net48/Start.exe" "$@"
