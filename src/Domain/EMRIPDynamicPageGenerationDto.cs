/*
 * Holds ten string keys that describe an inpatient dynamic page request, such as patient, IP,
 * visit, doctor and form action. Each key starts as an empty string instead of null.
 */
namespace Cylaza.Mediware.CAS.Domain
{
    public class EMRIPDynamicPageGenerationDto
    {
        public string EdnType { get; set; } = "";
        public string IpNo { get; set; } = "";
        public string OPIP { get; set; } = "";
        public string VisitSlNo { get; set; } = "";
        public string DoctorCode { get; set; } = "";
        public string PtNo { get; set; } = "";
        public string IcnSlno { get; set; } = "";
        public string DFC_SLNO { get; set; } = "";
        public string OpnKey { get; set; } = "";
        public string FormAction { get; set; } = "";
    }
}
