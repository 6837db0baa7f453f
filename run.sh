#!/usr/bin/env bash
# bash run.sh test: builds the solution and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
case "${1:-}" in
  test)
    dotnet build KJACommon.slnx
    dotnet test KJACommon.slnx --no-build
    ;;
  *)
    echo "usage: bash run.sh test" >&2
    exit 2
    ;;
esac
