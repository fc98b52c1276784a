#!/usr/bin/env bash
# Builds the solution and runs every test under Mono. Usage: ./test.sh [extra xunit.console arguments]
set -eo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build SageVELNENIX.slnx -nologo -v q
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
mono "$runner" tests/bin/Debug/net48/Tests.dll -noappdomain "$@"
