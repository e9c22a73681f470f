#!/bin/sh
# Builds each device stand-in library with gcc and places it in the folder $1
# under every name that a DllImport of the code uses (Mono matches the name exactly).
set -e
src=$(cd "$(dirname "$0")" && pwd)
out=$1
mkdir -p "$out"
lib() {
	c=$1; shift
	gcc -shared -fPIC -O2 -o "$out/$1" "$src/$c"
	first=$1; shift
	for name in "$@"; do cp "$out/$first" "$out/$name"; done
}
lib coredll.c coredll.dll Coredll.dll coredll.Dll
lib iphlpapi.c Iphlpapi.dll
lib cellcore.c Cellcore.dll
lib btdrt.c Btdrt.dll
