#!/usr/bin/env bash
# Builds everything, starts the SQL Server stand-in with the schema loaded (setup.sh), runs the
# tests under Xvfb, and stops the stand-in. Arguments go to dotnet test (for example --filter).
source "$(dirname "$0")/setup.sh"
xvfb-run -a dotnet test tests/Sk1.Tests --no-build "$@"
