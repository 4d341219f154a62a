#!/usr/bin/env bash
# Builds everything that is in the build and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
dotnet test ZentaDex.sln
