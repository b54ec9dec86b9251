#!/bin/sh
# Installs what the build and the tests need, starts PostgreSQL with the test database,
# builds everything and runs the tests.
set -e
cd "$(dirname "$0")"

SUDO=""
[ "$(id -u)" -ne 0 ] && SUDO=sudo

missing=""
for pkg in mono-complete mono-fastcgi-server4 nginx postgresql; do
	dpkg -s "$pkg" >/dev/null 2>&1 || missing="$missing $pkg"
done
if [ -n "$missing" ]; then
	$SUDO apt-get update
	$SUDO env DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

. ./scripts/database.sh
start_database

dotnet build Telerik.Cms.csproj
dotnet test tests/Tests.csproj "$@"
