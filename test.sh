#!/usr/bin/env bash
# Builds everything, starts the Google map servers stand-in on 127.0.0.1, runs the tests under Mono
# with the settings pointed at this machine, stops the server and exits with the tests' status.
set -e
cd "$(dirname "$0")"
source ./server.sh
dotnet test tests --no-build
