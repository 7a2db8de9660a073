/*
 * Serves the dialysis screens with four independent reads: a visit's dialysis prescriptions, the
 * master list of dialysis types, a patient's comorbidity codes and the master comorbidity list.
 * The last two share CBC_CODE, so the patient's codes can be matched to their descriptions.
 */
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class DialysisBLL
    {
        public DataTable GetPrescriptions(long opnKey, string sFilter, int iType)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // Returns one row per prescription saved under opnKey, in id order, with each viral
            // marker result next to its test date.
            return db.GetDataTable("SELECT P.DPD_STARTDATE, P.DFC_DESC, P.DPN_DRYWEIGHT, P.DTC_CODE, P.DTC_DESC, P.DPN_DURATION, P.PRC_HEPARENMODEL," +
                " P.ACC_DESC, P.ACC_TYPE, P.PRN_DOSAGE, P.PRN_INFUICION, P.PRN_PUMPSPEED, P.PRN_DIALYSATE, P.DPC_HBV, P.DPD_HBV_DATE, P.DPC_HCV, P.DPD_HCV_DATE," +
                " P.DPC_HIV, P.DPD_HIV_DATE, P.DPC_HBSAB, P.DPD_HBSAB_DATE, P.DVC_PATIENTSTATUS, P.PRC_REMARK FROM DIALYSISPRESCRIPTION P" +
                " WHERE P.OPN_KEY = @opnkey ORDER BY P.DIALYSISPRESCRIPTION_ID",
                "opnkey", opnKey);
        }

        public DataTable GetDialysisTypes(string sFilter)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            return db.GetDataTable("SELECT T.DTC_CODE, T.DTC_DESCRIPTION FROM DIALYSISTYPE T ORDER BY T.DTC_CODE");
        }

        public DataTable GetPatientCommorbidities(string patientNo)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // Only the codes come back here; their descriptions come from GetCommorbidities.
            return db.GetDataTable("SELECT C.CBC_CODE FROM PATIENTCOMORBIDITY C WHERE C.PT_NO = @ptno ORDER BY C.CBC_CODE",
                "ptno", patientNo);
        }

        public DataTable GetCommorbidities()
        {
            ClassDbFunctions db = new ClassDbFunctions();
            return db.GetDataTable("SELECT C.CBC_CODE, C.CBC_DESCRIPTION FROM COMORBIDITY C ORDER BY C.CBC_CODE");
        }
    }
}
