#!/usr/bin/env bash
# Installs (where missing) and starts the stand-in servers on 127.0.0.1 that the app talks to: prosody (XMPP), the PBX, azurite (blob storage) and the REST backend.
# Data, logs and pids: $TORBENIX_RUN (default <repo>/.data/run).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
export TORBENIX_RUN="${TORBENIX_RUN:-$(cd "$here/.." && pwd)/.data/run}"
if ! command -v prosody >/dev/null; then
	apt-get update -qq >/dev/null
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq prosody >/dev/null
fi
bash "$here/prosody/start.sh"
bash "$here/Pbx/start.sh"
bash "$here/azurite/start.sh"
bash "$here/Backend/start.sh"
