#!/bin/bash
# Setup of the stand-ins (see README.md): installs the Debian packages that building, running
# and testing WDS-Client need, starts PostgreSQL, loads the stand-in WDS data server
# (stubs/wds_schema.sql) into the database "wds", registers the ODBC DSNs "wds" and "wds2" for
# the current user, and gives fontconfig the project's alias for "Microsoft Sans Serif".
# Safe to run twice.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"

packages="mono-runtime mono-devel libmono-system-windows-forms4.0-cil libmono-system-data4.0-cil xvfb xauth
          unixodbc odbc-postgresql fonts-liberation postgresql gcc"
if ! dpkg -s $packages >/dev/null 2>&1; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y $packages
fi

install -m 644 "$here/fonts.conf" /etc/fonts/conf.d/99-wdsclient-sans.conf
fc-cache >/dev/null 2>&1 || true

version="$(ls /usr/lib/postgresql | sort -n | tail -1)"
pg_lsclusters -h | grep -q "^$version main" || pg_createcluster "$version" main
pg_ctlcluster "$version" main start >/dev/null 2>&1 || pg_ctlcluster "$version" main status >/dev/null
port="$(pg_lsclusters -h | awk -v v="$version" '$1 == v && $2 == "main" { print $3 }')"

as_postgres() { (cd / && su postgres -c "psql -p $port -v ON_ERROR_STOP=1 -q $*"); }
as_postgres "-tc \"SELECT 1 FROM pg_roles WHERE rolname = 'wds'\"" | grep -q 1 ||
	as_postgres "-c \"CREATE ROLE wds LOGIN PASSWORD 'wds'\""
as_postgres "-tc \"SELECT 1 FROM pg_database WHERE datname = 'wds'\"" | grep -q 1 ||
	as_postgres "-c \"CREATE DATABASE wds OWNER wds ENCODING 'UTF8' TEMPLATE template0\""
PGPASSWORD=wds psql -h localhost -p "$port" -U wds -d wds -v ON_ERROR_STOP=1 -q -f "$here/wds_schema.sql"

for dsn in wds wds2; do
	python3 - "$HOME/.odbc.ini" "$dsn" "$port" <<'PY'
import configparser, sys
path, dsn, port = sys.argv[1:]
ini = configparser.ConfigParser()
ini.optionxform = str
ini.read(path)
ini[dsn] = {'Driver': 'PostgreSQL Unicode', 'Servername': 'localhost', 'Port': port,
            'Database': 'wds', 'Username': 'wds', 'Password': 'wds'}
with open(path, 'w') as f:
    ini.write(f)
PY
done

# Mono keeps HKCU\Software\ODBC\ODBC.INI\ODBC Data Sources in this file.
registry="$HOME/.mono/registry/CurrentUser/software/odbc/odbc.ini/odbc data sources"
mkdir -p "$registry"
cat > "$registry/values.xml" <<'XML'
<values><value name="wds" type="string">PostgreSQL Unicode</value><value name="wds2" type="string">PostgreSQL Unicode</value></values>
XML
