#!/bin/bash
# The README's test command: builds everything and runs the tests on Mono under Xvfb, German locale.
set -e
cd "$(dirname "$0")/.."
export LANG=de_DE MONO_IOMAP=all ODBCINI="$PWD/example/odbc.ini"
dotnet restore Backend.sln -v q
# the DSN ODBCTest stands on a PostgreSQL server of its own
bash example/postgres.sh
# Selenium runs Debian's chromium and chromedriver through its own selenium-manager, offline
export SE_OFFLINE=true SE_MANAGER_PATH=$(ls -d ~/.nuget/packages/selenium.webdriver/*/runtimes/linux-$(uname -m | sed 's/x86_64/x64/;s/aarch64/arm64/')/native/selenium-manager | tail -1)
chmod +x "$SE_MANAGER_PATH"
xvfb-run -a dotnet test Backend.sln
