#!/usr/bin/env bash
# Builds the site, starts PostgreSQL if it is not running, creates the role, database and schema if
# missing, starts fastcgi-mono-server4 behind nginx on 127.0.0.1:8080 and the application-server
# stand-in, and waits until the site answers. Running it again restarts the site.
set -e
cd "$(dirname "$0")"
root=$PWD
run=$root/.run
mkdir -p "$run"
dotnet build src -nologo -v q

pg_lsclusters -h | grep -q online || pg_ctlcluster "$(ls /usr/lib/postgresql | tail -1)" main start
sql() { su postgres -c "psql -tAc \"$1\""; }
[ "$(sql "SELECT 1 FROM pg_roles WHERE rolname = 'renraro'")" = 1 ] || sql "CREATE ROLE renraro LOGIN PASSWORD 'renraro'"
[ "$(sql "SELECT 1 FROM pg_database WHERE datname = 'renraro'")" = 1 ] || su postgres -c "createdb -O renraro renraro"
PGPASSWORD=renraro psql -q -h localhost -U renraro -d renraro -v ON_ERROR_STOP=1 -f src/App_Data/schema.sql

for pidfile in "$run"/*.pid; do
	[ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null || true
	rm -f "$pidfile"
done
sleep 1
LD_LIBRARY_PATH=$root/src/bin MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$root/src/" /socket=tcp:127.0.0.1:9000 > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx-master;
error_log $run/nginx-error.log;
events {}
http {
	access_log off;
	client_max_body_size 50m;
	server {
		listen 127.0.0.1:8080;
		root $root/src;
		location / {
			include /etc/nginx/fastcgi_params;
			fastcgi_param PATH_INFO "";
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_pass 127.0.0.1:9000;
		}
	}
}
CONF
nohup nginx -p "$run" -c "$run/nginx.conf" > "$run/nginx.log" 2>&1 &
echo $! > "$run/nginx.pid"
nohup stubs/application-server.sh > "$run/application-server.log" 2>&1 &
echo $! > "$run/application-server.pid"

for i in $(seq 180); do
	code=$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8080/get-version || true)
	if [ "$code" = 401 ] || [ "$code" = 200 ]; then
		echo "Site answers on http://127.0.0.1:8080/"
		exit 0
	fi
	sleep 1
done
echo "The site did not answer; see $run/fastcgi.log" >&2
exit 1
