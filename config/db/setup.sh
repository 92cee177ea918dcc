#!/usr/bin/env bash
# Creates the suite's PostgreSQL role and database on this machine (localhost:5432, obridor/obridor)
# and loads every schema file that the parts ship beside their code (NNN_*/sql/*.sql, in name order).
# Run as root or as a user that can become postgres; safe to run again.
set -euo pipefail
cd "$(dirname "$0")/../.."
as_pg() { if [ "$(id -un)" = postgres ]; then "$@"; else su postgres -c "$(printf '%q ' "$@")"; fi; }
as_pg psql -v ON_ERROR_STOP=1 -qc "DO \$\$BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname='obridor') THEN CREATE ROLE obridor LOGIN SUPERUSER PASSWORD 'obridor'; END IF; END\$\$;"
as_pg psql -tAc "SELECT 1 FROM pg_database WHERE datname='obridor'" | grep -q 1 || as_pg createdb -O obridor obridor
export PGPASSWORD=obridor
psql -h localhost -U obridor -d obridor -v ON_ERROR_STOP=1 -qc "CREATE EXTENSION IF NOT EXISTS postgis;"
# DataShare queries name the synced tables (datashare.*) without their schema, and a DataShare save
# keeps no schema in its DSN, so the role looks there after public; new tables still land in public.
psql -h localhost -U obridor -d obridor -v ON_ERROR_STOP=1 -qc 'ALTER ROLE obridor SET search_path = "$user", public, datashare;'
for f in $(ls [0-9]*/sql/*.sql 2>/dev/null | sort); do
  psql -h localhost -U obridor -d obridor -v ON_ERROR_STOP=1 -q -f "$f"
done
