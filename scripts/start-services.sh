#!/usr/bin/env bash
# Starts RabbitMQ and the local PostgreSQL cluster, and creates the adminpanel role and a fresh
# database.
set -euo pipefail
rabbitmqctl status >/dev/null 2>&1 || service rabbitmq-server start
until rabbitmqctl status >/dev/null 2>&1; do sleep 1; done
version=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_ctlcluster "$version" main start 2>/dev/null || true
until su postgres -c "pg_isready -q"; do sleep 1; done
su postgres -c "psql -qc \"DO \\\$\\\$BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'adminpanel') THEN CREATE ROLE adminpanel LOGIN PASSWORD 'adminpanel'; END IF; END\\\$\\\$;\""
su postgres -c "dropdb --if-exists adminpanel && createdb -O adminpanel adminpanel"
