/*
 * Reads a visit's outpatient prescription lines, their per-dose schedule rows, and the emergency
 * room medications and infusions given under the same visit key. Each method runs one query keyed
 * by opnKey. Prescription lines and dose rows share VSNORDER, which orders both.
 */
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class PrescriptionBLL
    {
        public DataTable LoadPrescription(long opnKey, string sFlag, string sType, string sFilter, string pendingApproval)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // A pendingApproval of 'Y' keeps only lines marked NEEDAPPROVAL = 'Y'; any other
            // value, including null, returns every line. MULTIPLEFREQ is cast to text so it
            // arrives as a string.
            return db.GetDataTable("SELECT P.VSNORDER AS Slno, P.ITEMCODE AS ItemCode, P.EXTERNALMEDICINE AS ExternalMedicine, P.EXTERNALMEDICINECODE AS ExternalMedicineCode," +
                " P.GENERICNAME AS GenericName, P.MEDICINENAME AS MedicineName, P.DOSAGE AS Dosage, P.UOM AS UOM, P.FREQUENCY AS Frequency, P.ROUTE AS Route," +
                " P.PERIOD AS Period, P.PERIODTYPEDESC AS PeriodTypeDesc, P.REMARKS AS Remarks, P.DISCMEDICINE AS DISCMEDICINE," +
                " P.MULTIPLEFREQ::text AS MultipleFreq, P.APPROVAL AS Approval FROM OPPRESCRIPTION P" +
                " WHERE P.OPN_KEY = @opnkey AND (CAST(@pending AS text) <> 'Y' OR P.NEEDAPPROVAL = 'Y') ORDER BY P.VSNORDER",
                "opnkey", opnKey, "pending", pendingApproval);
        }

        public DataTable LoadMultiDosage(long opnKey, string sType, string sFlag, string sFilter)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // Dose rows sort by VSNORDER and then DOSESLNO, so each line's doses come together in
            // dose order.
            return db.GetDataTable("SELECT M.OPMULTIDOSAGE_ID, M.OPN_KEY, M.VSNORDER, M.DOSE, M.PERIOD, M.ITEMCODE AS ItemCode, M.EXTMEDCODE AS ExtMedCode," +
                " M.FREQUENCY, M.PERIODTYPEDESC, M.DOSESLNO, M.EDITUSER, M.EDITTIME, M.INSTRUCTION FROM OPMULTIDOSAGE M" +
                " WHERE M.OPN_KEY = @opnkey ORDER BY M.VSNORDER, M.DOSESLNO",
                "opnkey", opnKey);
        }

        public DataTable LoadERMedications(long opnKey)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // GIVENTIME becomes 12-hour text while EDITTIME stays a timestamp, and a missing
            // doctor leaves OrderedDoc NULL.
            return db.GetDataTable("SELECT E.EDITTIME AS EditTime, E.FULLMEDICINENAME AS FullMedicineName, E.DOSAGE AS Dosage, E.ROUTE AS Route," +
                " D.DO_NAME AS OrderedDoc, E.CHECKEDBY AS CheckedBy, E.GIVENBY AS GivenBy, to_char(E.GIVENTIME, 'DD/MM/YYYY HH12:MI:SS AM') AS GivenTime" +
                " FROM ERMEDICATION E LEFT JOIN DOCTOR D ON D.DO_CODE = E.DO_CODE WHERE E.OPN_KEY = @opnkey ORDER BY E.EDITTIME, E.ERMEDICATION_ID",
                "opnkey", opnKey);
        }

        public DataTable LoadERInfusions(long opnKey)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // ORDERDATE is split into a DD/MM/YYYY date and a 12-hour time, so 14:30 gives
            // 02:30:00 PM. The start and end times carry both parts.
            return db.GetDataTable("SELECT to_char(I.ORDERDATE, 'DD/MM/YYYY') AS OrderDate, to_char(I.ORDERDATE, 'HH12:MI:SS AM') AS OrderTime," +
                " I.FLUIDNAME AS FluidName, I.INFTIME AS InfTime, I.ADDITIVES AS Additives, D.DO_NAME AS OrderedDRName," +
                " to_char(I.STARTTIME, 'DD/MM/YYYY HH12:MI:SS AM') AS StartTime, to_char(I.ENDTIME, 'DD/MM/YYYY HH12:MI:SS AM') AS EndTime," +
                " I.GIVENBY AS GivenBy, I.CHECKEDBY AS CheckedBy FROM ERINFUSION I LEFT JOIN DOCTOR D ON D.DO_CODE = I.DO_CODE" +
                " WHERE I.OPN_KEY = @opnkey ORDER BY I.ORDERDATE, I.ERINFUSION_ID",
                "opnkey", opnKey);
        }
    }
}
