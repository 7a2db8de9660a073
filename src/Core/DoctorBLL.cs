/*
 * Looks up doctors' codes and names in the DOCTOR table, either by a condition the caller builds
 * or by a single doctor code.
 */
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class DoctorBLL
    {
        // whereClause is the page's own SQL fragment on alias A, e.g. "A.DO_CODE = '...'".
        public DataTable GetDatatable(string whereClause, string sOrderBy, string sUserCode, string sHoCode)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // whereClause is appended as SQL text right after WHERE, so it must be a non-empty
            // condition on alias A.
            return db.GetDataTable("SELECT A.DO_CODE, A.DO_NAME AS DocName, A.SAC_ALIAS AS SalutAlias FROM DOCTOR A WHERE " + whereClause);
        }

        public DataTable GetUserWiseDoctors(string userCode, string doctorCode, string sHoCode)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // Matches on doctorCode alone; a null code is sent as an empty string.
            return db.GetDataTable("SELECT A.DO_CODE, A.DO_NAME AS DocName FROM DOCTOR A WHERE A.DO_CODE = @docode", "docode", doctorCode);
        }
    }
}
