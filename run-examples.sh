#!/usr/bin/env bash
# Runs the README's two examples against the SQL Server stand-in with the schema loaded: the
# licence check that the program starts with, and the date controls on one form under Xvfb
# (saved as date-controls.png).
source "$(dirname "$0")/setup.sh"
mono examples/LicenceCheck/bin/Debug/net48/LicenceCheck.exe || echo "(the licence check refused: exit code $?)"
xvfb-run -a mono examples/DateControls/bin/Debug/net48/DateControls.exe date-controls.png
echo "The date controls' window was drawn into date-controls.png"
