/*
 * Builds one HTML block from an inpatient's saved dynamic form data. It first reads the distinct
 * form groups that match the filters. For each group it fills a DTO from that row, asks
 * EMRIPDynamicPageGenerationBLL for the group's label/value table and wraps the table in a titled
 * panel. The combined markup becomes the inner HTML of a new div.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI.HtmlControls;
using Cylaza.Mediware.CAS.Domain;

namespace Cylaza.Mediware.CAS.Core
{
    public class EMRIPDynamicPageDisplayBLL
    {
        public HtmlGenericControl GetHTMLDataForDynamicDisplay(string ipNo, string mode, DateTime selDate, string doCode, string callFrom, string unused6, string opnKey, string unused8)
        {
            HtmlGenericControl divDynamic = new HtmlGenericControl("div");
            ClassDbFunctions db = new ClassDbFunctions();
            // An empty ipNo, mode or doCode, or a selDate of DateTime.MinValue, drops that filter;
            // the date check compares calendar days only.
            DataTable dt = db.GetDataTable("SELECT DISTINCT D.EDN_TYPE, D.PT_NO, D.IP_NO, D.DO_CODE, D.ICN_SLNO, D.OPN_KEY, D.EDC_REPKEY FROM EMRIPDYNAMICPAGEDATA D" +
                " WHERE (@ipno = '' OR D.IP_NO = @ipno) AND (@mode = '' OR D.EDC_FORMACTION = @mode)" +
                " AND (@sdate = '0001-01-01'::timestamp OR D.EDD_DATE::date = @sdate::date) AND (@docode = '' OR D.DO_CODE = @docode)" +
                " ORDER BY D.EDN_TYPE, D.OPN_KEY, D.ICN_SLNO",
                "ipno", ipNo, "mode", mode, "sdate", selDate, "docode", doCode);
            EMRIPDynamicPageGenerationBLL objBll = new EMRIPDynamicPageGenerationBLL();
            StringBuilder sbHtml = new StringBuilder();
            foreach (DataRow dr in dt.Rows)
            {
                EMRIPDynamicPageGenerationDto objPGdto = new EMRIPDynamicPageGenerationDto();
                // A NULL column becomes an empty string here, and the detail query reads an empty
                // string as no filter on that column.
                objPGdto.EdnType = dr["EDN_TYPE"].ToString();
                objPGdto.IpNo = dr["IP_NO"].ToString();
                objPGdto.OPIP = "IP";
                objPGdto.DoctorCode = dr["DO_CODE"].ToString();
                objPGdto.PtNo = dr["PT_NO"].ToString();
                objPGdto.IcnSlno = dr["ICN_SLNO"].ToString();
                objPGdto.OpnKey = dr["OPN_KEY"].ToString();
                objPGdto.FormAction = mode ?? "";
                sbHtml.AppendLine("<div class='TSDashBoard SixtyPerW LGBorder W98' style='margin-top:10px;box-sizing: border-box;margin-right: 0px;'>");
                sbHtml.AppendLine("<h4>" + HttpUtility.HtmlEncode(dr["EDC_REPKEY"].ToString().ToUpper()) + "</h4>");
                // Runs one more query per group. An empty string comes back when the group has no
                // rows, which leaves a heading with no table.
                sbHtml.AppendLine(objBll.LoadHTMLForDynamicPagePrint(objPGdto, null, false, ""));
                sbHtml.AppendLine("</div>");
            }
            divDynamic.InnerHtml = sbHtml.ToString();
            return divDynamic;
        }
    }
}
