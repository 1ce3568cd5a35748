#!/bin/sh
# Stand-in for the RAR archiver named by the Rar_Path setting (not to be had here):
# takes "x <archive> <folder>" and extracts the archive (zip or rar) with bsdtar.
[ "$1" = "x" ] || { echo "usage: rar.sh x <archive> <folder>" >&2; exit 2; }
mkdir -p "$3" && exec bsdtar -xf "$2" -C "$3"
