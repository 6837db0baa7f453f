#!/usr/bin/env bash
# bash run.sh test: builds the solution, starts the SQL Server stand-in (stubs/SqlServer) with the
# schema on 127.0.0.1:14331, runs the tests and stops the stand-in.
# bash run.sh example: starts the stand-in with the schema and the example's rows on
# 127.0.0.1:14332, runs the example (examples/KJAHubExample, built) and stops the stand-in.
set -euo pipefail
cd "$(dirname "$0")"

# start_stand_in PORT FILE.sql...: starts the stand-in in the background and waits until it listens.
start_stand_in() {
  local port=$1
  shift
  mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe "$port" "$@" > /dev/null &
  stand_in=$!
  trap 'kill $stand_in 2> /dev/null || true' EXIT
  for _ in $(seq 1 100); do
    (exec 3<> "/dev/tcp/127.0.0.1/$port") 2> /dev/null && return 0
    kill -0 "$stand_in" 2> /dev/null || break
    sleep 0.2
  done
  echo "the SQL Server stand-in did not start on port $port" >&2
  exit 1
}

case "${1:-}" in
  test)
    dotnet build KJACommon.slnx
    start_stand_in 14331 sql/schema.sql
    dotnet test KJACommon.slnx --no-build
    ;;
  example)
    start_stand_in 14332 sql/schema.sql examples/KJAHubExample/rows.sql
    mono examples/KJAHubExample/bin/Debug/net48/KJAHubExample.exe M001 G01
    ;;
  *)
    echo "usage: bash run.sh test|example" >&2
    exit 2
    ;;
esac
