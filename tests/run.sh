#!/bin/bash
# The README's test command: builds everything and runs the tests on Mono under Xvfb, German locale.
set -e
cd "$(dirname "$0")/.."
export LANG=de_DE MONO_IOMAP=all ODBCINI="$PWD/example/odbc.ini"
xvfb-run -a dotnet test Backend.sln
