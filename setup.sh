#!/usr/bin/env bash
# Sourced by start.sh and test.sh: installs what PBox needs on a fresh Debian machine (as root),
# builds PBox, builds the serial-cable stand-in and starts the update-site stand-in (stubs/) with
# its certificate in the machine's trust store.
set -euo pipefail
cd "$(dirname "${BASH_SOURCE[0]}")"
packages="mono-complete xvfb xauth x11-utils ca-certificates-mono openssl gcc python3"
if ! dpkg -s $packages >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $packages >/dev/null
fi
dotnet build src/PBox.csproj -nologo -v q
mkdir -p stubs/bin
gcc -shared -fPIC -o stubs/bin/libioctl_shim.so stubs/ioctl_shim.c -ldl
PRELOAD=$PWD/stubs/bin/libioctl_shim.so
export MONO_IOMAP=all
certificate=/var/lib/pbox-update-site/localhost.crt
rm -f stubs/bin/update_site.log  # an earlier start's 'ready' must not end the wait below
python3 stubs/update_site.py src/bin/Debug/net48 stubs/bin/site "$(dirname $certificate)" > stubs/bin/update_site.log 2>&1 &
site_pid=$!
trap 'kill $site_pid' EXIT
until grep -qs ready stubs/bin/update_site.log; do
    kill -0 $site_pid 2>/dev/null || { cat stubs/bin/update_site.log; exit 1; }
    sleep 0.2
done
if ! cmp -s $certificate /usr/local/share/ca-certificates/pbox-localhost.crt; then
    # Mono's store keeps the certificates it was given; an older one for localhost would stand in the way.
    for cer in /etc/mono/certstore/certs/Trust/*.cer; do
        if openssl x509 -inform der -in "$cer" -noout -subject | grep -q '= localhost$'; then rm "$cer"; fi
    done
    cp $certificate /usr/local/share/ca-certificates/pbox-localhost.crt
    update-ca-certificates >/dev/null
fi
