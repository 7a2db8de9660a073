/*
 * Nests an enum with two members, AllInvestigation at 0 and All at 1.
 */
namespace Cylaza.Mediware.CAS.Domain
{
    public class InvestigationDto
    {
        public enum InvestigationType
        {
            AllInvestigation,
            All
        }
    }
}
