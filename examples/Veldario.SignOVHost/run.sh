#!/usr/bin/env bash
# Starts the SignOV self-host with a GOST R 34.10-2001 test certificate: makes the key and certificate with
# OpenSSL's GOST engine, puts the certificate in CurrentUser/My (certmgr), its key in $CSP_KEY_DIR (read by the
# CryptoAPI stand-in, stubs/cryptoapi), writes its thumbprint into the host's .config and runs the host.
# Usage: run.sh [envelope.xml] [port]   (build first: dotnet build examples/Veldario.SignOVHost)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
bin="$here/bin/Debug/net48"
export CSP_KEY_DIR="${CSP_KEY_DIR:-$HOME/.csp-keys}"
mkdir -p "$CSP_KEY_DIR"
tmp="$(mktemp -d)"
openssl genpkey -engine gost -algorithm gost2001 -pkeyopt paramset:A -out "$tmp/key.pem" 2>/dev/null
openssl req -engine gost -new -x509 -key "$tmp/key.pem" -md_gost94 -days 30 -subj "/CN=SignOV test" -outform DER -out "$tmp/cert.cer" 2>/dev/null
thumb="$(openssl x509 -inform DER -in "$tmp/cert.cer" -noout -fingerprint -sha1 | sed 's/.*=//; s/://g')"
mv "$tmp/key.pem" "$CSP_KEY_DIR/$thumb.pem"
certmgr -add -c My "$tmp/cert.cer" >/dev/null
rm -rf "$tmp"
sed -i "s|key=\"SignThumbprint\" value=\"[^\"]*\"|key=\"SignThumbprint\" value=\"$thumb\"|" "$bin/Veldario.SignOVHost.exe.config"
echo "Test certificate $thumb in CurrentUser/My, key in $CSP_KEY_DIR"
MONO_IOMAP=all exec mono "$bin/Veldario.SignOVHost.exe" "$@"
