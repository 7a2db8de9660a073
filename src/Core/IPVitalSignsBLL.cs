/*
 * Returns the recorded vital sign readings of one visit in time order.
 */
using System;
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class IPVitalSignsBLL
    {
        public DataTable GetIPPatientVitals(string visitSlNo, DateTime visitDate, string unused3, string unused4)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // DateTime.MinValue lists every reading of the visit. Any other date keeps only the
            // readings taken on that calendar day, whatever its time part.
            return db.GetDataTable("SELECT V.VTD_DATE, V.SBP, V.DBP, V.PULSE AS Pulse, V.TEMPERATURE AS Temperature, V.RESPIRATION AS Respiration," +
                " V.VTN_WEIGHT, V.VTN_HEIGHT, V.SPO2, V.PCO2, V.CVP, V.ETCO2, V.HCO3, V.PH, V.FHS, V.RBS, V.VTN_HC, V.VTN_APGAR, V.VTN_ABDOMGIRTH," +
                " V.BOWELWASH AS BowelWash FROM IPVITALS V" +
                " WHERE V.VISIT_SLNO = @slno AND (@vdate = '0001-01-01'::timestamp OR V.VTD_DATE::date = @vdate::date) ORDER BY V.VTD_DATE",
                "slno", visitSlNo, "vdate", visitDate);
        }
    }
}
