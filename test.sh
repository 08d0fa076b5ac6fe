#!/usr/bin/env bash
# Builds everything and runs every test with the xunit console runner under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -v q -nologo
runner="$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48)/xunit.console.exe"
mono --debug "$runner" tests/bin/Debug/net48/Tests.dll -noappdomain -parallel none "$@"
