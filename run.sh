#!/usr/bin/env bash
# Starts the report server stand-in on 127.0.0.1 and the game pointed at it; commands on standard input.
cd "$(dirname "$0")"
port=${PORT:-8085}
dotnet build stubs/ReportServer -v q -nologo >/dev/null && dotnet build host -v q -nologo >/dev/null || exit 1
dotnet stubs/ReportServer/bin/Debug/net10.0/ReportServer.dll "$port" &
server=$!
trap 'kill $server' EXIT
sleep 1
GAME_URL_BASE="http://127.0.0.1:$port/api05" dotnet host/bin/Debug/net10.0/Host.dll "$@"
