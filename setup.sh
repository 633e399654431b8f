# Sourced by run-tests.sh and run-examples.sh: installs Mono and Xvfb when they are missing,
# builds the five parts, the examples, the tests and the SQL Server stand-in, and starts the
# stand-in on a fresh Sk1 database with the schema loaded (port 14330, or $SK1_PORT). The stand-in
# stops when the calling script ends.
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
port=${SK1_PORT:-14330}
[ "$port" = 14330 ] || sed -i "s/127.0.0.1,[0-9]*;/127.0.0.1,$port;/" tests/Sk1.Tests/bin/Debug/net48/Sk1.Tests.dll.config
data=$(mktemp -d)
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "$port" "$data" DataAccess/Sk1.sql > "$data/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true; rm -rf "$data"' EXIT
for i in $(seq 1 100); do grep -q listening "$data/server.log" && break; kill -0 $server || { cat "$data/server.log"; exit 1; }; sleep 0.2; done
