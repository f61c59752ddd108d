#!/bin/sh
# Builds the RalmetecLib stand-in into libRalmetecLib.so in each folder given (default: this folder).
set -e
here=$(cd "$(dirname "$0")" && pwd)
[ $# -eq 0 ] && set -- "$here"
for out in "$@"; do
	mkdir -p "$out"
	gcc -shared -fPIC -O2 -o "$out/libRalmetecLib.so" "$here/RalmetecLib.c"
done
