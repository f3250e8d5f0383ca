#!/usr/bin/env bash
# Stand-in host's start: builds the plug-in, starts MariaDB with the example content (db.sh), lays
# out the site in .run/site (stubs/site, the plug-in's pages in umbraco/WorkFlow, the assemblies in
# bin), starts the mail sink, fastcgi-mono-server4 and nginx on 127.0.0.1:8080, and prints the back
# office's address. "stubs/start.sh stop" stops them all.
set -e
cd "$(dirname "$0")/.."
run=$PWD/.run
site=$run/site
for pid in "$run"/*.pid; do
    [ -f "$pid" ] && kill "$(cat "$pid")" 2>/dev/null || true
done
rm -f "$run"/*.pid
[ "$1" = stop ] && exit 0
while pgrep -f "mariadbd.*$run" >/dev/null; do sleep 0.2; done

dotnet publish src/ExtendedWorkFlow.csproj -nologo -v q -o "$run/publish"
bash stubs/db.sh
rm -rf "$site"
mkdir -p "$site/umbraco/WorkFlow" "$run/mail" "$run/nginx"
cp -r stubs/site/. "$site/"
cp -r "$run/publish" "$site/bin"
cp src/Pages/*.aspx "$site/umbraco/WorkFlow/"

setsid python3 -W ignore stubs/mailsink.py 2525 "$run/mail" < /dev/null > "$run/mail.log" 2>&1 &
echo $! > "$run/mail.pid"
setsid fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9000 < /dev/null > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
cat > "$run/nginx/nginx.conf" <<NGINX
pid $run/nginx.pid;
error_log $run/nginx/error.log;
events {}
http {
    access_log $run/nginx/access.log;
    client_body_temp_path $run/nginx;
    fastcgi_temp_path $run/nginx;
    server {
        listen 127.0.0.1:8080;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
NGINX
nginx -p "$run/nginx" -c "$run/nginx/nginx.conf" < /dev/null > /dev/null 2>&1
for i in $(seq 120); do
    curl -sf -o /dev/null http://127.0.0.1:8080/umbraco/default.aspx && break
    sleep 1
done
echo "Back office: http://127.0.0.1:8080/umbraco/default.aspx"
