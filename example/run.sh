#!/bin/bash
# Plays the host for one part: builds, starts the stand-ins on a copy of the example's data and runs
# example/<part>.csx with Mono's csharp, in that copy, with example/app.config as the host's settings.
# Run it under Xvfb: xvfb-run -a bash example/run.sh <part>
set -e
cd "$(dirname "$0")/.."
part=${1:?usage: example/run.sh <part>}
dotnet build Backend.sln -nologo -v q -clp:ErrorsOnly
export ROOT=$PWD LANG=de_DE MONO_IOMAP=all ODBCINI="$PWD/example/odbc.ini"
export STANDIN=http://127.0.0.1:8765
# the DSN ODBCTest stands on a PostgreSQL server of its own
bash example/postgres.sh
# Selenium runs Debian's chromium and chromedriver through its own selenium-manager, offline
export SE_OFFLINE=true SE_MANAGER_PATH=$(ls -d ~/.nuget/packages/selenium.webdriver/*/runtimes/linux-$(uname -m | sed 's/x86_64/x64/;s/aarch64/arm64/')/native/selenium-manager | tail -1)
chmod +x "$SE_MANAGER_PATH"
work=$(mktemp -d)
cp -r example/data "$work/data"
cp /usr/lib/mono/4.5/csharp.exe "$work/"
cp example/app.config "$work/csharp.exe.config"
mkdir -p "$HOME/Dalnetia II"
mono stubs/StandIn/bin/Debug/net48/StandIn.exe 8765 "$work/data" &
pid=$!
# a real SMTP server for SMTPMail; the mails land in the Maildir $work/mail
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$work/mail" &
smtp=$!
trap 'kill $pid $smtp; rm -rf "$work"' EXIT
sleep 2
cd "$work"
mono csharp.exe "$ROOT/example/$part.csx"
