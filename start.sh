#!/bin/sh
# Builds ZenlaNex and starts it against the pack server stand-in (stubs/packserver.py on 127.0.0.1,
# reached through http_proxy); the server stops when the window closes.
set -e
cd "$(dirname "$0")"
xbuild /nologo /verbosity:quiet src/ZenlaNex.csproj
PORT=${PACKSERVER_PORT:-8631}
python3 stubs/packserver.py "$PORT" 2>/dev/null & server=$!
trap 'kill $server' EXIT
sleep 1
http_proxy=http://127.0.0.1:$PORT mono src/bin/Debug/ZenlaNex.exe
