/*
 * Reads EMRITEM examination rows in two ways: for one visit key with an optional type, or for a
 * patient with a fixed item type and an optional visit key.
 */
using System.Data;
using Cylaza.Mediware.CAS.Domain;

namespace Cylaza.Mediware.CAS.Core
{
    public class EMRItemBLL
    {
        public DataTable LoadCompExam(long opnKey, string compExamType, string sParam3, string sParam4, string sParam5, string sParam6, int iParam7)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // An empty compExamType returns every type, sorted by type and then by entry id.
            return db.GetDataTable("SELECT E.DESCRIPTION, E.PERIOD, E.PERIODTYPE, E.REMARKS, E.COMPEXAMTYPE, E.EDC_REPKEY FROM EMRITEM E" +
                " WHERE E.OPN_KEY = @opnkey AND (CAST(@type AS text) = '' OR E.COMPEXAMTYPE::text = @type) ORDER BY E.COMPEXAMTYPE, E.EMRITEM_ID",
                "opnkey", opnKey, "type", compExamType);
        }

        public DataTable LoadCompExamByPatientNo(long opnKey, string patientNo, EMRItemDto.EMRItemType itemType)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // The enum is sent as its integer value. An opnKey of 0 returns the patient's rows
            // from all visits, ordered by visit key.
            return db.GetDataTable("SELECT E.DESCRIPTION, E.PERIOD, E.PERIODTYPE, E.REMARKS, E.COMPEXAMTYPE, E.EDC_REPKEY FROM EMRITEM E" +
                " WHERE E.PT_NO = @ptno AND E.COMPEXAMTYPE = @type AND (@opnkey = 0 OR E.OPN_KEY = @opnkey) ORDER BY E.OPN_KEY, E.EMRITEM_ID",
                "ptno", patientNo, "type", (int)itemType, "opnkey", opnKey);
        }
    }
}
