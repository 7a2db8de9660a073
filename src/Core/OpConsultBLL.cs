/*
 * Loads one outpatient consultation record by visit key into an OpConsultDto, copying each column
 * into the matching property. The SQL formats the disposal time as text, so every field except the
 * visit date is a string.
 */
using System;
using System.Data;
using Cylaza.Mediware.CAS.Domain;

namespace Cylaza.Mediware.CAS.Core
{
    public class OpConsultBLL
    {
        public OpConsultDto GetOpConsultation(long opnKey)
        {
            OpConsultDto opConsult = new OpConsultDto();
            ClassDbFunctions db = new ClassDbFunctions();
            // DISPOSALTIME arrives as 12-hour text, so 14:05 gives 02:05 PM. A NULL time stays
            // NULL here and becomes an empty string below.
            DataTable dt = db.GetDataTable("SELECT O.DO_CODE, O.VISITDATE, O.COMPLAINTS, O.HISTORYOFCOMPLAINTS, O.GENERALEXAM, O.LOCALEXAM," +
                " O.SPECIALCOMMENTS, O.HIDESPLCOMMENT, O.OTHERDIAGNOSIS, O.PASTMEDICALHISTORY, O.OTHERPRESCRIPTIONADVICES, O.OTHERALLERGY," +
                " O.TREATMENTSURGERYOTHERREPORTS, O.TREATMENTSURGERYPLAN, O.TREATMENTSURGERYPROCEDURE, O.TREATMENTSURGERYOBSERVATIONNOTES," +
                " O.TREATMENTSURGERYHANDOUT, O.TREATMENTSURGERYANAESTHESIANOTES, O.DISPOSAL, to_char(O.DISPOSALTIME, 'HH12:MI AM') AS DISPOSALTIME," +
                " O.DISPOSALREMARKS FROM OPCONSULT O WHERE O.OPN_KEY = @opnkey",
                "opnkey", opnKey);
            // With no row, the DTO keeps its defaults; with several rows, only the first one
            // returned is used.
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                // Convert.ToString turns a NULL column into an empty string, so once a row is read
                // no text property is null.
                opConsult.DoctorCode = Convert.ToString(dr["DO_CODE"]);
                // A NULL VISITDATE makes Convert.ToDateTime throw.
                opConsult.VisitDate = Convert.ToDateTime(dr["VISITDATE"]);
                opConsult.Complaints = Convert.ToString(dr["COMPLAINTS"]);
                opConsult.HistoryOfComplaints = Convert.ToString(dr["HISTORYOFCOMPLAINTS"]);
                opConsult.GeneralExam = Convert.ToString(dr["GENERALEXAM"]);
                opConsult.LocalExam = Convert.ToString(dr["LOCALEXAM"]);
                opConsult.SpecialComments = Convert.ToString(dr["SPECIALCOMMENTS"]);
                opConsult.HideSplComment = Convert.ToString(dr["HIDESPLCOMMENT"]);
                opConsult.OtherDiagnosis = Convert.ToString(dr["OTHERDIAGNOSIS"]);
                opConsult.PastMedicalHistory = Convert.ToString(dr["PASTMEDICALHISTORY"]);
                opConsult.OtherPrescriptionAdvices = Convert.ToString(dr["OTHERPRESCRIPTIONADVICES"]);
                opConsult.OtherAllergy = Convert.ToString(dr["OTHERALLERGY"]);
                opConsult.TreatmentSurgeryOtherReports = Convert.ToString(dr["TREATMENTSURGERYOTHERREPORTS"]);
                opConsult.TreatmentSurgeryPlan = Convert.ToString(dr["TREATMENTSURGERYPLAN"]);
                opConsult.TreatmentSurgeryProcedure = Convert.ToString(dr["TREATMENTSURGERYPROCEDURE"]);
                opConsult.TreatmentSurgeryObservationNotes = Convert.ToString(dr["TREATMENTSURGERYOBSERVATIONNOTES"]);
                opConsult.TreatmentSurgeryHandout = Convert.ToString(dr["TREATMENTSURGERYHANDOUT"]);
                opConsult.TreatmentSurgeryAnaesthesiaNotes = Convert.ToString(dr["TREATMENTSURGERYANAESTHESIANOTES"]);
                opConsult.Disposal = Convert.ToString(dr["DISPOSAL"]);
                // This property receives the preformatted text, not a time value.
                opConsult.DisposalTime = Convert.ToString(dr["DISPOSALTIME"]);
                opConsult.DisposalRemarks = Convert.ToString(dr["DISPOSALREMARKS"]);
            }
            return opConsult;
        }
    }
}
