#!/usr/bin/env bash
# Part of the incident server stand-in: the program uploads by https to www.incidents.example, so
# the stand-in needs a certificate for that name. This makes one once (stubs/incident.pfx, which
# IncidentServer.exe loads, and stubs/incident.crt) and has Mono's TLS trust it for the user who
# runs it.
set -euo pipefail
cd "$(dirname "$0")"
if [ ! -f incident.pfx ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -keyout incident.key -out incident.crt -days 3650 -subj /CN=www.incidents.example -addext subjectAltName=DNS:www.incidents.example -addext basicConstraints=critical,CA:FALSE
    # Mono reads only the older PKCS#12 ciphers.
    openssl pkcs12 -export -in incident.crt -inkey incident.key -out incident.pfx -passout pass: -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
fi
# Mono's TLS reads this user's trusted certificates as PEM files named by subject hash, numbered
# from .0 when several share a name. Adding the file alone leaves every other trusted certificate
# as it was (cert-sync would drop all those not in the file it is given); another checkout's
# certificate for the same name keeps its number.
Trust=~/.config/.mono/new-certs/Trust
mkdir -p "$Trust"
Hash=$(openssl x509 -in incident.crt -noout -subject_hash)
N=0
while [ -f "$Trust/$Hash.$N" ] && ! cmp -s incident.crt "$Trust/$Hash.$N"; do N=$((N + 1)); done
cp incident.crt "$Trust/$Hash.$N"
