#!/usr/bin/env bash
# Starts the REST backend stand-in (stubs/Backend) in the background, unless it already runs; log in $TORBENIX_RUN/backend/server.log.
set -euo pipefail
cd "$(dirname "$0")/../.."
export TORBENIX_RUN=${TORBENIX_RUN:-$PWD/.data/run}
url=${TORBENIX_BACKEND_URL:-http://127.0.0.1:5080}
mkdir -p "$TORBENIX_RUN/backend"
pidfile=$TORBENIX_RUN/backend/server.pid
if [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; then
	echo "backend already running (pid $(cat "$pidfile")) on $url"
	exit 0
fi
dotnet build -v q -nologo stubs/Backend >/dev/null
nohup dotnet stubs/Backend/bin/Debug/net10.0/Backend.dll >>"$TORBENIX_RUN/backend/server.log" 2>&1 &
echo $! >"$pidfile"
for _ in $(seq 100); do
	if curl -s -o /dev/null "$url"; then
		echo "backend on $url (pid $(cat "$pidfile")); outbox: $TORBENIX_RUN/backend/outbox.txt"
		exit 0
	fi
	sleep 0.1
done
echo "backend did not start; see $TORBENIX_RUN/backend/server.log" >&2
exit 1
