#!/usr/bin/env bash
# Builds the five parts, the SQL Server stand-in and the tests, starts the stand-in on a fresh
# Sk1 database with the schema loaded, runs the tests under Xvfb, and stops the stand-in.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null; then
    sudo=""; [ "$(id -u)" = 0 ] || sudo=sudo
    $sudo apt-get update -qq
    DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -qq mono-complete xvfb >/dev/null
fi
export MONO_IOMAP=all
dotnet build Sk1.slnx
dotnet build stubs/SqlServer/SqlServer.csproj
data=$(mktemp -d)
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14330 "$data" 002_DataAccess/Sk1.sql > "$data/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true; rm -rf "$data"' EXIT
for i in $(seq 1 100); do grep -q listening "$data/server.log" && break; kill -0 $server || { cat "$data/server.log"; exit 1; }; sleep 0.2; done
xvfb-run -a dotnet test tests/Sk1.Tests --no-build "$@"
