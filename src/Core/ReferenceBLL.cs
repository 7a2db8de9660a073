/*
 * Reads one patient's visit requests, newest first, joined to the DOCTORTO doctor's name (null
 * when no doctor matches). Visit type codes A, R and C are spelled out as Admission, Reference and
 * Consultation, and any other code becomes an empty string.
 */
using System;
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class ReferenceBLL
    {
        public DataTable GetReferenceItems(string patientNo, string doctorCode, DateTime date, string sParam4, string sParam5, string sParam6, string opnKeyOrIpNo)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // An empty doctorCode or opnKeyOrIpNo, or a date equal to DateTime.MinValue, switches
            // that condition off. A real date matches on the calendar day only, so its time part
            // is ignored.
            return db.GetDataTable("SELECT to_char(R.VREQTODATE, 'DD/MM/YYYY') AS VREQTODATE, D.DO_NAME AS DOCTORTONAME, R.MHC_DESC, R.VAPPROVALREQ," +
                " CASE R.VISITTYPECODE WHEN 'A' THEN 'Admission' WHEN 'R' THEN 'Reference' WHEN 'C' THEN 'Consultation' ELSE '' END AS VISITTYPE," +
                " R.VISITREMARKS, R.VISITTYPECODE, R.VREQBYDATE FROM VISITREQUEST R LEFT JOIN DOCTOR D ON D.DO_CODE = R.DOCTORTO" +
                " WHERE R.PT_NO = @ptno AND (CAST(@docode AS text) = '' OR R.DO_CODE = @docode)" +
                " AND (@reqdate = '0001-01-01'::timestamp OR R.VREQBYDATE::date = @reqdate::date)" +
                " AND (CAST(@ipno AS text) = '' OR R.IP_NO = @ipno) ORDER BY R.VREQBYDATE DESC",
                "ptno", patientNo, "docode", doctorCode, "reqdate", date, "ipno", opnKeyOrIpNo);
        }
    }
}
