/*
 * Holds the text sections of one outpatient consultation, from complaints and examinations through
 * diagnosis, allergy, treatment or surgery notes and disposal, plus the doctor code and visit
 * date. Every string starts empty.
 */
using System;

namespace Cylaza.Mediware.CAS.Domain
{
    public class OpConsultDto
    {
        public string Complaints { get; set; } = "";
        public string HistoryOfComplaints { get; set; } = "";
        public string GeneralExam { get; set; } = "";
        public string LocalExam { get; set; } = "";
        public string SpecialComments { get; set; } = "";
        public string HideSplComment { get; set; } = "";
        public string DoctorCode { get; set; } = "";
        public string OtherDiagnosis { get; set; } = "";
        public string PastMedicalHistory { get; set; } = "";
        /// <summary>
        /// This is the only member that is not a string; left unset, it is DateTime.MinValue.
        /// </summary>
        public DateTime VisitDate { get; set; }
        public string OtherPrescriptionAdvices { get; set; } = "";
        public string OtherAllergy { get; set; } = "";
        public string TreatmentSurgeryOtherReports { get; set; } = "";
        public string TreatmentSurgeryPlan { get; set; } = "";
        public string TreatmentSurgeryProcedure { get; set; } = "";
        public string TreatmentSurgeryObservationNotes { get; set; } = "";
        public string TreatmentSurgeryHandout { get; set; } = "";
        public string TreatmentSurgeryAnaesthesiaNotes { get; set; } = "";
        public string Disposal { get; set; } = "";
        /// <summary>
        /// The disposal time is kept as text, so whatever format it is given in is stored without
        /// parsing.
        /// </summary>
        public string DisposalTime { get; set; } = "";
        public string DisposalRemarks { get; set; } = "";
    }
}
