#!/usr/bin/env bash
# Stand-in for an MC1322x board's USB serial line (not the board itself). Run as root; it keeps
# one virtual board line up until stopped (Ctrl-C, or end of input with Ctrl-D):
# - a pseudo-terminal from socat, listed as /dev/ttyUSB0 and openable under the upper-cased
#   name SerialManager uses, /DEV/TTYUSB0;
# - its other side is this terminal: what is typed here is what the board sends, and what the
#   program writes is printed here;
# - a value under HARDWARE\DEVICEMAP\SERIALCOMM in Mono's registry whose name holds "VCP", as
#   a board's USB driver registers it on Windows, so IsNXPBoard accepts the port;
# - libmodemlines.so, built here from modemlines.c, for the program's LD_PRELOAD.
# Stopping it removes what it made.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
registry=/etc/mono/registry/LocalMachine/hardware/devicemap/serialcomm

if [ -e /dev/ttyUSB0 ] || [ -e /DEV/TTYUSB0 ] || [ -e "$registry" ]; then
    echo "/dev/ttyUSB0, /DEV/TTYUSB0 or $registry exists already: not touching it" >&2
    exit 1
fi

gcc -shared -fPIC -O2 -o "$here/libmodemlines.so" "$here/modemlines.c" -ldl

# The topmost registry folder that is not there yet is the one to remove again.
made=$registry
while [ ! -e "$(dirname "$made")" ]; do made=$(dirname "$made"); done

cleanup() {
    rm -f /DEV/TTYUSB0
    rmdir /DEV 2>/dev/null || true
    rm -rf "$made"
    [ -L /dev/ttyUSB0 ] && rm -f /dev/ttyUSB0
    return 0
}
trap cleanup EXIT

mkdir -p /DEV "$registry"
ln -s /dev/ttyUSB0 /DEV/TTYUSB0
cat > "$registry/values.xml" <<'XML'
<values>
<value name="\Device\VCP0" type="string">/DEV/TTYUSB0</value>
</values>
XML

echo "Board line up: /dev/ttyUSB0 (opened as /DEV/TTYUSB0). Start TelteLix with" >&2
echo "  MONO_IOMAP=all LD_PRELOAD=$here/libmodemlines.so mono 001_TelteLix/bin/Debug/net48/TelteLix.exe" >&2
socat PTY,link=/dev/ttyUSB0,raw,echo=0 STDIO
