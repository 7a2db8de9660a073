#!/bin/bash
# Serves the treatment-summary page at http://127.0.0.1:$PORT/EMR/TeatmentSummaryPrint.aspx (PORT defaults to 8080) until stopped.
source "$(dirname "$0")/setup.sh"
echo "Serving http://127.0.0.1:$PORT/EMR/TeatmentSummaryPrint.aspx (Ctrl+C stops it)"
wait
