#!/bin/sh
# Builds ZenlaNex and its tests, then runs the tests under Xvfb against the pack server stand-in
# (stubs/packserver.py on 127.0.0.1, reached through http_proxy) and a fresh registry folder.
set -e
cd "$(dirname "$0")"
xbuild /nologo /verbosity:quiet tests/ZenlaNex.Tests.csproj
PORT=${PACKSERVER_PORT:-8631}
export MONO_REGISTRY_PATH="$(mktemp -d)"
python3 stubs/packserver.py "$PORT" 2>/dev/null & server=$!
trap 'kill $server; rm -rf "$MONO_REGISTRY_PATH"' EXIT
sleep 1
http_proxy=http://127.0.0.1:$PORT timeout 600 xvfb-run -a nunit-console -nologo tests/bin/Debug/ZenlaNex.Tests.dll
