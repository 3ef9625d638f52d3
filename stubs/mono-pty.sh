#!/bin/bash
# Stand-in fix for Debian's Mono 6.8, which fails to set RTS/DTR on a pseudo-terminal such as the
# one stubs/adapter.py opens: runs its arguments with a copy of Mono's config in which that call
# (MonoPosixHelper's set_signal) only checks that the port is a terminal.
set -euo pipefail
config=$(mktemp)
sed '/<dllmap dll="MonoPosixHelper"/i <dllmap dll="MonoPosixHelper" os="!windows"><dllentry dll="libc.so.6" name="set_signal" target="isatty"/></dllmap>' /etc/mono/config > "$config"
MONO_CONFIG=$config exec "$@"
