#!/bin/sh
# Stand-in for the DWG-to-PDF converter named by the AnyDwg_Path setting (no served package reads DWG):
# takes "/InFile <a.dwg> /OutFile <b.pdf>" and writes a one-page PDF that names the drawing.
while [ $# -gt 0 ]; do
  case "$1" in /InFile) in="$2"; shift ;; /OutFile) out="$2"; shift ;; esac
  shift
done
[ -n "$in" ] && [ -n "$out" ] || { echo "usage: anydwg.sh /InFile a.dwg /OutFile b.pdf" >&2; exit 2; }
dir=$(mktemp -d)
name=$(basename "$out" .pdf)
printf 'DWG drawing: %s\n' "$(basename "$in")" > "$dir/$name.txt"
soffice -env:UserInstallation=file:///tmp/edoc_soffice --headless --convert-to pdf --outdir "$dir" "$dir/$name.txt" >/dev/null 2>&1
mv "$dir/$name.pdf" "$out"
rm -rf "$dir"
