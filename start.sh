#!/usr/bin/env bash
# Starts the app: the backend stand-in (stubs/Backend) in the background, then the launcher
# (stubs/AndroidHost), which starts MainActivity as Android does and reads typed commands.
# Arguments go to the launcher (e.g. --extra Action=MobileAppMessagePage). "quit" or Ctrl+D ends both.
set -euo pipefail
cd "$(dirname "$0")"
port="${SEAFARER_BACKEND_PORT:-5080}"
export SEAFARER_API="${SEAFARER_API:-http://127.0.0.1:$port/}"

dotnet build stubs/Backend/Backend.csproj -nologo -v q -clp:NoSummary
dotnet build stubs/AndroidHost/AndroidHost/AndroidHost.csproj -nologo -v q -clp:NoSummary

dotnet stubs/Backend/bin/Debug/net10.0/Backend.dll --port "$port" &
backend=$!
trap 'kill "$backend" 2>/dev/null' EXIT
for _ in $(seq 100); do
    (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
    kill -0 "$backend" 2>/dev/null || exit 1
    sleep 0.2
done

dotnet stubs/AndroidHost/AndroidHost/bin/Debug/net10.0/AndroidHost.dll "$@"
