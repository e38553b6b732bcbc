#!/usr/bin/env bash
# Starts Lorrenix with the stand-in servers (stubs/Servers) on 127.0.0.1: builds both, starts the
# stand-in on a free port (5080 if free), points every base address at it, runs the program and
# stops the stand-in when the program ends. Where there is no display: xvfb-run -a ./start.sh
set -euo pipefail
cd "$(dirname "$0")"

dotnet build stubs/Servers/Servers.csproj -nologo -v q
dotnet build Lorrenix.Desktop/Lorrenix.Desktop.csproj -nologo -v q

# The program keeps its data under the user's config folder (.NET gives an empty path, i.e. the
# current folder, when that folder does not exist yet).
mkdir -p "${XDG_CONFIG_HOME:-$HOME/.config}"

port_in_use() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
PORT=${LORRENIX_STUB_PORT:-5080}
while port_in_use "$PORT"; do PORT=$((PORT + 1)); done
BASE="http://127.0.0.1:$PORT"

dotnet run --no-build --project stubs/Servers/Servers.csproj -- --urls "$BASE" &
STUB_PID=$!
trap 'kill "$STUB_PID" 2>/dev/null || true; wait "$STUB_PID" 2>/dev/null || true' EXIT
trap 'exit 130' INT TERM

for _ in $(seq 1 150); do
    port_in_use "$PORT" && break
    kill -0 "$STUB_PID" 2>/dev/null || { echo "stand-in server did not start" >&2; exit 1; }
    sleep 0.2
done

export LORRENIX_LICENSE_SERVER_URL="$BASE"
export LORRENIX_GOOGLE_OAUTH_URL="$BASE/google-oauth"
export LORRENIX_GOOGLE_CALENDAR_URL="$BASE/google-calendar"
export LORRENIX_STS_BASE_URL="$BASE/sts"
export LORRENIX_FES_BASE_URL="$BASE/fes"
export LORRENIX_MODEL_BASE_URL="$BASE/models"

echo "Stand-in servers on $BASE"
dotnet run --no-build --project Lorrenix.Desktop/Lorrenix.Desktop.csproj -- "$@"
