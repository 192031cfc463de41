#!/usr/bin/env bash
# Builds the site, creates its database when missing and serves it on http://127.0.0.1:8080 until Ctrl-C.
set -e
cd "$(dirname "$0")"
dotnet build src/Task1API.csproj
[ -f src/App_Data/Task1Database.sqlite ] || sqlite3 src/App_Data/Task1Database.sqlite < src/App_Data/schema.sql
mkdir -p nginx/temp
trap exit INT TERM
trap 'kill $(jobs -p) 2>/dev/null' EXIT
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD/nginx/" -c nginx.conf &
wait
