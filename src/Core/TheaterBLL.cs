/*
 * Reads the surgery requests of an inpatient or patient, joined to the requesting doctor's name,
 * and reads whether theatre assessment is switched on hospital-wide.
 */
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class TheaterBLL
    {
        public DataTable GetMasterData(string ipNo, string patientNo, string sReqNo, string sStatus, string sHoCode)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // Only the request number, surgery name and code, doctor, date, remarks, request
            // status and assessment status come from the tables. Every other column is a NULL or
            // empty-string placeholder, so the DataTable still carries the full set of column
            // names. An empty ipNo or patientNo drops that filter, and with both empty every
            // request is returned, ordered by request number.
            return db.GetDataTable("SELECT S.SRC_REQNO AS ReqNo, S.SRC_SURGERYNAME AS SurgeryName, S.SRC_SURGERYCODE AS SurgeryCode," +
                " NULL AS SurgeryType, NULL AS SurgeryTypeCode, S.DO_CODE AS DoctorCode, D.DO_NAME AS DoctorName, NULL AS Priority, NULL AS AnsType," +
                " S.SRC_SURGERYDATE AS SurgeryDate, NULL AS AnsTypeCode, S.SRC_REMARKS AS Remarks, '' AS Saved, '' AS Removed, NULL AS RQ_STATUS," +
                " S.SRC_REQUESTSTATUS AS RequestStatus, NULL AS WoundLevel, NULL AS PaymentType, NULL AS SurgeryDuration, NULL AS SurgeryCptCode," +
                " S.SRC_ASSESSMENTSTATUS AS Assessmentstatus, NULL AS SRC_ASSESSTATUS, NULL AS SurgeryAliasName, NULL AS Reschedule, NULL AS Medical," +
                " NULL AS Surgical, NULL AS Obs, NULL AS AdmsnOthers, NULL AS AdmsnOthersDetails, NULL AS SRC_ACCOMODATIONTYPE, NULL AS Site, NULL AS Side," +
                " NULL AS SurgicalAssistant, NULL AS IsolationRoom, NULL AS PreAnaesthesiaApp, NULL AS BloodRequired, NULL AS NoofUnits, NULL AS Type," +
                " NULL AS BloodInvestigation, NULL AS SignificantMedical, NULL AS SS_CODE" +
                " FROM SURGERYREQUEST S LEFT JOIN DOCTOR D ON D.DO_CODE = S.DO_CODE" +
                " WHERE (@ipno = '' OR S.IP_NO = @ipno) AND (@ptno = '' OR S.PT_NO = @ptno)" +
                " ORDER BY S.SRC_REQNO",
                "ipno", ipNo, "ptno", patientNo);
        }

        public string GetAssessmentEnabled()
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // Reads the settings row with the lowest HS_ID; when there is no row at all, the
            // method answers "N".
            DataTable dt = db.GetDataTable("SELECT THEATREASSESSMENT FROM HOSPITALSETTINGS ORDER BY HS_ID LIMIT 1");
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0]["THEATREASSESSMENT"].ToString();
            }
            return "N";
        }
    }
}
