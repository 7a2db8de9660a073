/*
 * Reads an inpatient visit's medicine requests and its prescription approval rows, both keyed by
 * the visit key passed as text.
 */
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class IPMedicineRequestBLL
    {
        public DataTable GetMedicineRequest(string opnKey, string sFilter, bool bShowAll)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // NULLIF turns an empty opnKey into NULL, which matches no row, and text that is not a
            // whole number makes the bigint cast throw. Period type codes D, W, M and T become
            // words, and any other code gives a NULL description.
            return db.GetDataTable("SELECT M.IMC_DOSAGE AS Dosage, M.IMC_REQDATE AS Reqdate, D.DO_NAME AS docname, U.US_NAME AS username," +
                " M.IMC_STATUS, M.ADV_STATUS, M.IMC_GENERICNAME AS GenericName, M.IMC_MEDICINENAME AS MedicineName, M.IMC_MULTIPLEFREQ AS MultipleFreq," +
                " M.IMC_ITEMCODE AS ItemCode, M.IMC_FREQUENCY AS Frequency, M.IMC_ROUTE AS Route, M.IMC_PERIODTYPE AS PeriodType, M.IMC_PERIOD AS Period," +
                " CASE M.IMC_PERIODTYPE WHEN 'D' THEN 'Days' WHEN 'W' THEN 'Weeks' WHEN 'M' THEN 'Months' WHEN 'T' THEN 'Till Discharge' END AS PeriodTypeDesc," +
                " M.IMC_REMARKS AS Remarks" +
                " FROM IPMEDICINEREQUEST M LEFT JOIN DOCTOR D ON D.DO_CODE = M.DO_CODE LEFT JOIN USERPROFILE U ON U.US_CODE = M.US_CODE" +
                " WHERE M.OPN_KEY = NULLIF(@opnkey, '')::bigint" +
                " ORDER BY M.IMC_REQDATE, M.IMC_SLNO",
                "opnkey", opnKey);
        }

        public DataTable GetApprovedPrescriptions(string opnKey)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // Uses the same key handling as GetMedicineRequest; rows follow APR_SLNO.
            return db.GetDataTable("SELECT A.NEWOREDIT_ITEM, A.DO_CODE, A.EDT_DATE, A.APR_DOSAGE AS Dosage, A.APPROVE, A.APR_GENERICNAME AS GenericName," +
                " A.APR_MEDICINENAME AS MedicineName, A.APR_FREQUENCY AS Frequency, A.APR_ROUTE AS Route, A.APR_PERIOD AS Period, A.APR_REMARKS AS Remarks, A.ADV_STATUS" +
                " FROM IPPRESCRIPTIONAPPROVAL A" +
                " WHERE A.OPN_KEY = NULLIF(@opnkey, '')::bigint" +
                " ORDER BY A.APR_SLNO",
                "opnkey", opnKey);
        }
    }
}
