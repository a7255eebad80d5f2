#!/usr/bin/env bash
# Starts the plug-in the way its host does: builds what is needed, starts the fiscal service stand-in
# in the background, then runs the host stand-in, which reads one command a line from stdin.
set -euo pipefail
cd "$(dirname "$0")/.."

dotnet build stubs/FrontHost -v q --nologo >&2
dotnet build stubs/FiscalService -v q --nologo >&2

export FISCAL_PORT="${FISCAL_PORT:-8085}"
export FISCAL_CLIENT_ID="${FISCAL_CLIENT_ID:-demo-client}"
export FISCAL_CLIENT_SECRET="${FISCAL_CLIENT_SECRET:-demo-secret}"
export FISCAL_REGISTRATION_ID="${FISCAL_REGISTRATION_ID:-REG-1}"
export FISCAL_CASH_REGISTER_ID="${FISCAL_CASH_REGISTER_ID:-1}"

mono stubs/FiscalService/bin/Debug/net48/FiscalService.exe >&2 &
service=$!
trap 'kill $service 2>/dev/null' EXIT
for _ in $(seq 50); do
    (echo > "/dev/tcp/127.0.0.1/$FISCAL_PORT") 2>/dev/null && break
    sleep 0.2
done

export FRONT_ENDPOINT="http://127.0.0.1:$FISCAL_PORT/"
export FRONT_CLIENT_ID="$FISCAL_CLIENT_ID"
export FRONT_CLIENT_SECRET="$FISCAL_CLIENT_SECRET"
export FRONT_REGISTRATION_ID="$FISCAL_REGISTRATION_ID"
export FRONT_CASH_REGISTER_ID="$FISCAL_CASH_REGISTER_ID"
mono stubs/FrontHost/bin/Debug/net48/FrontHost.exe
