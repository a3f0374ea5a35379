#!/usr/bin/env bash
# Starts Azurite and the API stand-in on 127.0.0.1 and exports SCIR_API_URL; both stop when the shell exits.
# Source it (. stubs/services.sh) or run it with a command: stubs/services.sh CMD ARGS...
STUBS="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
[ -d "$STUBS/node_modules/azurite" ] || (cd "$STUBS" && npm ci --no-audit --no-fund)
API_DLL="$STUBS/Api/bin/Debug/net10.0/Api.dll"
[ -f "$API_DLL" ] || dotnet build "$STUBS/Api/Api.csproj" -c Debug
scir_up() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
scir_wait() { for _ in $(seq 120); do scir_up "$1" && return 0; kill -0 "$2" 2>/dev/null || break; sleep 0.5; done; echo "services.sh: port $1 does not answer" >&2; return 1; }
SCIR_AZURITE_DIR="$(mktemp -d)"
# Azurite is killed outright: its data is thrown away and its graceful close takes minutes.
trap 'set +e; { kill ${SCIR_API_PID:-}; kill -9 ${SCIR_AZURITE_PID:-}; wait ${SCIR_API_PID:-} ${SCIR_AZURITE_PID:-}; } 2>/dev/null; rm -rf "$SCIR_AZURITE_DIR"' EXIT
trap 'exit 130' INT TERM HUP
# An Azurite already answering on 127.0.0.1:10000 (another run on this machine) is used as it is.
if ! scir_up 10000; then
  "$STUBS/node_modules/.bin/azurite" --silent --location "$SCIR_AZURITE_DIR" --blobHost 127.0.0.1 --queueHost 127.0.0.1 --tableHost 127.0.0.1 --skipApiVersionCheck >/dev/null &
  SCIR_AZURITE_PID=$!
  scir_wait 10000 $SCIR_AZURITE_PID || exit 1
  scir_wait 10002 $SCIR_AZURITE_PID || exit 1
fi
SCIR_API_PORT="$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')"
dotnet "$API_DLL" "$SCIR_API_PORT" &
SCIR_API_PID=$!
# The API listens only once the model blobs are in Azurite.
scir_wait "$SCIR_API_PORT" $SCIR_API_PID || exit 1
export SCIR_API_URL="http://127.0.0.1:$SCIR_API_PORT"
if [ "${BASH_SOURCE[0]}" = "$0" ] && [ $# -gt 0 ]; then "$@"; fi
