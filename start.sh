#!/usr/bin/env bash
# Serves LMS at http://127.0.0.1:8090/LMS.asmx until stopped, then stops what it started.
# Installs what is missing, builds, starts the SQL Server stand-in (stubs/SqlServer) on 127.0.0.1:1433 with the
# database file (made from src/WS_LMS/App_Data/LMS.sql when it does not exist yet), fastcgi-mono-server4 on
# 127.0.0.1:9000 and nginx in front of it.
# Usage: ./start.sh [database file]      (default .run/lms.db)
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
database=$(realpath -m "${1:-.run/lms.db}")
mkdir -p .run

packages=(mono-complete mono-fastcgi-server4 nginx-light libgdiplus)
if ! dpkg -s "${packages[@]}" >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends "${packages[@]}"
fi

dotnet build src/WS_LMS.csproj -c Release -nologo -v quiet "-clp:ErrorsOnly;NoSummary"
dotnet build stubs/SqlServer/SqlServer.csproj -c Release -nologo -v quiet "-clp:ErrorsOnly;NoSummary"

pids=()
stop() {
    trap - EXIT INT TERM
    kill "${pids[@]}" 2>/dev/null || true
    wait 2>/dev/null || true
}
trap 'stop; exit 0' INT TERM
trap stop EXIT

dotnet stubs/SqlServer/bin/Release/net10.0/SqlServer.dll "$database" src/WS_LMS/App_Data/LMS.sql 1433 &
pids+=($!)
until (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; do
    kill -0 "${pids[0]}" || exit 1
    sleep 0.2
done
(cd .run && exec fastcgi-mono-server4 /applications=/:"$root/src/WS_LMS" /socket=tcp:127.0.0.1:9000) &
pids+=($!)
nginx -p "$root/" -c host/nginx.conf &
pids+=($!)

echo "LMS is served at http://127.0.0.1:8090/LMS.asmx"
wait -n
