#!/usr/bin/env bash
# Builds everything, starts the Google map servers stand-in on 127.0.0.1 and runs the example under
# Mono: ./example.sh OUTDIR saves the map pictures in OUTDIR and prints the other results.
set -e
cd "$(dirname "$0")"
source ./server.sh
mono example/bin/Debug/net48/example.exe "${1:-maps}"
