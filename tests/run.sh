#!/usr/bin/env bash
# Installs what is missing, builds everything, and runs the tests under Xvfb with Mono against the stand-in service.
set -e
cd "$(dirname "$0")/.."
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb
fi
dotnet build example/Example.csproj
dotnet build tests/StockControl.Tests.csproj
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
export SEARCH_URL="http://127.0.0.1:$port/" SEARCH_LOG="$(mktemp)"
python3 stubs/search_service.py "$port" secret > "$SEARCH_LOG" &
trap 'kill $!' EXIT
sleep 1
xvfb-run -a mono "$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
    tests/bin/Debug/net48/StockControl.Tests.dll -parallel none
