using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class UserProfileBLL
    {
        // whereClause is the page's own SQL fragment on alias A, e.g. "A.US_CODE = '...'".
        public DataTable GetDatatable(string whereClause)
        {
            return new ClassDbFunctions().GetDataTable("SELECT A.US_CODE, A.US_NAME AS UserName, A.US_SHORTNAME AS UserShortName FROM USERPROFILE A WHERE " + whereClause);
        }
    }
}
