/*
 * Nests two enums with fixed numeric values: period units Days through Years as 1 to 4, and EMR
 * sections as 1 to 8 with Custom at 10, so no member has the value 9.
 */
namespace Cylaza.Mediware.CAS.Domain
{
    public class EMRItemDto
    {
        public enum PeriodTypes
        {
            Days = 1,
            Weeks = 2,
            Months = 3,
            Years = 4
        }

        public enum EMRItemType
        {
            Complaints = 1,
            HistoryOfComplaints = 2,
            PastMedicalHistory = 3,
            PastSurgicalHistory = 4,
            ReviewOfSystems = 5,
            PhysicalExamination = 6,
            SocialHistory = 7,
            ReportsAndNotes = 8,
            Custom = 10
        }
    }
}
