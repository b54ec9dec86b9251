# Starts the local PostgreSQL cluster and creates the role and the databases of the site and the tests.
# Sourced by test.sh and start.sh; the names match the connection strings of site/web.config and tests/.
DB_USER=${DB_USER:-sitefinity}
DB_PASSWORD=${DB_PASSWORD:-sitefinity}

start_database() {
	version=$(ls /usr/lib/postgresql | sort -n | tail -1)
	if ! pg_lsclusters -h | grep -q online; then
		pg_lsclusters -h | grep -q "^$version main" || $SUDO pg_createcluster "$version" main
		$SUDO pg_ctlcluster "$version" main start
	fi
	psql_admin -tc "SELECT 1 FROM pg_roles WHERE rolname='$DB_USER'" | grep -q 1 ||
		psql_admin -c "CREATE ROLE $DB_USER LOGIN PASSWORD '$DB_PASSWORD'"
	for db in sitefinity sitefinity_test; do
		psql_admin -tc "SELECT 1 FROM pg_database WHERE datname='$db'" | grep -q 1 ||
			psql_admin -c "CREATE DATABASE $db OWNER $DB_USER"
	done
}

psql_admin() {
	if [ "$(id -u)" -eq 0 ]; then
		runuser -u postgres -- psql -q "$@"
	else
		sudo -u postgres psql -q "$@"
	fi
}
