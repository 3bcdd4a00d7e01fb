#!/bin/bash
# Plays the host for one part: builds, starts the stand-ins on the example's data and runs
# example/<part>.csx with Mono's csharp. Run it under Xvfb: xvfb-run -a bash example/run.sh <part>
set -e
cd "$(dirname "$0")/.."
part=${1:?usage: example/run.sh <part>}
dotnet build Backend.sln -nologo -v q -clp:ErrorsOnly
export LANG=de_DE MONO_IOMAP=all ODBCINI="$PWD/example/odbc.ini" EXAMPLE="$PWD/example"
export STANDIN=http://127.0.0.1:${STANDIN_PORT:-8765}
data=$(mktemp -d)
cp -r example/data/. "$data"
mkdir -p "$HOME/Dalnetia II"
mono stubs/StandIn/bin/Debug/net48/StandIn.exe "${STANDIN_PORT:-8765}" "$data" &
pid=$!
trap 'kill $pid; rm -rf "$data"' EXIT
sleep 2
csharp "example/$part.csx"
