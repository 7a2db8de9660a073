/*
 * Returns a patient's most recent vital sign readings, at most count rows, in oldest-first order.
 */
using System;
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class VitalsBLL
    {
        public DataTable RetrieveByVisitDate(string patientNo, int count, DateTime visitDate, string visitNo, string multiVitals)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // The inner query keeps the newest count rows and the outer query sorts them
            // ascending, so five readings with count 3 give the third, fourth and fifth in time
            // order. A visitDate equal to DateTime.MinValue, or an empty visitNo, drops that
            // filter.
            return db.GetDataTable("SELECT * FROM (SELECT V.ENT_DATE, V.TEMPERATURE, V.PULSE, V.RESPIRATION, V.SBP, V.DBP, V.WEIGHT, V.HEIGHT, V.BMI, V.BSA," +
                " V.HR, V.HEADC, V.BIRTHWEIGHT, V.WAISTC, V.HIPC, V.MIDARMC, V.HEADNECKC, V.SPO2, V.CRT, V.BGLEVEL, V.PAINSCORE, V.EWS FROM VITALS V" +
                " WHERE V.PT_NO = @ptno AND (@visitdate = '0001-01-01'::timestamp OR V.ENT_DATE::date = @visitdate::date)" +
                " AND (CAST(@visitno AS text) = '' OR V.VISITNO = @visitno) ORDER BY V.ENT_DATE DESC LIMIT @count) L ORDER BY L.ENT_DATE",
                "ptno", patientNo, "visitdate", visitDate, "visitno", visitNo, "count", count);
        }
    }
}
