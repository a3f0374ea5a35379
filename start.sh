#!/usr/bin/env bash
# Builds, starts Azurite and the API stand-in (stubs/services.sh) and runs the app in the Android host; stdin goes to the host.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/AndroidHost/AndroidHost.csproj -c Debug -v q -nologo -clp:NoSummary >&2
# The device folder is HOME; .NET puts MyDocuments (the app's databases) at HOME/Documents when that folder exists.
mkdir -p device/Documents
stubs/services.sh env HOME="$PWD/device" dotnet stubs/AndroidHost/bin/Debug/net10.0/AndroidHost.dll
