#!/usr/bin/env bash
# STAND-IN for the product's web server: makes a self-signed certificate for localhost that Mono
# trusts (cert-sync), builds the installer zip the worker downloads (the distribution agent
# stand-in, a placeholder installer and .iss), and starts server.py in the background.
# Usage: setup.sh [port]  (default 8443); data in $WEB_STANDIN_DATA (default /tmp/web-standin).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${1:-8443}
data=${WEB_STANDIN_DATA:-/tmp/web-standin}
agent="$here/../DistributionAgent/bin/Debug/net48/AssistDistributionAgent.exe"

[ -f "$data/server.pid" ] && kill "$(cat "$data/server.pid")" 2>/dev/null || true
rm -rf "$data" && mkdir -p "$data/files/installer"
openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj "/O=web stand-in $(date +%s%N)/CN=localhost" -addext subjectAltName=DNS:localhost \
  -keyout "$data/key.pem" -out "$data/cert.pem" 2>/dev/null
cert-sync --user "$data/cert.pem" >/dev/null

[ -f "$agent" ] || dotnet build "$here/../DistributionAgent" >/dev/null
python3 - "$data/files/installer/AssistURSInstaller.zip" "$agent" <<'PY'
import sys, zipfile
with zipfile.ZipFile(sys.argv[1], 'w') as z:
    z.write(sys.argv[2], 'AssistURSInstaller/AssistDistributionAgent.exe')
    z.writestr('AssistURSInstaller/VelraVex.exe', 'installer placeholder')
    z.writestr('Resource/Tools/EvdezaAssistAgent.iss', '[InstallShield Silent]\nVersion=v7.00\nFile=Response File\n')
PY
nohup python3 "$here/server.py" "$data" "$port" > "$data/server.log" 2>&1 &
echo $! > "$data/server.pid"
for i in $(seq 50); do python3 -c "import socket,sys; socket.create_connection(('localhost', $port), 1)" 2>/dev/null && break; sleep 0.2; done
echo "web stand-in: https://localhost:$port (web_server \"localhost:$port\"), posts in $data/posts.jsonl"
