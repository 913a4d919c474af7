#!/usr/bin/env bash
# Starts the stand-in Solrivik server (when it is there) on a free 127.0.0.1 port and the stand-in Outlook with the
# add-in loaded, building first what is out of date.
# Usage: stubs/run-outlook.sh [--account address[=Name]]... [--accounts file]    (no account: you@example.test)
# Every account is a server user with the password "secret". The add-in's primary account is pointed at the server in
# its accounts file (~/.config/SOLRIVIK/Outlook Add-In/ftapiaccounts.xml; in an existing one only the port of a
# 127.0.0.1 server changes). Runs under $DISPLAY, or under xvfb-run when there is none.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
host=$root/stubs/OutlookHost/bin/Debug/net48/OutlookHost.exe
server=$root/stubs/SolrivikServer/bin/Debug/net48/SolrivikServer.exe

# build PROJECT PROGRAM DIR...: when a source under the dirs is newer than the program
build() {
    local project=$1 program=$2
    shift 2
    if [ ! -f "$program" ] || [ -n "$(find "$@" -newer "$program" \( -name '*.cs' -o -name '*.csproj' -o -name '*.resx' \) -not -path '*/obj/*' -print -quit)" ]; then
        dotnet build "$project" -nologo -v q
    fi
}
build "$root/stubs/OutlookHost/OutlookHost.csproj" "$host" "$root/WellaVia" "$root/FenteVik" "$root/stubs"

addresses=()
prev=
for a in "$@"; do
    case $prev in
        --account) addresses+=("${a%%[= ]*}") ;;
        --accounts) while read -r line || [ -n "$line" ]; do case $line in ''|'#'*) ;; *) addresses+=("${line%%[= 	]*}") ;; esac; done < "$a" ;;
    esac
    prev=$a
done
[ ${#addresses[@]} -gt 0 ] || addresses=(you@example.test)

tmp=$(mktemp -d)
pid=
trap '[ -n "$pid" ] && kill $pid 2>/dev/null; rm -rf "$tmp"' EXIT
if [ -f "$root/stubs/SolrivikServer/SolrivikServer.csproj" ]; then
    build "$root/stubs/SolrivikServer/SolrivikServer.csproj" "$server" "$root/stubs/SolrivikServer"
    port=
    for p in $(shuf -i 20000-60000 -n 50); do
        if ! (exec 3<>"/dev/tcp/127.0.0.1/$p") 2>/dev/null; then port=$p; break; fi
    done
    printf '%s secret\n' "${addresses[@]}" > "$tmp/users.txt"
    mono "$server" --port "$port" --users "$tmp/users.txt" > "$tmp/server.log" 2>&1 &
    pid=$!
    for i in $(seq 50); do grep -q "server on" "$tmp/server.log" && break; sleep 0.2; done
    grep -q "server on" "$tmp/server.log" || { cat "$tmp/server.log"; exit 1; }
    url=http://127.0.0.1:$port
    echo "Solrivik stand-in server: $url (users: ${addresses[*]}, password: secret)"

    config="${XDG_CONFIG_HOME:-$HOME/.config}/SOLRIVIK/Outlook Add-In"
    accounts=$config/ftapiaccounts.xml
    mkdir -p "$config"
    if [ -f "$accounts" ] && grep -q '<Server>' "$accounts"; then
        sed -i "s#<Server>http://127\.0\.0\.1:[0-9]*/\?</Server>#<Server>$url</Server>#" "$accounts"
    else
        cat > "$accounts" <<EOF
<?xml version="1.0"?>
<SolrivikAccounts Version="1">
  <SolrivikUserAccounts>
    <SolrivikUserAccount>
      <Server>$url</Server>
      <UserName>${addresses[0]}</UserName>
      <IsPrimary>True</IsPrimary>
      <SavePassword>False</SavePassword>
      <TrySso>False</TrySso>
      <TrySaml>False</TrySaml>
    </SolrivikUserAccount>
  </SolrivikUserAccounts>
</SolrivikAccounts>
EOF
    fi
fi

export MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then
    mono "$host" "$@"
else
    xvfb-run -a -s "-screen 0 1280x1024x24" mono "$host" "$@"
fi
