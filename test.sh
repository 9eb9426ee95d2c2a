#!/usr/bin/env bash
# Starts LMS as start.sh does, on a fresh database, waits until LMS.asmx answers, runs the tests under
# tests/ against it, stops what it started and exits with the tests' status.
set -euo pipefail
cd "$(dirname "$0")"
rm -f .run/test.db
./start.sh .run/test.db &
server=$!
trap 'kill $server 2>/dev/null; wait $server 2>/dev/null || true' EXIT
until curl -sf -o /dev/null http://127.0.0.1:8090/LMS.asmx; do
    kill -0 $server 2>/dev/null || { echo "start.sh stopped before LMS.asmx answered" >&2; exit 1; }
    sleep 1
done
dotnet test tests/LMS.Tests/LMS.Tests.csproj -nologo
