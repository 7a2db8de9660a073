/*
 * Lists the investigations ordered in one outpatient visit, optionally for one doctor.
 */
using System.Data;
using Cylaza.Mediware.CAS.Domain;

namespace Cylaza.Mediware.CAS.Core
{
    public class InvestigationBLL
    {
        public DataTable LoadInvestigations(long opnKey, InvestigationDto.InvestigationType type, string doCode, string sFilter)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // The future-request flag is cast to text and the future date is formatted as
            // DD/MM/YYYY, so both arrive as strings; a NULL date stays NULL. Rows keep their entry
            // order.
            return db.GetDataTable("SELECT I.ISFUTUREREQUEST::text AS IsFutureRequest, to_char(I.FUTUREDATE, 'DD/MM/YYYY') AS FutureDate," +
                " I.DESCRIPTION AS Description, I.CPT AS CPT, I.QTY AS Qty, I.REMARKS AS Remarks FROM OPINVESTIGATION I" +
                " WHERE I.OPN_KEY = @opnkey AND (CAST(@docode AS text) = '' OR I.DO_CODE = @docode) ORDER BY I.OPINVESTIGATION_ID",
                "opnkey", opnKey, "docode", doCode);
        }
    }
}
