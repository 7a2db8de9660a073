/*
 * Lists special care instructions for one inpatient number, optionally limited to one day.
 */
using System;
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class IPSpecialCareInstructionsBLL
    {
        public DataTable GetSpecialCareInstructions(string ipNo, DateTime date)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // DateTime.MinValue skips the day filter, and the recording user's name is NULL when
            // no profile matches.
            return db.GetDataTable("SELECT S.SCD_DATE, S.SCC_INSTRUCTION, U.US_NAME AS UserName" +
                " FROM IPSPECIALCARE S LEFT JOIN USERPROFILE U ON U.US_CODE = S.US_CODE" +
                " WHERE S.IP_NO = @ipno AND (@sdate = '0001-01-01'::timestamp OR S.SCD_DATE::date = @sdate::date) ORDER BY S.SCD_DATE",
                "ipno", ipNo, "sdate", date);
        }
    }
}
