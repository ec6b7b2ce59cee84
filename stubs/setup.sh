#!/usr/bin/env bash
# Machine setup for Minerva's runs and tests (stands in for the real machines' setup): installs the Debian packages,
# makes a local CA and a server certificate for the servers the code calls, points their names at 127.0.0.1,
# compiles the AutoUpdater stand-in, builds stubs/Servers and starts it in the background. Idempotent; run as root.
set -euo pipefail
cd "$(dirname "${BASH_SOURCE[0]}")/.."
root=$(pwd)
hosts="melbetix.com hektor.webuntis.com elia.eus gaur.university.example smtp.gmail.com"

packages="libgtk-3-0 libnotify4 xvfb xdotool fonts-dejavu-core openssl ca-certificates mono-runtime mono-mcs"
missing=""
for p in $packages; do
  dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q "install ok installed" || missing="$missing $p"
done
if [ -n "$missing" ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq --no-install-recommends $missing >/dev/null
fi

certs="$root/stubs/.certs"
# The server certificate names a CRL (served by stubs/Servers over http) because MailKit checks revocation.
if [ ! -s "$certs/server.crt" ] || [ ! -s "$certs/ca.crl" ]; then
  mkdir -p "$certs"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Minerva stand-ins local CA" \
    -keyout "$certs/ca.key" -out "$certs/ca.crt" 2>/dev/null
  : > "$certs/index.txt"
  echo 1000 > "$certs/crlnumber"
  printf '[ca]\ndefault_ca=local\n[local]\ndatabase=%s/index.txt\ncrlnumber=%s/crlnumber\ndefault_md=sha256\ndefault_crl_days=3650\n' \
    "$certs" "$certs" > "$certs/ca.cnf"
  openssl ca -gencrl -config "$certs/ca.cnf" -keyfile "$certs/ca.key" -cert "$certs/ca.crt" 2>/dev/null \
    | openssl crl -outform DER -out "$certs/ca.crl"
  openssl req -newkey rsa:2048 -nodes -subj "/CN=melbetix.com" -keyout "$certs/server.key" -out "$certs/server.csr" 2>/dev/null
  san=$(printf 'DNS:%s,' $hosts)
  printf 'subjectAltName=%s\nbasicConstraints=CA:FALSE\nkeyUsage=digitalSignature,keyEncipherment\nextendedKeyUsage=serverAuth\ncrlDistributionPoints=URI:http://melbetix.com/stubs-ca.crl\n' \
    "${san%,}" > "$certs/server.ext"
  openssl x509 -req -in "$certs/server.csr" -CA "$certs/ca.crt" -CAkey "$certs/ca.key" -CAcreateserial -days 825 \
    -extfile "$certs/server.ext" -out "$certs/server.crt" 2>/dev/null
fi
if ! cmp -s "$certs/ca.crt" /usr/local/share/ca-certificates/minerva-stubs-ca.crt; then
  cp "$certs/ca.crt" /usr/local/share/ca-certificates/minerva-stubs-ca.crt
  update-ca-certificates >/dev/null 2>&1
  # .NET caches downloaded CRLs by issuer name: drop those of an earlier CA of the same name.
  rm -rf "${HOME:-/root}/.dotnet/corefx/cryptography/crls"
fi

grep -qxF "127.0.0.1 $hosts" /etc/hosts || echo "127.0.0.1 $hosts" >> /etc/hosts

# Fonts the web API serves as config data, named by MinervaLib.Config.Fonts.Font (fonts-dejavu-core has no italic face).
fonts="$root/stubs/data/fonts"
dejavu=/usr/share/fonts/truetype/dejavu
mkdir -p "$fonts"
for pair in Text:DejaVuSans BoldText:DejaVuSans-Bold ItalicText:DejaVuSerif Code:DejaVuSansMono SuperboldText:DejaVuSerif-Bold; do
  [ -s "$fonts/${pair%%:*}.ttf" ] || cp "$dejavu/${pair#*:}.ttf" "$fonts/${pair%%:*}.ttf"
done

if [ -f "$root/stubs/AutoUpdater/AutoUpdater.cs" ]; then
  mkdir -p "$root/stubs/AutoUpdater/bin"
  mcs -nologo -out:"$root/stubs/AutoUpdater/bin/AutoUpdater.exe" "$root/stubs/AutoUpdater/AutoUpdater.cs"
fi

run="$root/stubs/.run"
mkdir -p "$run" "$root/stubs/.mail"
dotnet build "$root/stubs/Servers" -nologo -v q > "$run/build.log" 2>&1 || { cat "$run/build.log"; exit 1; }

# Stop the previous instance: the one whose id the server wrote, and any stand-in still holding its ports.
pids=$(cat "$run/servers.pid" 2>/dev/null || true)
pids="$pids $(ss -ltnpH '( sport = :443 or sport = :587 )' 2>/dev/null | grep -o 'pid=[0-9]*' | cut -d= -f2 || true)"
for pid in $(echo $pids | tr ' ' '\n' | sort -u); do
  if tr '\0' ' ' 2>/dev/null < "/proc/$pid/cmdline" | grep -q "stubs/Servers/bin/.*Servers.dll"; then
    kill "$pid"
    for _ in $(seq 50); do [ -e "/proc/$pid" ] || break; sleep 0.1; done
  fi
done
rm -f "$run/servers.pid"

setsid nohup dotnet "$root/stubs/Servers/bin/Debug/net10.0/Servers.dll" > "$run/servers.log" 2>&1 < /dev/null &
for _ in $(seq 120); do
  if [ -s "$run/servers.pid" ] && (exec 3<>/dev/tcp/127.0.0.1/443) 2>/dev/null && (exec 3<>/dev/tcp/127.0.0.1/587) 2>/dev/null; then
    exit 0
  fi
  sleep 0.5
done
echo "stubs/Servers did not answer on 443 and 587; see stubs/.run/servers.log" >&2
tail -20 "$run/servers.log" >&2
exit 1
