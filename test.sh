#!/usr/bin/env bash
# Builds the native stand-ins and everything in ZentaDex.sln, then runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
cmake -S stubs/native -B stubs/native/build >/dev/null
cmake --build stubs/native/build -j2 >/dev/null
export LD_LIBRARY_PATH="$PWD/stubs/native/build/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
dotnet test ZentaDex.sln
