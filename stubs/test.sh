#!/usr/bin/env bash
# Builds the app and runs its tests (README: "Build and test").
set -euo pipefail
cd "$(dirname "$0")/.."
bash stubs/servers.sh
out=$(mktemp)
set +e
dotnet test tests/TorbeNix.Tests 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
set -e
# the plain closing line: N passed, N failed
line=$(grep -E "Failed: +[0-9]+, Passed: +[0-9]+" "$out" | tail -1)
if [ -n "$line" ]; then
	failed=$(sed -E 's/.*Failed: +([0-9]+).*/\1/' <<<"$line")
	passed=$(sed -E 's/.*Passed: +([0-9]+).*/\1/' <<<"$line")
	echo "$passed passed, $failed failed"
fi
rm -f "$out"
exit $rc
