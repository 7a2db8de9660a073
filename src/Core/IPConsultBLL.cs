/*
 * Loads an inpatient consultation record for one visit key into an IPConsultDto.
 */
using System;
using System.Data;
using Cylaza.Mediware.CAS.Domain;

namespace Cylaza.Mediware.CAS.Core
{
    public class IPConsultBLL
    {
        public IPConsultDto GetIPConsultation(long opnKey)
        {
            IPConsultDto ipConsult = new IPConsultDto();
            ClassDbFunctions db = new ClassDbFunctions();
            DataTable dt = db.GetDataTable("SELECT C.DO_CODE, C.VSD_DATE, C.PT_NO, C.OPN_KEY, C.VSD_SLNO, C.IPOTHRDIAGNOSIS, C.IPOTHRADVICE, C.IPOTHRINVESTIGATION" +
                " FROM IPCONSULTATION C WHERE C.OPN_KEY = @opnkey", "opnkey", opnKey);
            // With no row, the DTO comes back with its default values. With several rows, only the
            // first one the database returns is used.
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                ipConsult.DoctorCode = dr["DO_CODE"].ToString();
                // A NULL VSD_DATE or OPN_KEY makes the Convert call throw, while the ToString
                // fields turn NULL into an empty string.
                ipConsult.VisitDate = Convert.ToDateTime(dr["VSD_DATE"]);
                ipConsult.PatientNo = dr["PT_NO"].ToString();
                ipConsult.OpnKey = Convert.ToInt64(dr["OPN_KEY"]);
                ipConsult.VisitSlNo = dr["VSD_SLNO"].ToString();
                ipConsult.IPOthrDiagnosis = dr["IPOTHRDIAGNOSIS"].ToString();
                ipConsult.IPOthrAdvice = dr["IPOTHRADVICE"].ToString();
                ipConsult.IPOthrInvestigation = dr["IPOTHRINVESTIGATION"].ToString();
            }
            return ipConsult;
        }
    }
}
