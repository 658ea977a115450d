#!/usr/bin/env bash
# Starts the PBX stand-in in the background (log and pid in $TORBENIX_RUN/pbx) and waits for its port.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
export TORBENIX_RUN="${TORBENIX_RUN:-$(cd "$here/../.." && pwd)/.data/run}"
endpoint="${TORBENIX_PBX:-127.0.0.1:4569}"
host="${endpoint%:*}"; port="${endpoint##*:}"
up() { (exec 3<>"/dev/tcp/$host/$port") 2>/dev/null; }
if up; then echo "pbx: already on $endpoint"; exit 0; fi
mkdir -p "$TORBENIX_RUN/pbx"
dotnet build "$here/Pbx.csproj" -c Release -nologo -v q >"$TORBENIX_RUN/pbx/build.log" 2>&1 \
	|| { cat "$TORBENIX_RUN/pbx/build.log" >&2; exit 1; }
nohup dotnet "$here/bin/Release/net10.0/Pbx.dll" >"$TORBENIX_RUN/pbx/pbx.log" 2>&1 &
echo $! >"$TORBENIX_RUN/pbx/pbx.pid"
for _ in $(seq 1 100); do
	if up; then echo "pbx: on $endpoint (pid $(cat "$TORBENIX_RUN/pbx/pbx.pid"))"; exit 0; fi
	sleep 0.1
done
echo "pbx: did not start, see $TORBENIX_RUN/pbx/pbx.log" >&2
exit 1
