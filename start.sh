#!/usr/bin/env bash
# Starts the server stand-in on a free loopback port, then the game's host pointed at it.
# The host reads commands on standard input (tap NAME-OR-PATH, frames N, wait SECONDS, show, quit). An argument names the first scene (e.g. TEST).
set -euo pipefail
cd "$(dirname "$0")"
for project in host/host.csproj stubs/GameServer/GameServer.csproj; do
	log=$(dotnet build "$project" -nologo -v q) || { echo "$log" >&2; exit 1; }
done
# the server's state (its accounts) is kept beside the save folder, so two save folders (two devices) share one server
export GAME_SERVER_STATE="${GAME_SERVER_STATE:-$(dirname "${GAME_DATA_DIR:-$HOME/.catslot}")/.catslot-server.json}"
exec 3< <(exec dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll 0)
server=$!
trap 'kill $server 2>/dev/null' EXIT
read -r origin <&3
GAME_SERVER="$origin" dotnet host/bin/Debug/net10.0/host.dll "$@"
