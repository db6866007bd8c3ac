#!/usr/bin/env bash
# Starts the site: fastcgi-mono-server4 behind nginx at http://127.0.0.1:PORT/ (default 8080).
# Usage: bash start.sh [web root, default src/EvreTix/WebSite] [port]. Stops with Ctrl-C, or by killing its process group.
root=$(realpath "${1:-$(dirname "$0")/src/EvreTix/WebSite}")
port=${2:-8080}
fcgi=$((port + 1000))
conf=$(mktemp -d)
cat > "$conf/nginx.conf" <<CONF
daemon off;
user root;
pid $conf/nginx.pid;
error_log stderr;
events {}
http {
    access_log off;
    client_body_temp_path $conf;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:$port;
        root $root;
        location / {
            index index.aspx;
            fastcgi_pass 127.0.0.1:$fcgi;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:$fcgi &
nginx -c "$conf/nginx.conf"
