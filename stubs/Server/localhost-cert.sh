#!/usr/bin/env bash
# Makes a self-signed certificate for localhost (for the stand-in web site) in a new temporary
# folder, with a CA bundle that trusts it beside the system's authorities, and prints the
# variables that the site and .NET read. Use: eval "$(bash stubs/Server/localhost-cert.sh)"
set -euo pipefail
dir=$(mktemp -d)
openssl req -x509 -newkey rsa:2048 -nodes -days 7 -subj /CN=localhost \
    -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" \
    -keyout "$dir/localhost.key" -out "$dir/localhost.crt" 2>/dev/null
cat /etc/ssl/certs/ca-certificates.crt "$dir/localhost.crt" > "$dir/bundle.crt" 2>/dev/null || cp "$dir/localhost.crt" "$dir/bundle.crt"
echo "export RACEGAME_CERT=$dir/localhost.crt RACEGAME_KEY=$dir/localhost.key SSL_CERT_FILE=$dir/bundle.crt"
