#!/usr/bin/env bash
# Stand-in web host: stops the nginx and fastcgi-mono-server4 that start.sh started for the site folder.
# Usage: stubs/host/stop.sh [site folder, default build/site]
cd "$(dirname "$0")/../.."
run=$(realpath -m "${1:-build/site}")/.run
for pid in "$run/nginx.pid" "$run/fastcgi.pid"; do
	[ -f "$pid" ] && kill "$(cat "$pid")" 2> /dev/null
	rm -f "$pid"
done
exit 0
