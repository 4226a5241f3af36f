#!/usr/bin/env bash
# Starts or stops the panel service (TorreVik.exe, MxPanelConfigService) here, under mono-service,
# with its stand-ins: the MCU (mcu.py on a pty linked as COM<n> in the service folder, with the
# panel values of PANEL_JSON, default stubs/panel.json), the pty shim (libptyshim.so, preloaded)
# and WMI (the System.Management stand-in, whose baseboard ConfigOptions are BASEBOARD_CONFIG_OPTIONS).
#   bash stubs/service.sh start|stop [SERVICE_FOLDER]   (default: TorreVik's Debug build output)
set -eu
stubs=$(cd "$(dirname "$0")" && pwd)
dir=$(cd "${2:-$stubs/../003_TorreVik/src/bin/Debug/net48}" && pwd)
case "$1" in
start)
  export BASEBOARD_CONFIG_OPTIONS=${BASEBOARD_CONFIG_OPTIONS:-"Board rev 1.0;PANELPC-01 15IN"}
  com=$(sed -n 's/.*"COM": *\([0-9]*\).*/\1/p' "$dir"/SeltaDorProfile/*.json | head -n 1)
  rm -f "$dir/COM$com"
  python3 "$stubs/mcu.py" "$dir/COM$com" "${PANEL_JSON:-$stubs/panel.json}" >>"$dir/mcu.log" 2>&1 &
  echo $! > "$dir/mcu.pid"
  for _ in $(seq 50); do [ -e "$dir/COM$com" ] && break; sleep 0.1; done
  cd "$dir"
  LD_PRELOAD="$dir/libptyshim.so" MONO_IOMAP=all mono-service -d:"$dir" -l:"$dir/service.lock" "$dir/TorreVik.exe"
  # mono-service catches SIGTERM, which runs OnStop, only once OnStart has returned: wait for that.
  for _ in $(seq 300); do
    caught=$(sed -n 's/^SigCgt:\s*//p' "/proc/$(cat "$dir/service.lock" 2>/dev/null)/status" 2>/dev/null || true)
    [ -n "$caught" ] && (( 0x$caught & 0x4000 )) && break
    sleep 0.1
  done
  ;;
stop)
  pid=$(cat "$dir/service.lock")
  kill "$pid"
  for _ in $(seq 100); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
  kill "$(cat "$dir/mcu.pid")" 2>/dev/null || true
  rm -f "$dir/mcu.pid"
  ! kill -0 "$pid" 2>/dev/null && rm -f "$dir/service.lock"
  ;;
esac
