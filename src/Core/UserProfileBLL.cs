using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class UserProfileBLL
    {
        // whereClause is the page's own SQL fragment on alias A, e.g. "A.US_CODE = '...'".
        public DataTable GetDatatable(string whereClause)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            return db.GetDataTable("SELECT A.US_CODE, A.US_NAME AS UserName, A.US_SHORTNAME AS UserShortName FROM USERPROFILE A WHERE " + whereClause);
        }
    }
}
