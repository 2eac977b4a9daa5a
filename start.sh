#!/usr/bin/env bash
# Starts the stand-ins (Azurite, the SQL Server stand-in seeded with sample data, the PullConnect API and
# identity server stand-in), then runs the JalvaVan service in the foreground; Ctrl+C stops it all.
# Ports come from the stand-ins' settings: stubs/SqlServer/appsettings.json, stubs/PullConnectApi/appsettings.json.
set -euo pipefail
cd "$(dirname "$0")"
[ -d stubs/azurite/node_modules ] || npm ci --prefix stubs/azurite
dotnet build Nortavik.PullConnect.JalvaVan.slnx -v q -nologo -clp:'ErrorsOnly;NoSummary'

setting() { node -p "$1" ; }
api_settings="require('./stubs/PullConnectApi/appsettings.json')"
azurite_port=$(setting "new URL(/BlobEndpoint=([^;]+)/.exec($api_settings.BlobStorage.ConnectionString)[1]).port")
api_port=$(setting "new URL($api_settings.Urls).port")
sql_port=$(setting "require('./stubs/SqlServer/appsettings.json').Port")

pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true; wait' EXIT
mkdir -p stubs/azurite/data
stubs/azurite/node_modules/.bin/azurite-blob --blobHost 127.0.0.1 --blobPort "$azurite_port" \
	--location stubs/azurite/data --skipApiVersionCheck --disableTelemetry --silent & pids+=($!)
(cd stubs/SqlServer && exec dotnet run --no-build) & pids+=($!)
(cd stubs/PullConnectApi && exec dotnet run --no-build) & pids+=($!)
for port in "$azurite_port" "$sql_port" "$api_port"; do
	for _ in $(seq 120); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.5; done
done

cd src/Nortavik.PullConnect.JalvaVan.WindowService
dotnet run --no-build
