#!/usr/bin/env bash
# Builds the whole solution and runs every test; the service's tests start Azurite, the SQL Server stand-in
# and the PullConnect API stand-in themselves, on free ports of this machine.
set -euo pipefail
cd "$(dirname "$0")"
[ -d stubs/azurite/node_modules ] || npm ci --prefix stubs/azurite
dotnet build Nortavik.PullConnect.JalvaVan.slnx -v q -nologo -clp:'ErrorsOnly;NoSummary'
dotnet test Nortavik.PullConnect.JalvaVan.slnx --no-build
