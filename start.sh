#!/bin/sh
# Starts the site: builds it, fills site/bin, starts PostgreSQL, fastcgi-mono-server4 and nginx.
#   ./start.sh [port]   serves http://127.0.0.1:<port>/ (8080 unless given)
#   ./start.sh stop     stops the fastcgi server and nginx that it started
# SITE and RUN (environment) name another site folder and state folder than site/ and .run/.
set -e
cd "$(dirname "$0")"
ROOT=$(pwd)
SITE=${SITE:-$ROOT/site}
RUN=${RUN:-$ROOT/.run}
SUDO=""
[ "$(id -u)" -ne 0 ] && SUDO=sudo

stop() {
	[ -f "$RUN/nginx.pid" ] && nginx -p "$RUN" -c "$RUN/nginx.conf" -s stop 2>/dev/null || true
	if [ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null; then
		# its port is free once it has gone
		while kill -0 "$(cat "$RUN/fastcgi.pid")" 2>/dev/null; do sleep 0.2; done
	fi
	rm -f "$RUN/fastcgi.pid"
}

if [ "$1" = "stop" ]; then
	stop
	exit 0
fi
PORT=${1:-8080}
FCGI_PORT=$((PORT + 1000))

. ./scripts/database.sh
start_database

dotnet build Telerik.Cms.csproj
mkdir -p "$SITE/bin" "$RUN/logs"
cp bin/Debug/net48/*.dll "$SITE/bin/"

stop
fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI_PORT \
	/printlog=True /loglevels=Standard > "$RUN/logs/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"

cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/logs/error.log;
events { worker_connections 64; }
http {
	access_log $RUN/logs/access.log;
	client_body_temp_path $RUN/body;
	fastcgi_temp_path $RUN/fastcgi;
	proxy_temp_path $RUN/proxy;
	uwsgi_temp_path $RUN/uwsgi;
	scgi_temp_path $RUN/scgi;
	# IIS hands "/" to the application as its default document, /default.aspx, where the CMS module sends it on to
	# the home page; Mono serves default.aspx for "/" but keeps "/" as the request's raw URL
	map \$request_uri \$cms_request_uri {
		~^/(\?.*)?\$ /default.aspx\$1;
		default \$request_uri;
	}
	server {
		listen 127.0.0.1:$PORT;
		root $SITE;
		location / {
			include /etc/nginx/fastcgi_params;
			fastcgi_param PATH_INFO "";
			fastcgi_param REQUEST_URI \$cms_request_uri;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_pass 127.0.0.1:$FCGI_PORT;
			fastcgi_read_timeout 300;
		}
	}
}
CONF
nginx -p "$RUN" -c "$RUN/nginx.conf"
echo "The site is at http://127.0.0.1:$PORT/ (./start.sh stop stops it)"
