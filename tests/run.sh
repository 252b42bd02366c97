#!/usr/bin/env bash
# Builds the whole solution, starts the Planow and Pregare stand-in servers on 127.0.0.1, runs the
# tests against them and stops the servers again. Run from the project root: bash tests/run.sh
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build ZalriTraCockpit.sln
work=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null || true; rm -rf "$work"' EXIT
dotnet stubs/PlanowServer/bin/Debug/net10.0/PlanowServer.dll 5731 > "$work/planow.log" 2>&1 &
dotnet stubs/PregareServer/bin/Debug/net10.0/PregareServer.dll 5732 > "$work/pregare.log" 2>&1 &
for port in 5731 5732; do
    for i in $(seq 100); do
        (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break
        sleep 0.2
    done
done
export PLANOW_URL=http://127.0.0.1:5731 PREGARE_URL=http://127.0.0.1:5732
# The tests keep their cockpit.json and downloads in a folder of their own.
export XDG_CONFIG_HOME="$work/config" XDG_DATA_HOME="$work/data"
dotnet test ZalriTraCockpit.sln --no-build
