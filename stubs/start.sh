#!/usr/bin/env bash
# The start command: the server stand-in (stubs/Server) in the background, then the phone
# stand-in (stubs/Host) running the app against it; commands are read from standard input.
set -euo pipefail
cd "$(dirname "$0")/.."
export COMMON_SERVER_URL="${COMMON_SERVER_URL:-http://127.0.0.1:5080}"
dotnet build stubs/Server/Server.csproj -v q -nologo >/dev/null
dotnet build stubs/Host/Host.csproj -v q -nologo >/dev/null
dotnet run --project stubs/Server --no-build -- --urls "$COMMON_SERVER_URL" >"${TMPDIR:-/tmp}/common-server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for _ in $(seq 1 50); do
  curl -s -o /dev/null "$COMMON_SERVER_URL/" && break
  sleep 0.2
done
dotnet run --project stubs/Host --no-build
