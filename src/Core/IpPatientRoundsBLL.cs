/*
 * Reads doctors' rounds notes for an inpatient, joined to the consultation date, the doctor and
 * the user.
 */
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class IpPatientRoundsBLL
    {
        // mode "A": admission notes; mode "S": consultation ('C') and progress ('P') notes with the care plan.
        public DataTable GetRoundsofDoctor(string opnKey, string patientNo, int iRoundNo, string mode, string ipNo, string sFromDate, string sToDate, string sShowAll)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // Any mode other than A or S returns no rows. An empty opnKey drops the key filter,
            // and text that is not a number makes the bigint cast throw. A rounds row repeats once
            // for each consultation row with its key. Rows sort by consultation date, then rounds
            // date, newest first with NULLs last.
            return db.GetDataTable("SELECT R.IRD_ROUNDSDATE, C.VSD_DATE, R.IRC_NOTETYPE, R.IRC_REMARKS, R.IRC_PAIN, R.IRC_SLEEP, R.IRC_MOTION, R.IRC_URINE," +
                " R.IRC_DRAINAGE, R.IRN_DRAINAGEVOL, R.IRC_DRESSING, D.DO_NAME AS DOC_NAME, D.SAC_ALIAS, U.US_NAME AS Username," +
                " R.IRC_DIET, R.IRN_PAINSCORE, R.IRC_NUTRITION, R.IRC_POSTED, R.IRC_DESIRED, R.IRC_CAREPLAN" +
                " FROM IPROUNDS R LEFT JOIN IPCONSULTATION C ON C.OPN_KEY = R.OPN_KEY" +
                " LEFT JOIN DOCTOR D ON D.DO_CODE = R.DO_CODE LEFT JOIN USERPROFILE U ON U.US_CODE = R.US_CODE" +
                " WHERE ((@mode = 'A' AND R.IRC_NOTETYPE = 'A') OR (@mode = 'S' AND R.IRC_NOTETYPE IN ('C', 'P')))" +
                " AND (@ptno = '' OR R.PT_NO = @ptno) AND (@ipno = '' OR R.IP_NO = @ipno)" +
                " AND (@opnkey = '' OR R.OPN_KEY = NULLIF(@opnkey, '')::bigint)" +
                " ORDER BY C.VSD_DATE DESC NULLS LAST, R.IRD_ROUNDSDATE DESC NULLS LAST, R.IRD_SLNO DESC",
                "mode", mode, "ptno", patientNo, "ipno", ipNo, "opnkey", opnKey);
        }
    }
}
