/*
 * Reads the multiple-dose schedule rows of an inpatient visit key.
 */
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class IPPrescriptionBLL
    {
        // The page prints columns 7, 3 and 5 as one frequency line: time, dose, frequency word.
        public DataTable LoadMultiDosage(long opnKey, string sFilter)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // The time is added to a fixed date so that to_char can print it as 12-hour text, so
            // 18:30 gives 06:30 PM. New columns belong after DoseTime so the printed indexes stay
            // where they are.
            return db.GetDataTable("SELECT M.IMD_ITEMCODE AS ItemCode, M.IMD_SLNO, M.OPN_KEY, M.IMD_DOSE AS Dose, M.IMD_TIME," +
                " M.IMD_FREQUENCY AS Frequency, M.IMC_SLNO, to_char(DATE '2000-01-01' + M.IMD_TIME, 'HH12:MI AM') AS DoseTime" +
                " FROM IPMULTIDOSAGE M WHERE M.OPN_KEY = @opnkey" +
                " ORDER BY M.IMD_ITEMCODE, M.IMD_TIME",
                "opnkey", opnKey);
        }
    }
}
