#!/usr/bin/env bash
# Starts the server stand-in on a free loopback port, then the game's host pointed at it.
# The host reads commands on standard input (tap NAME-OR-PATH, frames N, wait SECONDS, show, quit).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build host/host.csproj -nologo -v q -clp:NoSummary >&2
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q -clp:NoSummary >&2
exec 3< <(exec dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll 0)
server=$!
trap 'kill $server 2>/dev/null' EXIT
read -r origin <&3
GAME_SERVER="$origin" dotnet host/bin/Debug/net10.0/host.dll
