/*
 * Lists a patient's outpatient discharge records, newest first.
 */
using System.Data;

namespace Cylaza.Mediware.CAS.Core
{
    public class CAObservationBLL
    {
        public DataTable GetDischarge(string ptNo, string visitNo, string doCode)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // An empty visitNo or doCode drops that filter. Rows with no discharge date sort after
            // dated ones, and rows with equal dates put the higher record id first.
            return db.GetDataTable("SELECT C.ODC_DOCODE, C.ODC_DISDATE, C.ODC_DISTYPE, C.ODC_REMARKS FROM OPDISCHARGE C" +
                " WHERE C.PT_NO = @ptno AND (CAST(@visitno AS text) = '' OR C.VISITNO = @visitno)" +
                " AND (CAST(@docode AS text) = '' OR C.ODC_DOCODE = @docode) ORDER BY C.ODC_DISDATE DESC NULLS LAST, C.OPDISCHARGE_ID DESC",
                "ptno", ptNo, "visitno", visitNo, "docode", doCode);
        }
    }
}
