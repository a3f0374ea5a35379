#!/usr/bin/env bash
# Restores, builds and runs all tests; starts the servers the tests need and stops them.
set -euo pipefail
cd "$(dirname "$0")"
bash stubs/Syncfusion/install-fonts.sh
dotnet restore SciR.sln
dotnet build SciR.sln --no-restore -c Debug
. stubs/services.sh
dotnet test SciR.sln --no-build -c Debug
