/*
 * Returns the diagnosis codes stored for one outpatient key, grouped by level and then kept in
 * entry order.
 */
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class DiagnosisBLL
    {
        public DataTable LoadDiagnosis(string patientNo, long opnKey, string sType, string sFilter)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // opnKey always filters, while an empty or null patientNo drops the patient check.
            return db.GetDataTable("SELECT D.ICD_LEVEL, D.ICD_TYPE, D.ICD_CODE, D.ICD_DESC FROM OPDIAGNOSIS D" +
                " WHERE D.OPN_KEY = @opnkey AND (@ptno = '' OR D.PT_NO = @ptno) ORDER BY D.ICD_LEVEL, D.ICD_SLNO",
                "opnkey", opnKey, "ptno", patientNo);
        }
    }
}
