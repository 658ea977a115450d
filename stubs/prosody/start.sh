#!/usr/bin/env bash
# Stand-in server start: runs prosody (Debian package) with stubs/prosody/prosody.cfg.lua in the background and waits
# for c2s on 127.0.0.1:5222. Idempotent: does nothing when it already runs. Data, pid and logs: $TORBENIX_RUN/prosody.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
export TORBENIX_RUN="${TORBENIX_RUN:-$(cd "$here/../.." && pwd)/.data/run}"
dir="$TORBENIX_RUN/prosody"
mkdir -p "$dir/certs"
touch "$dir/groups.txt"
cfg="$here/prosody.cfg.lua"
if ! command -v prosody >/dev/null; then
	echo "prosody is not installed (apt-get install -y prosody)" >&2
	exit 1
fi
up() { (exec 3<>/dev/tcp/127.0.0.1/5222) 2>/dev/null; }
if [ -f "$dir/prosody.pid" ] && kill -0 "$(cat "$dir/prosody.pid")" 2>/dev/null && up; then
	exit 0
fi
if up; then
	echo "127.0.0.1:5222 is taken by another process (not the prosody of $dir)" >&2
	exit 1
fi
setsid nohup prosody --config "$cfg" -F >>"$dir/prosody.out" 2>&1 &
for _ in $(seq 1 100); do
	if up; then exit 0; fi
	sleep 0.1
done
echo "prosody did not open 127.0.0.1:5222; see $dir/prosody.out and $dir/prosody.err" >&2
exit 1
