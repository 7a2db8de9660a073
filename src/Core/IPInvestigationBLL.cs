/*
 * Lists inpatient procedure requests with the ordering doctor's and user's names, newest request
 * first.
 */
using System;
using System.Data;
using Cylaza.Mediware.CAS.Domain;

namespace Cylaza.Mediware.CAS.Core
{
    public class IPInvestigationBLL
    {
        public DataTable LoadInvestigations(long opnKey, InvestigationDto.InvestigationType type, string ipNo, string fromDate, string toDate, string doCode)
        {
            DateTime dFrom;
            DateTime dTo;
            // A date that DateTime.TryParse cannot read under the current culture, including null
            // or empty, becomes DateTime.MinValue, which the query treats as no bound on that
            // side.
            if (!DateTime.TryParse(fromDate, out dFrom))
            {
                dFrom = DateTime.MinValue;
            }
            if (!DateTime.TryParse(toDate, out dTo))
            {
                dTo = DateTime.MinValue;
            }
            ClassDbFunctions db = new ClassDbFunctions();
            // At least one of opnKey or ipNo must be given, otherwise no rows come back. Both
            // dates compare whole days inclusively, so a from date and a to date on the same day
            // return that day's requests.
            return db.GetDataTable("SELECT D.DO_NAME AS DocName, U.US_NAME AS UserName, P.PROCNAME," +
                " to_char(P.PROCD_REQDATE, 'DD/MM/YYYY HH12:MI:SS AM') AS ReqDate, P.ISFUTUREREQUEST AS IsFutureRequest," +
                " to_char(P.PROCD_FUTUREDATE, 'DD/MM/YYYY') AS FutureDate, P.DESCRIPTION AS Description, P.REMARKS AS Remarks, P.PROCD_PRIORITY" +
                " FROM IPPROCEDUREREQUEST P LEFT JOIN DOCTOR D ON D.DO_CODE = P.DO_CODE LEFT JOIN USERPROFILE U ON U.US_CODE = P.US_CODE" +
                " WHERE (@opnkey <> 0 OR @ipno <> '') AND (@opnkey = 0 OR P.OPN_KEY = @opnkey) AND (@ipno = '' OR P.IP_NO = @ipno)" +
                " AND (@fromdate = '0001-01-01'::timestamp OR P.PROCD_REQDATE::date >= @fromdate::date)" +
                " AND (@todate = '0001-01-01'::timestamp OR P.PROCD_REQDATE::date <= @todate::date)" +
                " AND (@docode = '' OR P.DO_CODE = @docode) ORDER BY P.PROCD_REQDATE DESC, P.PROCNAME",
                "opnkey", opnKey, "ipno", ipNo, "fromdate", dFrom, "todate", dTo, "docode", doCode);
        }
    }
}
