#!/usr/bin/env bash
# Stand-in for the product's web host. Installs what is missing, builds, assembles the site (the web site and the
# stand-ins' pages) in a folder, creates its database from the schemas and the sample data when it is missing,
# and runs fastcgi-mono-server4 behind nginx on 127.0.0.1.
# Usage: stubs/host/start.sh [port, default 8090] [site folder, default build/site]; stop: stubs/host/stop.sh [site folder]
set -e
cd "$(dirname "$0")/../.."
port=${1:-8090}
site=$(realpath -m "${2:-build/site}")
run=$site/.run
packages="mono-runtime libmono-system-web4.0-cil libmono-system-servicemodel4.0a-cil libmono-sqlite4.0-cil mono-fastcgi-server4 nginx-light sqlite3 curl"
dpkg -s $packages > /dev/null 2>&1 || { apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q $packages; } >&2
dotnet build src/Welririx.Billing.csproj -nologo -v q >&2
bash stubs/host/stop.sh "$site"
mkdir -p "$run" "$site/App_Data"
cp -r src/ConsumerCare/V84/WebSite/. stubs/site/. "$site/"
[ -f "$site/App_Data/Welririx.db" ] || cat src/Billing/Database/Billing.sql stubs/data/Resources.sql stubs/data/SampleData.sql | sqlite3 "$site/App_Data/Welririx.db"
cat > "$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
	access_log off;
	client_body_temp_path $run/body;
	fastcgi_temp_path $run/fastcgi;
	server {
		listen 127.0.0.1:$port;
		location / {
			include /etc/nginx/fastcgi_params;
			fastcgi_param SCRIPT_FILENAME $site\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
			fastcgi_pass 127.0.0.1:$((port + 1000));
		}
	}
}
CONF
setsid fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$((port + 1000)) > "$run/fastcgi.log" 2>&1 < /dev/null &
echo $! > "$run/fastcgi.pid"
nginx -c "$run/nginx.conf" -p "$run" -e "$run/nginx-error.log"
for i in $(seq 90); do curl -sf -o /dev/null "http://127.0.0.1:$port/Default.aspx" && break; sleep 1; done
echo "Launcher: http://127.0.0.1:$port/Default.aspx"
