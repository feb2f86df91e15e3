#!/usr/bin/env bash
# Starts the game-server stand-in (unless one already listens on the port), then the example host (commands from standard input).
set -e
cd "$(dirname "$0")"
export GAME_SERVER_PORT="${GAME_SERVER_PORT:-7780}"
export GAME_SERVER_URL="${GAME_SERVER_URL:-http://127.0.0.1:$GAME_SERVER_PORT/}"
dotnet build Game.slnx -v q -nologo >/dev/null
if ! (exec 3<>"/dev/tcp/127.0.0.1/$GAME_SERVER_PORT") 2>/dev/null; then
  dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port "$GAME_SERVER_PORT" &
  SERVER=$!
  trap 'kill $SERVER 2>/dev/null' EXIT
  sleep 1
fi
dotnet example/bin/Debug/net10.0/Example.dll
