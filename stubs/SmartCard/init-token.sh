#!/bin/sh
# Stand-in set-up for the smart card: a SoftHSM2 token (Debian softhsm2) in folder DIR, with its own
# softhsm2.conf; the SO PIN is the vendor's default (CryptoAPI.DEFAULT_SOPIN). Prints the SOFTHSM2_CONF to use;
# a folder that has one already is kept as it is.
# Usage: init-token.sh DIR [LABEL] [PIN]
set -e
mkdir -p "$1/tokens"
dir=$(cd "$1" && pwd)
if [ ! -f "$dir/softhsm2.conf" ]; then
    printf 'directories.tokendir = %s/tokens\nobjectstore.backend = file\nlog.level = ERROR\n' "$dir" > "$dir/softhsm2.conf"
    SOFTHSM2_CONF="$dir/softhsm2.conf" softhsm2-util --init-token --free --label "${2:-Keyvora}" --so-pin entersafe --pin "${3:-12345678}" >/dev/null
fi
echo "$dir/softhsm2.conf"
