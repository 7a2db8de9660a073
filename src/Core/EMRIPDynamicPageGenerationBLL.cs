/*
 * Reads the saved inpatient dynamic form data. One method lists the distinct form groups that
 * match a set of filters, and the other renders one group's label/value pairs as an HTML table for
 * printing. Both treat an empty filter value as matching every row.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using Cylaza.Mediware.CAS.Domain;

namespace Cylaza.Mediware.CAS.Core
{
    public class EMRIPDynamicPageGenerationBLL
    {
        public DataTable GetEdnTypeofSavedData(string ptNo, string unused2, string unused3, string hoCode, string ipNo, string formAction, DateTime date, string unused8, string opip, string unused10, string unused11, string opnKey)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // OPN_KEY is compared as text, so opnKey must be written exactly as the database
            // prints the number. A date of DateTime.MinValue drops the date filter.
            return db.GetDataTable("SELECT DISTINCT D.EDN_TYPE, D.DO_CODE, D.ICN_SLNO, D.OPN_KEY, D.EDC_REPKEY FROM EMRIPDYNAMICPAGEDATA D" +
                " WHERE (@ptno = '' OR D.PT_NO = @ptno) AND (@hocode = '' OR D.HO_CODE = @hocode) AND (@ipno = '' OR D.IP_NO = @ipno)" +
                " AND (@formaction = '' OR D.EDC_FORMACTION = @formaction) AND (@sdate = '0001-01-01'::timestamp OR D.EDD_DATE::date = @sdate::date)" +
                " AND (@opnkey = '' OR D.OPN_KEY::text = @opnkey) ORDER BY D.EDN_TYPE, D.OPN_KEY, D.ICN_SLNO",
                "ptno", ptNo, "hocode", hoCode, "ipno", ipNo, "formaction", formAction, "sdate", date, "opnkey", opnKey);
        }

        public string LoadHTMLForDynamicPagePrint(EMRIPDynamicPageGenerationDto dto, DataTable unused2, bool unused3, string unused4)
        {
            ClassDbFunctions db = new ClassDbFunctions();
            // Each DTO field narrows the rows only when it is non-empty, so with every field empty
            // the table would list every saved row.
            DataTable dt = db.GetDataTable("SELECT D.EDC_LABEL, D.EDC_VALUE FROM EMRIPDYNAMICPAGEDATA D" +
                " WHERE (@edntype = '' OR D.EDN_TYPE::text = @edntype) AND (@ptno = '' OR D.PT_NO = @ptno) AND (@ipno = '' OR D.IP_NO = @ipno)" +
                " AND (@docode = '' OR D.DO_CODE = @docode) AND (@icnslno = '' OR D.ICN_SLNO::text = @icnslno)" +
                " AND (@opnkey = '' OR D.OPN_KEY::text = @opnkey) AND (@formaction = '' OR D.EDC_FORMACTION = @formaction)" +
                " ORDER BY D.EDN_ORDER",
                "edntype", dto.EdnType, "ptno", dto.PtNo, "ipno", dto.IpNo, "docode", dto.DoctorCode, "icnslno", dto.IcnSlno,
                "opnkey", dto.OpnKey, "formaction", dto.FormAction);
            if (dt.Rows.Count == 0)
            {
                return "";
            }
            StringBuilder sbHtml = new StringBuilder();
            // Rows print in EDN_ORDER. Label and value are HTML-encoded, so stored markup shows as
            // text; a stored <b> appears literally.
            sbHtml.AppendLine("<table class='TableData FS11' style='width:100%;'>");
            foreach (DataRow dr in dt.Rows)
            {
                sbHtml.AppendLine("<tr>");
                sbHtml.AppendLine("<td class='TableData' style='width:35%;font-weight:bold;text-align:left;'>" + HttpUtility.HtmlEncode(dr["EDC_LABEL"].ToString()) + "</td>");
                sbHtml.AppendLine("<td class='TableData' style='text-align:left;word-break:break-word;'>" + HttpUtility.HtmlEncode(dr["EDC_VALUE"].ToString()) + "</td>");
                sbHtml.AppendLine("</tr>");
            }
            sbHtml.AppendLine("</table>");
            return sbHtml.ToString();
        }
    }
}
