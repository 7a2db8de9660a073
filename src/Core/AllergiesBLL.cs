/*
 * Reads up to count allergy rows for one patient, oldest entry first, and turns the one-letter
 * allergy type code into a readable label.
 */
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class AllergiesBLL
    {
        public DataTable RetrieveAsDt(string patientNo, int count, string allergyKind)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // An empty or null allergyKind drops the kind filter. A type code outside E, F, P, S
            // and O gets an empty label, and a count of 0 returns no rows.
            return db.GetDataTable("SELECT A.GENERICNAME, A.MEDICINEITEM, A.ALLERGYTYPE," +
                " CASE A.ALLERGYTYPE WHEN 'E' THEN 'Environmental' WHEN 'F' THEN 'Food' WHEN 'P' THEN 'Pet' WHEN 'S' THEN 'Insect Sting'" +
                " WHEN 'O' THEN 'Others' ELSE '' END AS ALGYTYPE, A.OTHERALLERGY FROM ALLERGY A" +
                " WHERE A.PT_NO = @ptno AND (CAST(@kind AS text) = '' OR A.ALLERGYKIND = @kind) ORDER BY A.ALLERGY_ID LIMIT @count",
                "ptno", patientNo, "kind", allergyKind, "count", count);
        }
    }
}
