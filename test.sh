#!/usr/bin/env bash
# Builds the solution and runs every test (xunit console runner under mono and Xvfb).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build RalneLio.sln
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/bin/Debug/net48/RalneLio.Tests.dll
