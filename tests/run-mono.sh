#!/usr/bin/env bash
# Builds the net48 tests of pc_notification and IxraVan and runs them under Mono with the xunit
# console runner (needs mono-complete). Exits non-zero when the build or a test fails.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dotnet build "$here/IxraVan.Tests/IxraVan.Tests.csproj" --nologo -v q
packages="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')"
mono "${packages%/}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    "$here/IxraVan.Tests/bin/Debug/net48/IxraVan.Tests.dll"
