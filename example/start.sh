#!/usr/bin/env bash
# Builds once, starts the stand-in servers (web service, room server, remote) on free 127.0.0.1 ports,
# then runs the game in this terminal (type commands; "quit" or Ctrl+C ends it) and stops the servers on exit.
# Env: DEVICE (default table-demo-01, a fully configured device of the web service data), DATA (default ./.run-data).
# Extra arguments go to the program. Server logs: $DATA/logs; server commands: echo <command> > $DATA/room.in (or remote.in).
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
data="$(mkdir -p "${DATA:-$root/.run-data}" && cd "${DATA:-$root/.run-data}" && pwd)"
mkdir -p "$data/logs"
cd "$root"

for p in example/Example.csproj stubs/Servers/WebService/WebService.csproj stubs/Servers/RoomServer/RoomServer.csproj; do
  dotnet build "$p" -nologo -v q -clp:ErrorsOnly >/dev/null || { dotnet build "$p" -nologo -v q -clp:ErrorsOnly; exit 1; }
done
[ -d stubs/Servers/Remote/node_modules ] || (cd stubs/Servers/Remote && npm ci --silent --no-audit --no-fund)

read -r web room remote < <(python3 -c 'import socket
s=[socket.socket() for _ in range(3)]
[x.bind(("127.0.0.1",0)) for x in s]
print(*[x.getsockname()[1] for x in s])')

pids=()
stop() { for p in "${pids[@]}"; do kill "$p" 2>/dev/null || true; done; wait 2>/dev/null || true; }
trap stop EXIT
trap 'exit 130' INT TERM

# Each server reads its commands from a fifo held open here, so it never sees end of input.
for f in room remote; do rm -f "$data/$f.in"; mkfifo "$data/$f.in"; done
exec 7<>"$data/room.in" 8<>"$data/remote.in"
dotnet stubs/Servers/WebService/bin/Debug/net10.0/WebService.dll "$web" "$data/webservice" </dev/null >"$data/logs/webservice.log" 2>&1 & pids+=($!)
dotnet stubs/Servers/RoomServer/bin/Debug/net10.0/RoomServer.dll "$room" <&7 >"$data/logs/roomserver.log" 2>&1 & pids+=($!)
node stubs/Servers/Remote/remote.js "$remote" <&8 >"$data/logs/remote.log" 2>&1 & pids+=($!)

for port in "$web" "$room" "$remote"; do
  for i in $(seq 100); do (exec 9<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.1; done
  (exec 9<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null || { echo "a server did not start on port $port; see $data/logs" >&2; exit 1; }
done
echo "servers: web service :$web, room server :$room, remote :$remote (logs in $data/logs)"

dotnet example/bin/Debug/net10.0/Example.dll --data "$data" --device "${DEVICE:-table-demo-01}" \
  --web-port "$web" --room-port "$room" --remote-port "$remote" "$@" 7<&- 8<&-
