/*
 * Holds one inpatient consultation: doctor, patient, visit date and serial, a numeric OpnKey, and
 * three free-text fields. Every string starts empty, and an unset VisitDate stays
 * DateTime.MinValue.
 */
using System;

namespace Cylaza.Mediware.CAS.Domain
{
    public class IPConsultDto
    {
        public string DoctorCode { get; set; } = "";
        public DateTime VisitDate { get; set; }
        public string PatientNo { get; set; } = "";
        public long OpnKey { get; set; }
        public string VisitSlNo { get; set; } = "";
        public string IPOthrDiagnosis { get; set; } = "";
        public string IPOthrAdvice { get; set; } = "";
        public string IPOthrInvestigation { get; set; } = "";
    }
}
