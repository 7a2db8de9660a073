/*
 * Lists a patient's observation notes with the doctor's name, for printing.
 */
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class ObservationNotesBLL
    {
        public DataTable LoadObservationNotesForPrint(string ptNo, string visitNo, string sParam3)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // OND_TIME is replaced by its 12-hour text form under the same column name. An empty
            // visitNo returns notes from every visit.
            return db.GetDataTable("SELECT to_char(N.OND_TIME, 'DD/MM/YYYY HH12:MI:SS AM') AS OND_TIME, D.DO_NAME AS DOC_NAME, N.ONC_OBSERNOTES" +
                " FROM OBSERVATIONNOTES N LEFT JOIN DOCTOR D ON D.DO_CODE = N.DO_CODE" +
                " WHERE N.PT_NO = @ptno AND (CAST(@visitno AS text) = '' OR N.VISITNO = @visitno) ORDER BY N.OND_TIME, N.OBSERVATIONNOTES_ID",
                "ptno", ptNo, "visitno", visitNo);
        }
    }
}
