/*
 * Returns inpatient diagnosis codes, with optional patient, visit key and day filters.
 */
using System;
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class IpDiagnosisBLL
    {
        public DataTable LoadDiagnosis(string patientNo, long opnKey, DateTime? date, string sType, string sFilter, string sortOrder)
        {
            // Only the exact string "ASC" sorts ascending; null, "asc" or anything else gives
            // DESC, so only these two words ever reach the SQL.
            string direction = sortOrder == "ASC" ? "ASC" : "DESC";
            ClassDbFunctions db = new ClassDbFunctions();
            // A null date or an opnKey of 0 drops that filter.
            return db.GetDataTable("SELECT D.ICD_LEVEL, D.ICD_TYPE, D.ICD_CODE, D.ICD_DESC FROM IPDIAGNOSIS D" +
                " WHERE (@ptno = '' OR D.PT_NO = @ptno) AND (@opnkey = 0 OR D.OPN_KEY = @opnkey)" +
                " AND (@date = '0001-01-01'::timestamp OR D.ICD_DATE::date = @date::date)" +
                " ORDER BY D.ICD_SLNO " + direction,
                "ptno", patientNo, "opnkey", opnKey, "date", date ?? DateTime.MinValue);
        }
    }
}
