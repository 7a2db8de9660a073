#!/bin/bash
# Sets up a fresh database, serves the page and runs the tests against it; exits 0 only when every test passed.
RESET_DB=1
source "$(dirname "$0")/setup.sh"
PAGE_URL="http://127.0.0.1:$PORT/EMR/TeatmentSummaryPrint.aspx" dotnet test "$ROOT/tests/TreatmentSummary.Tests.csproj" -nologo
