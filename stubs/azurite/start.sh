#!/usr/bin/env bash
# Starts azurite (Azure blob storage stand-in, from the npm registry; installed here on first use) on 127.0.0.1:10000; data, log and pid in $TORBENIX_RUN/azurite.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
export TORBENIX_RUN="${TORBENIX_RUN:-$(cd "$here/../.." && pwd)/.data/run}"
port="${TORBENIX_AZURITE_PORT:-10000}"
up() { (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; }
if up; then echo "azurite: already on 127.0.0.1:$port"; exit 0; fi
if [ ! -x "$here/node_modules/.bin/azurite-blob" ]; then
	command -v npm >/dev/null || { apt-get update -qq >/dev/null; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq nodejs npm >/dev/null; }
	(cd "$here" && npm ci --no-audit --no-fund --loglevel=error >/dev/null)
fi
mkdir -p "$TORBENIX_RUN/azurite"
nohup "$here/node_modules/.bin/azurite-blob" --blobHost 127.0.0.1 --blobPort "$port" --disableTelemetry --silent \
	--location "$TORBENIX_RUN/azurite" >"$TORBENIX_RUN/azurite/azurite.log" 2>&1 &
echo $! >"$TORBENIX_RUN/azurite/azurite.pid"
for _ in $(seq 1 100); do
	if up; then echo "azurite: on 127.0.0.1:$port (pid $(cat "$TORBENIX_RUN/azurite/azurite.pid"))"; exit 0; fi
	sleep 0.1
done
echo "azurite: did not start, see $TORBENIX_RUN/azurite/azurite.log" >&2
exit 1
