/*
 * Builds the printable inpatient treatment summary as one HTML string. IPTreatmentSummary loads
 * the consultation, queries business-layer objects for each section (diagnosis, allergies, doctor
 * notes, requests, care plan, surgery, prescriptions, vitals, dynamic forms, investigations,
 * verbal orders, nursing notes) and appends a styled panel to a shared StringBuilder, mostly only
 * when that section has rows. Many inputs come straight from the page's Request and Session rather
 * than parameters, so the method only works inside a live request. LoadVerbalOrder and
 * GenerateSpecialCareInstructionsList return an HTML fragment, or an empty string when there is no
 * data, so the caller can skip empty panels. One DataTable variable is reused across sections, so
 * each section reloads or clears it before testing row counts, and any exception logs, writes a
 * failure message and returns an empty string.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using Cylaza.Mediware.CAS.Core;
using Cylaza.Mediware.CAS.Domain;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
public partial class EMR_TeatmentSummaryPrint : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Returns the HTML body of the treatment summary for one consultation (sOpnKey) or, when
    /// sAllData is "Y", for the admission named by the IpNo request value. The large block of
    /// sections runs only when sOpnKey is a real key or sAllData is "Y"; investigations always
    /// follow, and verbal orders and nursing notes follow when ipConsult is not null. sPrescCapital
    /// "Y" prints medicine names as stored instead of proper-casing them. The result is empty
    /// whenever any step throws.
    /// </summary>
    string IPTreatmentSummary(string sPatientNo, string sDoctor, string sOpnKey, string sPrescCapital, string sAllData = "")
    {
        // the flag to show or hide the columns Dosage and Period in Prescription grid
        bool IsHidePrescriptionColumns = false;

        #region"objects"
        // Assigned from sbBody only as the last step of the try block, so an exception anywhere
        // leaves it empty and the caller receives an empty string.
        string sReturn = "";
        DataTable dt = new DataTable();
        // Single buffer that every section appends to. Panels open and close their own div
        // wrappers, and several sections close them under a separate test that must mirror the
        // opening test, otherwise later panels nest inside an unclosed one.
        StringBuilder sbBody = new StringBuilder();

        DoctorSettingsDto doctorSettings = new DoctorSettingsDto();

        IPConsultDto ipConsult = new IPConsultDto();
        IPConsultBLL ipConsultBLL = new IPConsultBLL();

        HospitalSettingsDto hospSetting = new HospitalSettingsDto();
        SettingsBLL objSettings = new SettingsBLL();
        DoctorBLL objDoctor = new DoctorBLL();
        DataTable dtDoctor = new DataTable();
        // Settings are keyed by the DoCode request value, not by a parameter.
        // HidePrescriptionColumns drops the Dosage and Period columns from both prescription
        // tables, and EnableTextSelection adds the selectdashBoard class to the three doctor-note
        // panels.
        doctorSettings = objSettings.GetDoctorSettings(Request["DoCode"]);
        if (doctorSettings.HidePrescriptionColumns) IsHidePrescriptionColumns = true;
        DateTime dIpDate = DateTime.Today;
        GenFunction genFun = new GenFunction();

        if (!genFun.ConvertToDate(Request["IpDate"], ref dIpDate, "dd/MM/yyyy")) { }

        // Row counter for the Reference Request and Admission Request tables; it is reset before
        // each table so both number from 1.
        int iCount = 0;
        #endregion

        // dtApprove holds the approved prescriptions for the consultation; drApprove holds its
        // rows whose NEWOREDIT_ITEM is not 'P', and whether that subset is empty picks the short
        // or the full approval layout.
        DataTable dtApprove;
        DataRow[] drApprove;
        string docode = "";

        IPInvestigationBLL objInv = new IPInvestigationBLL();
        DataTable dtInv = new DataTable();
        string s = "";
        string strCaption = "";

        IPVitalSignsBLL objVitals = new IPVitalSignsBLL();

        // These request-derived values are filled twice, once before Admission Notes and again
        // before the dynamic forms, each time from the same Request and Session keys.
        string sIpNo = "";
        string sMode = "";
        DateTime dSelDate = default(DateTime);
        string sHOCode = "";
        string sPtNo = "";
        string sCallFrom = "";
        string sFormAction = "";

        // Reused for every saved dynamic form row; each loop iteration reassigns all the
        // properties the loop uses before the print call.
        EMRIPDynamicPageGenerationDto objPGdto = new EMRIPDynamicPageGenerationDto();
        EMRIPDynamicPageGenerationBLL objBll = new EMRIPDynamicPageGenerationBLL();
        DataTable dtTable;
        string sResult;
        try
        {

            // Hospital settings are read here only for DefaultUnitOfTemp, which picks the Celsius
            // or Fahrenheit heading in the vitals table.
            hospSetting = objSettings.GetHospitalSettings();
            // Conversion.Val reads the leading number of sOpnKey and yields 0 for text such as
            // "undefined" or an empty string, so the consultation is always requested with a
            // numeric key. For example "123abc" becomes 123, and "12.6" rounds to 13.
            ipConsult = ipConsultBLL.GetIPConsultation(Convert.ToInt64(Math.Round(Conversion.Val(sOpnKey))));

            // The block runs when sOpnKey is neither "undefined" nor empty, or when sAllData is
            // "Y"; the single-bar operators evaluate every side. With sOpnKey "undefined" and
            // sAllData "", execution jumps straight to the investigations.
            if (!((sOpnKey ?? "") == ("undefined" ?? "") | (sOpnKey ?? "") == ("" ?? "")) | (sAllData ?? "") == ("Y" ?? ""))
            {
                // Looks up the consulting doctor by code. The header below reads row 0 directly,
                // so an empty result throws and the outer catch turns the whole summary into an
                // empty string.
                dtDoctor = objDoctor.GetDatatable("A.DO_CODE = '" + ipConsult.DoctorCode + "'", "", "", "");
                // The header line shows the visit date as dd/MM/yyyy, then the doctor's
                // SalutAlias, a dot and DocName.
                sbBody.AppendLine("<div  class='LGShadow RoundsHead' width='100%'><span style='display:inline-block;width:12%;'>Rounds Date</span>:<span style='display:inline-block;width:12%;'>" + Strings.Format(ipConsult.VisitDate, "dd/MM/yyyy") + "</span><span style='margin-left:5px;display:inline-block;'>    " + dtDoctor.Rows[0]["SalutAlias"].ToString() + ". " + dtDoctor.Rows[0]["DocName"].ToString() + "</span>");
                sbBody.AppendLine("</div>");

                #region"diagnosis"
                IpDiagnosisBLL objDiagnosis = new IpDiagnosisBLL();
                bool IsSecondaryPointer = false;

                // Unlike Val above, Conversions.ToLong throws on non-numeric text; with sAllData
                // "Y" such a key reaches this call, and the outer catch then returns an empty
                // summary.
                dt = objDiagnosis.LoadDiagnosis(sPatientNo, Conversions.ToLong(sOpnKey), (DateTime?)null, "", "", "DESC");

                Int32 iIndex = 0;

                // CallFrom "PR" selects a numbered table of diagnoses; any other value, including
                // a missing one, selects the grouped list layout below. The same PR value later
                // suppresses the vitals and nursing sections.
                if ((Request["CallFrom"] ?? "") != ("" ?? "") && (Request["CallFrom"] ?? "") == ("PR" ?? ""))
                {
                    #region" Grid representation of Diagnosis"
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        sbBody.AppendLine("<div class='TSDashBoard W98 LGBorder LGShadow W98' style='overflow: visible'> ");
                        sbBody.AppendLine("<h4>Diagnosis</h4>");
                        sbBody.AppendLine("<div class='DashContent' style='margin-bottom: 0px; overflow: visible'>");
                        sbBody.AppendLine("<table class='TableData FS11 TableDataHover' style='width:100%;'>");
                        sbBody.AppendLine("<tr>");
                        sbBody.AppendLine("<td class='TableHead'>Sl#</td>");
                        sbBody.AppendLine("<td class='TableHead'>Level</td>");
                        sbBody.AppendLine("<td class='TableHead'>Diagnosis Name</td>");
                        sbBody.AppendLine("<td class='TableHead'>ICD</td>");
                        sbBody.AppendLine("</tr>");

                        foreach (DataRow dr in dt.Rows)
                        {
                            iIndex = iIndex + 1;
                            sbBody.AppendLine("<tr>");
                            sbBody.AppendLine("<td class='TableData'>" + iIndex + "</td>");
                            // ICD_LEVEL 2 is labelled Secondary and 1 Primary; any other value,
                            // including DBNull, leaves the Level cell empty.
                            // ConditionalCompareObjectEqual compares the boxed database value
                            // numerically, so any numeric column type matches.
                            if (Operators.ConditionalCompareObjectEqual(dr["ICD_LEVEL"], 2, false))
                            {
                                sbBody.AppendLine("<td class='TableData'>Secondary Diagnosis</td>");
                            }
                            else if (Operators.ConditionalCompareObjectEqual(dr["ICD_LEVEL"], 1, false))
                            {
                                sbBody.AppendLine("<td class='TableData'>Primary Diagnosis</td>");
                            }
                            else
                            {
                                sbBody.AppendLine("<td class='TableData'></td>");
                            }
                            sbBody.AppendLine("<td class='TableData'>");
                            // Rows with ICD_TYPE 1 get a "? " prefix before the description; the
                            // DBNull test runs first so a null type writes no prefix.
                            if (!Information.IsDBNull(dr["ICD_TYPE"]) && Operators.ConditionalCompareObjectEqual(dr["ICD_TYPE"], 1, false))
                            {
                                sbBody.AppendLine("? ");
                            }
                            sbBody.AppendLine(Conversions.ToString(dr["ICD_DESC"]));
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");
                            sbBody.AppendLine(Conversions.ToString("" + dr["ICD_CODE"] + "</td>"));
                            sbBody.AppendLine("</tr>");
                        }


                        sbBody.AppendLine("</table>");
                        sbBody.AppendLine("</div>");
                        sbBody.AppendLine("</div>");
                    }
                    #endregion

                    #region"Other Diagnosis"

                    // Other Diagnosis is free text on the consultation, trimmed and HTML-encoded.
                    // It is appended after the grid panel has closed and only when it is non-blank
                    // after trimming.
                    if (!Information.IsNothing(ipConsult) && (ipConsult.IPOthrDiagnosis.Trim().Length > 0))
                    {
                        sbBody.AppendLine("<div class='SubText'> Other Diagnosis </div><br />");
                        sbBody.AppendLine("<div class='divArticle'  style='word-break: break-word;'>");
                        sbBody.AppendLine(HttpUtility.HtmlEncode(ipConsult.IPOthrDiagnosis.Trim()));
                        sbBody.AppendLine("</div>");
                    }

                    #endregion
                }
                else
                {
                    #region"List representation of Diagnosis"

                    // The list panel opens when there are coded diagnoses or non-blank
                    // other-diagnosis text; the test at the end of this block repeats that
                    // condition so the opened div gets closed.
                    if ((dt != null && dt.Rows.Count > 0) || (ipConsult.IPOthrDiagnosis.Trim().Length > 0))
                    {
                        sbBody.AppendLine("<div class='TSDashBoard W98 LGBorder LGShadow'>");
                        sbBody.AppendLine("<h4>Diagnosis </h4>");

                        bool bPrincipalShown = false;
                        // Rows are re-sorted by ICD_LEVEL ascending so level 1 rows come before
                        // level 2. The Principal heading is written once before the first level 1
                        // row and the Secondary heading once, guarded by IsSecondaryPointer,
                        // before the first level 2 row. Example: stored levels 2, 1, 1 print as
                        // Principal, row, row, Secondary, row.
                        foreach (DataRow dr in dt.Select("", "ICD_LEVEL"))
                        {
                            if (Operators.ConditionalCompareObjectEqual(dr["ICD_LEVEL"], 2, false) & !IsSecondaryPointer)
                            {
                                IsSecondaryPointer = true;
                                sbBody.AppendLine("<div class='SubText'> Secondary Diagnosis </div><br />");
                            }
                            else if (Operators.ConditionalCompareObjectEqual(dr["ICD_LEVEL"], 1, false))
                            {
                                if (!bPrincipalShown) sbBody.AppendLine("<div class='SubText'> Principal Diagnosis </div><br />");
                                bPrincipalShown = true;
                            }
                            sbBody.AppendLine("<div class='divArticle' >");
                            if (Operators.ConditionalCompareObjectEqual(dr["ICD_TYPE"], 1, false))
                            {
                                sbBody.AppendLine("? ");
                            }
                            // List entries read "code - description", and each string also closes
                            // its own divArticle div.
                            sbBody.AppendLine(Conversions.ToString(dr["ICD_CODE"] + " - " + dr["ICD_DESC"] + " </div>"));
                        }
                        if (!Information.IsNothing(ipConsult) && ipConsult.IPOthrDiagnosis.Trim().Length > 0)
                        {
                            sbBody.AppendLine("<div class='SubText'> Other Diagnosis </div><br />");
                            sbBody.AppendLine("<div class='divArticle'  style='word-break: break-word;'>");
                            sbBody.AppendLine(HttpUtility.HtmlEncode(ipConsult.IPOthrDiagnosis.Trim()));
                            sbBody.AppendLine("</div>");
                        }

                        if (dt.Rows.Count > 0 | ipConsult.IPOthrDiagnosis.Trim().Length > 0)
                        {
                            sbBody.AppendLine("</div>");
                        }
                    }
                    #endregion
                }
                #endregion


                #region"ALLERGIES"

                AllergiesBLL objAllergies = new AllergiesBLL();
                DataTable dtReference = new DataTable();
                // Three allergy reads share the 50 argument: mode "D" supplies drug allergies with
                // GenericName and MedicineItem, mode "X" supplies typed allergies with ALLERGYTYPE
                // and ALGYTYPE, and the mode "" result is used only to detect the No Known
                // Allergies entry.
                dt = objAllergies.RetrieveAsDt(sPatientNo, 50, "D");
                DataTable dtAllergyDetails = new DataTable();
                dtAllergyDetails = objAllergies.RetrieveAsDt(sPatientNo, 50, "X");
                DataTable dtAllergyDetailsOther = new DataTable();
                // This third read uses the PT_No request value instead of sPatientNo, so its
                // result depends on the query string carrying the patient number.
                dtAllergyDetailsOther = objAllergies.RetrieveAsDt(Request["PT_No"], 50, "");

                // Because | binds tighter than &&, this reads as dt != null && (any of the three
                // tables has rows). The wrapper opens only then, and the closing test at the end
                // of the region uses the same three counts.
                if (dt != null && dt.Rows.Count > 0 | dtAllergyDetails.Rows.Count > 0 | dtAllergyDetailsOther.Rows.Count > 0)
                {
                    sbBody.AppendLine("<div class='TSDashBoard W98 LGBorder LGShadow '>");
                    sbBody.AppendLine("<h4 style='background-color: orange;'>Allergies </h4>");
                    sbBody.AppendLine("<div class='DashContent' style='margin-bottom: 0px;' >");
                }

                if (dt.Rows.Count > 0)
                {
                    sbBody.AppendLine("<div class='SubText'> Drug Allergies </div><br />");
                }

                // Only the first row of the third table is checked: a null ALLERGYTYPE together
                // with OtherAllergy "NKA" prints No Known Allergies.
                if (dtAllergyDetailsOther.Rows.Count > 0 && Information.IsDBNull(dtAllergyDetailsOther.Rows[0]["ALLERGYTYPE"]) && Operators.ConditionalCompareObjectEqual(dtAllergyDetailsOther.Rows[0]["OtherAllergy"], "NKA", false))
                {
                    sbBody.AppendLine("<div class='divArticle' >No Known Allergies</div>");
                }

                iIndex = 1;
                foreach (DataRow dr in dt.Rows)
                {
                    // Each drug allergy is numbered from 1 and proper-cased, with MedicineItem in
                    // brackets when present. For example GenericName "AMOXICILLIN" with a null
                    // MedicineItem prints "1. Amoxicillin".
                    sbBody.AppendLine("<div class='divArticle' >" + iIndex + ". " + Strings.StrConv(Conversions.ToString(dr["GenericName"].ToString() + (Information.IsDBNull(dr["MedicineItem"]) ? "" : " (" + dr["MedicineItem"] + ") ")), VbStrConv.ProperCase) + "</div>");
                    iIndex = iIndex + 1;
                }


                iIndex = 1;

                // The same loop shape repeats for ALLERGYTYPE E, F, P, S and O. Numbering restarts
                // at 1, the first matching row's ALGYTYPE becomes the subheading, and the
                // OtherAllergy text is proper-cased and then HTML-encoded. Rows with any other
                // type are never printed.
                foreach (DataRow dr in dtAllergyDetails.Rows)
                {
                    if (Operators.ConditionalCompareObjectEqual(dr["ALLERGYTYPE"], "E", false))
                    {
                        if (iIndex == 1)
                        {
                            sbBody.AppendLine(Conversions.ToString("<div class='SubText'> " + dr["ALGYTYPE"] + " </div><br />"));
                        }

                        sbBody.AppendLine("<div class='divArticle' >" + iIndex + ". " + HttpUtility.HtmlEncode(Strings.StrConv(Conversions.ToString(dr["OtherAllergy"]), VbStrConv.ProperCase)) + "</div>");
                        iIndex = iIndex + 1;
                    }
                }

                iIndex = 1;

                foreach (DataRow dr in dtAllergyDetails.Rows)
                {
                    if (Operators.ConditionalCompareObjectEqual(dr["ALLERGYTYPE"], "F", false))
                    {
                        if (iIndex == 1)
                        {
                            sbBody.AppendLine(Conversions.ToString("<div class='SubText'> " + dr["ALGYTYPE"] + " </div><br />"));
                        }

                        sbBody.AppendLine("<div class='divArticle' >" + iIndex + ". " + HttpUtility.HtmlEncode(Strings.StrConv(Conversions.ToString(dr["OtherAllergy"]), VbStrConv.ProperCase)) + "</div>");
                        iIndex = iIndex + 1;
                    }
                }

                iIndex = 1;
                foreach (DataRow dr in dtAllergyDetails.Rows)
                {
                    if (Operators.ConditionalCompareObjectEqual(dr["ALLERGYTYPE"], "P", false))
                    {
                        if (iIndex == 1)
                        {
                            sbBody.AppendLine(Conversions.ToString("<div class='SubText'> " + dr["ALGYTYPE"] + " </div><br />"));
                        }

                        sbBody.AppendLine("<div class='divArticle' >" + iIndex + ". " + HttpUtility.HtmlEncode(Strings.StrConv(Conversions.ToString(dr["OtherAllergy"]), VbStrConv.ProperCase)) + "</div>");
                        iIndex = iIndex + 1;
                    }
                }

                iIndex = 1;
                foreach (DataRow dr in dtAllergyDetails.Rows)
                {
                    if (Operators.ConditionalCompareObjectEqual(dr["ALLERGYTYPE"], "S", false))
                    {
                        if (iIndex == 1)
                        {
                            sbBody.AppendLine(Conversions.ToString("<div class='SubText'> " + dr["ALGYTYPE"] + " </div><br />"));
                        }

                        sbBody.AppendLine("<div class='divArticle' >" + iIndex + ". " + HttpUtility.HtmlEncode(Strings.StrConv(Conversions.ToString(dr["OtherAllergy"]), VbStrConv.ProperCase)) + "</div>");
                        iIndex = iIndex + 1;
                    }
                }

                // O is the last group written, so the groups always appear in the order E, F, P,
                // S, O, whatever the row order in the table.
                iIndex = 1;
                foreach (DataRow dr in dtAllergyDetails.Rows)
                {
                    if (Operators.ConditionalCompareObjectEqual(dr["ALLERGYTYPE"], "O", false))
                    {
                        if (iIndex == 1)
                        {
                            sbBody.AppendLine(Conversions.ToString("<div class='SubText'> " + dr["ALGYTYPE"] + " </div><br />"));
                        }

                        sbBody.AppendLine("<div class='divArticle' >" + iIndex + ". " + HttpUtility.HtmlEncode(Strings.StrConv(Conversions.ToString(dr["OtherAllergy"]), VbStrConv.ProperCase)) + "</div>");
                        iIndex = iIndex + 1;
                    }
                }

                if (dt.Rows.Count > 0 | dtAllergyDetails.Rows.Count > 0 | dtAllergyDetailsOther.Rows.Count > 0)
                {
                    sbBody.AppendLine("</div>");
                    sbBody.AppendLine("</div>");
                }
                #endregion

                var strIpNo = "";
                string docode1 = "";

                // docode1 is only passed to the dynamic display call further down, where it is
                // read again from the same query key.
                if (!Information.IsNothing(Request.QueryString["DoCode"]))
                    docode1 = Request.QueryString["DoCode"];

                // Both IpNo and Mode must be present. dSelDate becomes the visit date by
                // formatting it as dd/MM/yyyy and parsing it back, which drops the time of day.
                if (!Information.IsNothing(Request["IpNo"]) & !Information.IsNothing(Request["Mode"]))
                {
                    sIpNo = Request["IpNo"];
                    sMode = Request["Mode"];
                    sCallFrom = Request["CallFrom"];
                    genFun.ConvertToDate(ipConsult.VisitDate.ToString("dd/MM/yyyy"), ref dSelDate, "dd/MM/yyyy");
                }

                genFun = new GenFunction();
                string sIpNumber = "";
                DateTime dRequestSelDate = default(DateTime);
                // An unparsable SelDate resets dRequestSelDate to DateTime's default value; the
                // date is used only when saved dynamic forms are loaded for a single consultation.
                if (!Information.IsNothing(Request["SelDate"]))
                {
                    if (!genFun.ConvertToDate(Request["SelDate"], ref dRequestSelDate, "dd/MM/yyyy"))
                    {
                        dRequestSelDate = default(DateTime);
                    }
                }
                if (!Information.IsNothing(Request["pt_no"]))
                {
                    sPtNo = Request["pt_no"];
                }
                if (!Information.IsNothing(Request["IpNo"]))
                {
                    sIpNumber = Request["IpNo"];
                }
                if (!Information.IsNothing(Session["HoCode"]))
                {
                    sHOCode = Conversions.ToString(Session["HoCode"]);
                }


                #region "Admission Notes"
                IPMedicineRequestBLL medReq = new IPMedicineRequestBLL();
                IPPrescriptionBLL pres = new IPPrescriptionBLL();
                iIndex = 0;
                double patDose = 0;
                string strMedicineRequest = "";
                DataTable dtMultiDose = new DataTable();

                IpPatientRoundsBLL objIPRounds = new IpPatientRoundsBLL();
                // Admission notes are selected with an empty opn key, the consultation's patient
                // number, mode "A" and the IpNo request value, unlike the consultation and
                // progress notes below, which use mode "S".
                dt = objIPRounds.GetRoundsofDoctor("", ipConsult.PatientNo, 0, "A", sIpNumber, "", "", "N");

                if (dt != null && dt.Rows.Count > 0)
                {
                    sbBody.AppendLine("<div class='TSDashBoard LGBorder W60 W98'>");
                    sbBody.AppendLine("<h4>Admission Notes : Doctor </h4>");
                    // EnableTextSelection only swaps the content div's class; the table inside is
                    // the same either way.
                    if (doctorSettings.EnableTextSelection)
                    {
                        sbBody.AppendLine("<div class='DashContent selectdashBoard' style='margin-bottom: 0px;' >");
                    }
                    else
                    {
                        sbBody.AppendLine("<div class='DashContent' style='margin-bottom: 0px;' >");
                    }

                    sbBody.AppendLine("<table class='TableData FS11 TableDataHover' style='width: 100%;'>");
                    sbBody.AppendLine("<tr>");
                    sbBody.AppendLine("<td class='TableHead' style='width:12%;'>Date</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:12%;'> Rounds Visit Time</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:31%;'>Notes</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:25%;'>Remarks</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:20%;'>Prepared By</td>");
                    sbBody.AppendLine("</tr>");
                    iIndex = 0;

                    foreach (DataRow dr in dt.Rows)
                    {
                        sbBody.AppendLine("<tr>");
                        sbBody.AppendLine("<td class='TableData'>");
                        // The Date and Time columns prefer IRD_ROUNDSDATE and fall back to
                        // VSD_DATE; when both are null the cells stay empty.
                        if (!Information.IsDBNull(dr["IRD_ROUNDSDATE"]))
                        {
                            sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["IRD_ROUNDSDATE"]), "dd/MM/yyyy"));
                        }
                        else if (!Information.IsDBNull(dr["VSD_DATE"]))
                        {
                            sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["VSD_DATE"]), "dd/MM/yyyy"));
                        }
                        sbBody.AppendLine("</td>");
                        sbBody.AppendLine("<td class='TableData'>");
                        if (!Information.IsDBNull(dr["IRD_ROUNDSDATE"]))
                        {
                            sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["IRD_ROUNDSDATE"]), "hh:mm:ss tt"));
                        }
                        else if (!Information.IsDBNull(dr["VSD_DATE"]))
                        {
                            sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["VSD_DATE"]), "hh:mm:ss tt"));
                        }
                        sbBody.AppendLine("</td>");
                        sbBody.AppendLine("<td class='TableData'  style='word-break: break-word;'>");
                        // The Notes column shows IRC_REMARKS HTML-encoded. The Remarks column
                        // strings together pain, sleep, motion, urine and drainage, each followed
                        // by a comma, then drainage volume and dressing.
                        if (!Information.IsDBNull(dr["IRC_REMARKS"]))
                        {
                            sbBody.AppendLine(HttpUtility.HtmlEncode(Conversions.ToString(dr["IRC_REMARKS"])));
                        }
                        sbBody.AppendLine("</td>");
                        sbBody.AppendLine("<td class='TableData'>");
                        if (!Information.IsDBNull(dr["IRC_PAIN"]))
                        {
                            sbBody.AppendLine(Conversions.ToString(dr["IRC_PAIN"] + ","));
                        }
                        if (!Information.IsDBNull(dr["IRC_SLEEP"]))
                        {
                            sbBody.AppendLine(Conversions.ToString(dr["IRC_SLEEP"] + ","));
                        }
                        if (!Information.IsDBNull(dr["IRC_MOTION"]))
                        {
                            sbBody.AppendLine(Conversions.ToString(dr["IRC_MOTION"] + ","));
                        }
                        if (!Information.IsDBNull(dr["IRC_URINE"]))
                        {
                            sbBody.AppendLine(Conversions.ToString(dr["IRC_URINE"] + ","));
                        }
                        if (!Information.IsDBNull(dr["IRC_DRAINAGE"]))
                        {
                            sbBody.AppendLine(Conversions.ToString(dr["IRC_DRAINAGE"] + ","));
                        }
                        // Drainage volume prints as " - N ML," only when it is positive; a null
                        // volume writes a lone comma and a zero or negative one writes nothing.
                        // Example: 150 gives " - 150 ML,".
                        if (!Information.IsDBNull(dr["IRN_DRAINAGEVOL"]))
                        {
                            if (Operators.ConditionalCompareObjectGreater(dr["IRN_DRAINAGEVOL"], 0, false))
                            {
                                sbBody.AppendLine(Conversions.ToString("" + " - " + dr["IRN_DRAINAGEVOL"] + " ML,"));
                            }
                        }
                        else
                        {
                            sbBody.AppendLine(",");
                        }
                        if (!Information.IsDBNull(dr["IRC_DRESSING"]))
                        {
                            sbBody.AppendLine(Conversions.ToString("" + dr["IRC_DRESSING"] + ""));
                        }
                        sbBody.AppendLine("</td>");
                        sbBody.AppendLine("<td class='TableData'>");


                        // Prepared By shows "For" plus SAC_ALIAS and DOC_NAME when a doctor name
                        // exists, then "Entered By" with the user name on a new line.
                        if (!Information.IsDBNull(dr["DOC_NAME"]))
                        {
                            sbBody.AppendLine(Conversions.ToString("" + "For " + dr["SAC_ALIAS"] + " " + dr["DOC_NAME"]));
                        }

                        if (!Information.IsDBNull(dr["Username"]))
                        {
                            sbBody.AppendLine(Conversions.ToString("<br />Entered By : " + dr["Username"]));
                        }
                        sbBody.AppendLine("</td>");
                        sbBody.AppendLine("</tr>");
                    }
                    sbBody.AppendLine("</table>");
                    sbBody.AppendLine("</div>");
                    sbBody.AppendLine("</div>");
                }
                #endregion
                // Clears the admission-note rows before the reload. If the reload condition fails,
                // dt stays empty and both the consultation and progress panels are skipped.
                dt.Clear();
                if ((Conversion.Val(sOpnKey) > 0) | (sAllData ?? "") == ("Y" ?? ""))
                {

                    // With sAllData "Y" the opn key is blank and the IpNo request value is passed,
                    // covering every consultation of the admission; otherwise only
                    // ipConsult.OpnKey is passed with a blank IpNo. The Care Plan region repeats
                    // this exact call.
                    dt = objIPRounds.GetRoundsofDoctor(((sAllData ?? "") == ("Y" ?? "") ? "" : Conversions.ToString(ipConsult.OpnKey)), ipConsult.PatientNo, 0, "S", Conversions.ToString((sAllData ?? "") == ("Y" ?? "") ? Request["IpNo"] : ""), "", "", "N");
                }
                else
                {
                    dt.Clear();
                }

                dtTable = new DataTable();
                #region "DISPLAY NOTES Consulatation"
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The filter ('C') picks the rows for the Consultation Notes panel, newest
                    // first by VSD_DATE and then IRD_ROUNDSDATE. The length check comes first
                    // because CopyToDataTable throws when it is given no rows.
                    if (dt.Select("IRC_NOTETYPE in ('C')", "").Length > 0)
                    {
                        dtTable = dt.Select("IRC_NOTETYPE in ('C')", "VSD_DATE DESC,IRD_ROUNDSDATE DESC").CopyToDataTable();
                    }
                    else
                    {
                        dtTable.Clear();
                    }


                    if (dtTable != null && dtTable.Rows.Count > 0)
                    {
                        sbBody.AppendLine("<div class='TSDashBoard LGBorder W60 W98'>");
                        sbBody.AppendLine("<h4>Consultation Notes : Doctor</h4>");
                        if (doctorSettings.EnableTextSelection)
                        {
                            sbBody.AppendLine("<div class='DashContent selectdashBoard' style='margin-bottom: 0px;' >");
                        }
                        else
                        {
                            sbBody.AppendLine("<div class='DashContent' style='margin-bottom: 0px;' >");
                        }

                        sbBody.AppendLine("<table class='TableData FS11 TableDataHover' style='width: 100%;'>");
                        sbBody.AppendLine("<tr>");
                        sbBody.AppendLine("<td class='TableHead' style='width:12%;'>Date</td>");
                        sbBody.AppendLine("<td class='TableHead' style='width:12%;'> Rounds Visit Time</td>");
                        sbBody.AppendLine("<td class='TableHead' style='width:31%;'>Notes</td>");
                        sbBody.AppendLine("<td class='TableHead' style='width:25%;'>Remarks</td>");
                        sbBody.AppendLine("<td class='TableHead' style='width:20%;'>Prepared By</td>");
                        sbBody.AppendLine("</tr>");
                        iIndex = 0;

                        // The three doctor-note tables share the same five-column layout and cell
                        // rules, so a column change has to be made in each of them to keep them
                        // alike.
                        foreach (DataRow dr in dtTable.Rows)
                        {
                            sbBody.AppendLine("<tr>");
                            sbBody.AppendLine("<td class='TableData'>");
                            if (!Information.IsDBNull(dr["IRD_ROUNDSDATE"]))
                            {
                                sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["IRD_ROUNDSDATE"]), "dd/MM/yyyy"));
                            }
                            else if (!Information.IsDBNull(dr["VSD_DATE"]))
                            {
                                sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["VSD_DATE"]), "dd/MM/yyyy"));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");
                            if (!Information.IsDBNull(dr["IRD_ROUNDSDATE"]))
                            {
                                sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["IRD_ROUNDSDATE"]), "hh:mm:ss tt"));
                            }
                            else if (!Information.IsDBNull(dr["VSD_DATE"]))
                            {
                                sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["VSD_DATE"]), "hh:mm:ss tt"));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'  style='word-break: break-word;'>");
                            if (!Information.IsDBNull(dr["IRC_REMARKS"]))
                            {
                                sbBody.AppendLine(HttpUtility.HtmlEncode(Conversions.ToString(dr["IRC_REMARKS"])));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");
                            if (!Information.IsDBNull(dr["IRC_PAIN"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["IRC_PAIN"] + ","));
                            }
                            if (!Information.IsDBNull(dr["IRC_SLEEP"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["IRC_SLEEP"] + ","));
                            }
                            if (!Information.IsDBNull(dr["IRC_MOTION"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["IRC_MOTION"] + ","));
                            }
                            if (!Information.IsDBNull(dr["IRC_URINE"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["IRC_URINE"] + ","));
                            }
                            if (!Information.IsDBNull(dr["IRC_DRAINAGE"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["IRC_DRAINAGE"] + ","));
                            }
                            if (!Information.IsDBNull(dr["IRN_DRAINAGEVOL"]))
                            {
                                if (Operators.ConditionalCompareObjectGreater(dr["IRN_DRAINAGEVOL"], 0, false))
                                {
                                    sbBody.AppendLine(Conversions.ToString("" + " - " + dr["IRN_DRAINAGEVOL"] + " ML,"));
                                }
                            }
                            else
                            {
                                sbBody.AppendLine(",");
                            }
                            if (!Information.IsDBNull(dr["IRC_DRESSING"]))
                            {
                                sbBody.AppendLine(Conversions.ToString("" + dr["IRC_DRESSING"] + ""));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");

                            if (!Information.IsDBNull(dr["DOC_NAME"]))
                            {
                                sbBody.AppendLine(Conversions.ToString("" + "For " + dr["SAC_ALIAS"] + " " + dr["DOC_NAME"]));
                            }

                            if (!Information.IsDBNull(dr["Username"]))
                            {
                                sbBody.AppendLine(Conversions.ToString("<br />Entered By : " + dr["Username"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("</tr>");
                        }
                        sbBody.AppendLine("</table>");
                        sbBody.AppendLine("</div>");
                        sbBody.AppendLine("</div>");
                    }
                }
                #endregion

                dtTable = new DataTable();
                #region "DISPLAY NOTES Progress"
                if (dt != null && dt.Rows.Count > 0)
                {


                    // Progress notes use note type 'P' with the same ordering and the same
                    // CopyToDataTable guard as the consultation notes.
                    if (dt.Select("IRC_NOTETYPE in ('P')", "").Length > 0)
                    {
                        dtTable = dt.Select("IRC_NOTETYPE in ('P')", "VSD_DATE DESC,IRD_ROUNDSDATE DESC").CopyToDataTable();
                    }
                    else
                    {
                        dtTable.Clear();
                    }

                    if (dtTable != null && dtTable.Rows.Count > 0)
                    {
                        sbBody.AppendLine("<div class='TSDashBoard LGBorder W60 W98'>");
                        sbBody.AppendLine("<h4>Progress Notes : Doctor</h4>");
                        if (doctorSettings.EnableTextSelection)
                        {
                            sbBody.AppendLine("<div class='DashContent selectdashBoard' style='margin-bottom: 0px;' >");
                        }
                        else
                        {
                            sbBody.AppendLine("<div class='DashContent' style='margin-bottom: 0px;' >");
                        }

                        sbBody.AppendLine("<table class='TableData FS11 TableDataHover' style='width: 100%;'>");
                        sbBody.AppendLine("<tr>");
                        sbBody.AppendLine("<td class='TableHead' style='width:12%;'>Date</td>");
                        sbBody.AppendLine("<td class='TableHead' style='width:12%;'> Rounds Visit Time</td>");
                        sbBody.AppendLine("<td class='TableHead' style='width:31%;'>Notes</td>");
                        sbBody.AppendLine("<td class='TableHead' style='width:25%;'>Remarks</td>");
                        sbBody.AppendLine("<td class='TableHead' style='width:20%;'>Prepared By</td>");
                        sbBody.AppendLine("</tr>");
                        iIndex = 0;

                        foreach (DataRow dr in dtTable.Rows)
                        {
                            sbBody.AppendLine("<tr>");
                            sbBody.AppendLine("<td class='TableData'>");
                            if (!Information.IsDBNull(dr["IRD_ROUNDSDATE"]))
                            {
                                sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["IRD_ROUNDSDATE"]), "dd/MM/yyyy"));
                            }
                            else if (!Information.IsDBNull(dr["VSD_DATE"]))
                            {
                                sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["VSD_DATE"]), "dd/MM/yyyy"));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");
                            if (!Information.IsDBNull(dr["IRD_ROUNDSDATE"]))
                            {
                                sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["IRD_ROUNDSDATE"]), "hh:mm:ss tt"));
                            }
                            else if (!Information.IsDBNull(dr["VSD_DATE"]))
                            {
                                sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["VSD_DATE"]), "hh:mm:ss tt"));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'  style='word-break: break-word;'>");
                            if (!Information.IsDBNull(dr["IRC_REMARKS"]))
                            {
                                sbBody.AppendLine(HttpUtility.HtmlEncode(Conversions.ToString(dr["IRC_REMARKS"])));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");
                            if (!Information.IsDBNull(dr["IRC_PAIN"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["IRC_PAIN"] + ","));
                            }
                            if (!Information.IsDBNull(dr["IRC_SLEEP"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["IRC_SLEEP"] + ","));
                            }
                            if (!Information.IsDBNull(dr["IRC_MOTION"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["IRC_MOTION"] + ","));
                            }
                            if (!Information.IsDBNull(dr["IRC_URINE"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["IRC_URINE"] + ","));
                            }
                            if (!Information.IsDBNull(dr["IRC_DRAINAGE"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["IRC_DRAINAGE"] + ","));
                            }
                            if (!Information.IsDBNull(dr["IRN_DRAINAGEVOL"]))
                            {
                                if (Operators.ConditionalCompareObjectGreater(dr["IRN_DRAINAGEVOL"], 0, false))
                                {
                                    sbBody.AppendLine(Conversions.ToString("" + " - " + dr["IRN_DRAINAGEVOL"] + " ML,"));
                                }
                            }
                            else
                            {
                                sbBody.AppendLine(",");
                            }
                            if (!Information.IsDBNull(dr["IRC_DRESSING"]))
                            {
                                sbBody.AppendLine(Conversions.ToString("" + dr["IRC_DRESSING"] + ""));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");

                            if (!Information.IsDBNull(dr["DOC_NAME"]))
                            {
                                sbBody.AppendLine(Conversions.ToString("" + "For " + dr["SAC_ALIAS"] + " " + dr["DOC_NAME"]));
                            }

                            if (!Information.IsDBNull(dr["Username"]))
                            {
                                sbBody.AppendLine(Conversions.ToString("<br />Entered By : " + dr["Username"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("</tr>");
                        }
                        sbBody.AppendLine("</table>");
                        sbBody.AppendLine("</div>");
                        sbBody.AppendLine("</div>");
                    }
                }
                #endregion

                #region"Reference Request"


                ReferenceBLL objReference = new ReferenceBLL();
                iCount = 0;
                strIpNo = "";
                docode = "";

                if (!Information.IsNothing(Request.QueryString["DoCode"]))
                {
                    docode = Request.QueryString["DoCode"];
                }
                if (!Information.IsNothing(Request["IpNo"]))
                {
                    strIpNo = Request["IpNo"];
                }

                genFun.ConvertToDate(ipConsult.VisitDate.ToString("dd/MM/yyyy"), ref dSelDate, "dd/MM/yyyy");
                DateTime dFromDate = new DateTime();
                // Reset removes the columns as well as the rows, so if neither reference filter
                // matches, dt stays an empty table and both request panels are skipped.
                dt.Clear();
                dt.Reset();
                // The lookup is called with the patient number, the DoCode query value, DateTime's
                // default value as the start date and the IpNo request value.
                dtReference = objReference.GetReferenceItems(sPatientNo, docode, dFromDate, "", "", "", strIpNo);

                // Rows whose VISITTYPECODE is not 'A' form the Reference Request panel, newest
                // VREQBYDATE first; the 'A' rows are shown separately as Admission Requests below.
                if (dtReference.Select("VISITTYPECODE<>'A'", "VREQBYDATE desc").Length > 0)
                {
                    dt = dtReference.Select("VISITTYPECODE<>'A'", "VREQBYDATE desc").CopyToDataTable();
                }




                if (dt.Rows.Count > 0)
                {
                    sbBody.AppendLine("<div class='TSDashBoard SixtyPerW LGBorder clsrefreq  W98'>");
                    sbBody.AppendLine("<h4>REFERENCE REQUEST <img src='../img/minimize16.png' class='DocMaximize FLR' data-value=\"0\"  title='Minimize View' /></h4>");
                    sbBody.AppendLine("<div class='DashContent' style='margin-bottom: 0px;' >");
                    sbBody.AppendLine("<table class='TableData FS12 TableDataHover' cellspacing='0' cellpadding='5' style='width:100%;'>");
                    sbBody.AppendLine("<tr>");
                    sbBody.AppendLine("<td class='TableHead' style='width:5%;'>Sl#</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:10%;'>Req. To Date</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:15%;'>Referred To</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:15%;'>Hospital</td>");

                    sbBody.AppendLine("<td class='TableHead' style='width:5%;'>Approve Req.</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:12%;'>Type</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:38%;'>Remarks</td>");
                    sbBody.AppendLine("</tr>");

                    iCount = 0;
                    foreach (DataRow dr in dt.Rows)
                    {
                        iCount = iCount + 1;

                        sbBody.AppendLine("<tr>");
                        sbBody.AppendLine("<td class='TableData' style='vertical-align:top;'>" + iCount + "</td>");
                        sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData' style='vertical-align:top;'>" + dr["VREQTODATE"] + "</td>"));
                        // The referred-to doctor is prefixed with "Dr." and proper-cased;
                        // VAPPROVALREQ "Y" prints Yes and any other value prints nothing.
                        sbBody.AppendLine("<td class='TableData' style='vertical-align:top;'> Dr. " + Strings.StrConv(dr["DOCTORTONAME"].ToString(), VbStrConv.ProperCase) + "</td>");
                        sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData' style='vertical-align:top;'>" + dr["MHC_DESC"] + "</td>"));

                        sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData' style='vertical-align:top;'>" + ((dr["VAPPROVALREQ"].ToString() ?? "") == ("Y" ?? "") ? "Yes" : "") + "</td>"));
                        sbBody.AppendLine("<td class='TableData' style='vertical-align:top;'>" + dr["VISITTYPE"].ToString() + "</td>");

                        if (!Information.IsDBNull(dr["VISITREMARKS"]))
                        {
                            string replace, replaceR, replaceF;
                            // Remarks are HTML-encoded first and only then get line breaks, so the
                            // inserted br tags are not escaped. \r\n is replaced before lone \r
                            // and \n, so a Windows line ending becomes one break rather than two:
                            // "a\r\nb" gives "a<br />b".
                            replace = HttpUtility.HtmlEncode(dr["VISITREMARKS"].ToString());
                            replaceF = "";
                            replaceF = replace.Replace("\r\n", "<br />");

                            replaceR = replaceF.Replace("\r", "<br />");
                            replaceF = replaceR.Replace("\n", "<br />");
                            sbBody.AppendLine("<td class='TableData' style='vertical-align:top;'>" + replaceF + "</td>");
                        }
                        else
                            sbBody.AppendLine("<td class='TableData'></td>");

                        sbBody.AppendLine("</tr>");

                    }
                    sbBody.AppendLine("</table>");
                    sbBody.AppendLine("</div>");
                    sbBody.AppendLine("</div>");
                }

                // This clear matters: when there are no 'A' rows dt is not reassigned, and without
                // it the reference rows just printed would appear again as admission requests.
                dt.Clear();

                if ((dtReference.Select("VISITTYPECODE='A'", "VREQBYDATE desc").Length > 0))
                {
                    dt = dtReference.Select("VISITTYPECODE='A'", "VREQBYDATE desc").CopyToDataTable();
                }

                if (dt.Rows.Count > 0)
                {
                    sbBody.AppendLine("<div class='TSDashBoard SixtyPerW LGBorder clsrefreq  W98'>");
                    sbBody.AppendLine("<h4>ADMISSION REQUEST <img src='../img/minimize16.png' class='DocMaximize FLR' data-value=\"0\"  title='Minimize View' /></h4>");
                    sbBody.AppendLine("<div class='DashContent' style='margin-bottom: 0px;' >");
                    sbBody.AppendLine("<table class='TableData FS12 TableDataHover' cellspacing='0' cellpadding='5' style='width:100%;'>");
                    sbBody.AppendLine("<tr>");
                    sbBody.AppendLine("<td class='TableHead' style='width:5%;'>Sl#</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:10%;'>Req. To Date</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:15%;'>Referred To</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:15%;'>Hospital</td>");

                    sbBody.AppendLine("<td class='TableHead' style='width:5%;'>Approve Req.</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:12%;'>Type</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:38%;'>Remarks</td>");
                    sbBody.AppendLine("</tr>");

                    iCount = 0;
                    foreach (DataRow dr in dt.Rows)
                    {
                        iCount = iCount + 1;

                        sbBody.AppendLine("<tr>");
                        sbBody.AppendLine("<td class='TableData' style='vertical-align:top;'>" + iCount + "</td>");
                        sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData' style='vertical-align:top;'>" + dr["VREQTODATE"] + "</td>"));
                        sbBody.AppendLine("<td class='TableData' style='vertical-align:top;'> Dr. " + Strings.StrConv(dr["DOCTORTONAME"].ToString(), VbStrConv.ProperCase) + "</td>");
                        sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData' style='vertical-align:top;'>" + dr["MHC_DESC"] + "</td>"));

                        sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData' style='vertical-align:top;'>" + ((dr["VAPPROVALREQ"].ToString() ?? "") == ("Y" ?? "") ? "Yes" : "") + "</td>"));
                        sbBody.AppendLine("<td class='TableData' style='vertical-align:top;'>" + dr["VISITTYPE"].ToString() + "</td>");

                        if (!Information.IsDBNull(dr["VISITREMARKS"]))
                        {
                            string replace, replaceR, replaceF;
                            replace = HttpUtility.HtmlEncode(dr["VISITREMARKS"].ToString());
                            replaceF = "";
                            replaceF = replace.Replace("\r\n", "<br />");

                            replaceR = replaceF.Replace("\r", "<br />");
                            replaceF = replaceR.Replace("\n", "<br />");
                            sbBody.AppendLine("<td class='TableData' style='vertical-align:top;'>" + replaceF + "</td>");
                        }
                        else
                            sbBody.AppendLine("<td class='TableData'></td>");


                        sbBody.AppendLine("</tr>");

                    }
                    sbBody.AppendLine("</table>");
                    sbBody.AppendLine("</div>");
                    sbBody.AppendLine("</div>");
                }

                #endregion

                #region"Care Plan"
                bool bCarePlanShown = false;
                // dt now holds reference data, so the rounds rows are loaded again with the same
                // arguments used for the doctor notes.
                if ((Conversion.Val(sOpnKey) > 0) | (sAllData ?? "") == ("Y" ?? ""))
                {
                    dt = objIPRounds.GetRoundsofDoctor(((sAllData ?? "") == ("Y" ?? "") ? "" : Conversions.ToString(ipConsult.OpnKey)), ipConsult.PatientNo, 0, "S", Conversions.ToString((sAllData ?? "") == ("Y" ?? "") ? Request["IpNo"] : ""), "", "", "N");
                }
                // The panel opens only if at least one row has diet, nutrition, posted, desired or
                // care plan text or a nonzero pain score. The same test is repeated per row below,
                // so rows with none of these are left out of the table.
                if (dt != null && dt.Rows.Count > 0 && dt.Select("IRC_DIET is not null or irn_painscore<>0 or irc_nutrition  is not null or irc_posted  is not null or irc_desired  is not null or IRC_CAREPLAN  is not null", "").Length > 0)
                {

                    bCarePlanShown = true;
                    sbBody.AppendLine("<div class='TSDashBoard W98 LGBorder LGShadow W98'>");
                    sbBody.AppendLine("<h4>Care Plan</h4>");

                    sbBody.AppendLine("<div class='DashContent' style='margin-bottom: 0px;' >");
                    sbBody.AppendLine("<table class='TableData FS11 TableDataHover' style='width: 100%;'>");
                    sbBody.AppendLine("<tr>");
                    sbBody.AppendLine("<td class='TableHead'>Date</td>");
                    sbBody.AppendLine("<td class='TableHead'>Rounds Visit Time</td>");
                    sbBody.AppendLine("<td class='TableHead'>Care Plan</td>");
                    sbBody.AppendLine("<td class='TableHead'>Diet</td>");
                    sbBody.AppendLine("<td class='TableHead'> Pain Score</td>");
                    sbBody.AppendLine("<td class='TableHead'>Nutrition</td>");
                    sbBody.AppendLine("<td class='TableHead'>Posted For</td>");
                    sbBody.AppendLine("<td class='TableHead'> Desired Outcome</td>");
                    sbBody.AppendLine("<td class='TableHead'> Prepared By</td>");
                    sbBody.AppendLine("</tr>");
                    iIndex = 0;

                    foreach (DataRow dr in dt.Rows)
                    {
                        // Conversion.Val turns a null or non-numeric pain score into 0, so such a
                        // row is listed only if one of the other fields is filled.
                        if (!Information.IsDBNull(dr["IRC_DIET"]) | (Conversion.Val(dr["irn_painscore"]) != 0) | !Information.IsDBNull(dr["irc_nutrition"]) | !Information.IsDBNull(dr["irc_posted"]) | !Information.IsDBNull(dr["irc_desired"]) | !Information.IsDBNull(dr["IRC_CAREPLAN"]))
                        {
                            iIndex = iIndex + 1;
                            sbBody.AppendLine("<tr>");
                            sbBody.AppendLine("<td class='TableData' >");
                            if (!Information.IsDBNull(dr["IRD_ROUNDSDATE"]))
                            {
                                sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["IRD_ROUNDSDATE"]), "dd/MM/yyyy"));
                            }
                            else if (!Information.IsDBNull(dr["VSD_DATE"]))
                            {
                                sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["VSD_DATE"]), "dd/MM/yyyy"));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData' >");
                            if (!Information.IsDBNull(dr["IRD_ROUNDSDATE"]))
                            {
                                sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["IRD_ROUNDSDATE"]), "hh:mm:ss tt"));
                            }
                            else if (!Information.IsDBNull(dr["VSD_DATE"]))
                            {
                                sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["VSD_DATE"]), "hh:mm:ss tt"));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");
                            if (!Information.IsDBNull(dr["IRC_CAREPLAN"]))
                            {
                                sbBody.AppendLine(HttpUtility.HtmlEncode(Conversions.ToString(dr["IRC_CAREPLAN"])));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");
                            if (!Information.IsDBNull(dr["IRC_DIET"]))
                            {
                                sbBody.AppendLine(HttpUtility.HtmlEncode(Conversions.ToString(dr["IRC_DIET"])));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");
                            // Pain score 0 prints an empty cell and 11 prints NA; other values
                            // print as stored, so 7 prints 7.
                            if (!Information.IsDBNull(dr["irn_painscore"]))
                            {
                                if (Operators.ConditionalCompareObjectEqual(dr["irn_painscore"], 0, false))
                                {
                                    sbBody.AppendLine("");
                                }
                                else if (Operators.ConditionalCompareObjectEqual(dr["irn_painscore"], 11, false))
                                {
                                    sbBody.AppendLine("NA");
                                }
                                else
                                {
                                    sbBody.AppendLine(Conversions.ToString(dr["irn_painscore"]));
                                }
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");
                            if (!Information.IsDBNull(dr["irc_nutrition"]))
                            {
                                sbBody.AppendLine(HttpUtility.HtmlEncode(Conversions.ToString(dr["irc_nutrition"])));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");
                            if (!Information.IsDBNull(dr["irc_posted"]))
                            {
                                sbBody.AppendLine(HttpUtility.HtmlEncode(Conversions.ToString(dr["irc_posted"])));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");
                            if (!Information.IsDBNull(dr["irc_desired"]))
                            {
                                sbBody.AppendLine(HttpUtility.HtmlEncode(Conversions.ToString(dr["irc_desired"])));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");
                            if (!Information.IsDBNull(dr["DOC_NAME"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["DOC_NAME"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("</tr>");
                        }
                    }
                    // Only the table is closed inside the panel test; the two wrapper divs are
                    // closed just below when bCarePlanShown is set, which can only happen when dt
                    // had rows.
                    sbBody.AppendLine("</table>");
                }

                if (dt.Rows.Count > 0 & bCarePlanShown)
                {
                    sbBody.AppendLine("</div>");
                    sbBody.AppendLine("</div>");
                }

                #endregion

                #region "SURGERY REQUEST"
                TheaterBLL theater = new TheaterBLL();
                DataTable dtReqDetails = new DataTable();
                // Surgery requests are read by the IPno request value and the patient number;
                // dtTemp is a copy that feeds the distinct view below.
                dtReqDetails = theater.GetMasterData(Request["IPno"], sPatientNo, "", "", "");
                DataTable dtTemp = dtReqDetails.Copy();

                // assessmentEnable "Y" adds an Assessment Status column to the heading and to
                // every row; the two checks must stay in step or cells shift under the wrong
                // headings.
                string assessmentEnable = theater.GetAssessmentEnabled();
                string[] columns = { "ReqNo", "SurgeryName", "SurgeryCode", "SurgeryType", "SurgeryTypeCode", "DoctorCode", "DoctorName", "Priority", "AnsType", "SurgeryDate", "AnsTypeCode", "Remarks", "Saved", "Removed", "RQ_STATUS", "RequestStatus", "WoundLevel", "PaymentType", "SurgeryDuration", "SurgeryCptCode", "Assessmentstatus", "SRC_ASSESSTATUS", "SurgeryAliasName", "Reschedule", "Medical", "Surgical", "Obs", "AdmsnOthers", "AdmsnOthersDetails", "SRC_ACCOMODATIONTYPE", "Site", "Side", "SurgicalAssistant", "IsolationRoom", "PreAnaesthesiaApp", "BloodRequired", "NoofUnits", "Type", "BloodInvestigation", "SignificantMedical", "SS_CODE" };

                // ToTable with distinct set to true keeps one row per unique combination of the
                // listed columns, so rows identical in all of them print once. Every listed column
                // must exist in the loaded table, or ToTable throws.
                DataTable newdtSurgery = new DataView(dtTemp).ToTable(true, columns);

                if (newdtSurgery.Rows.Count > 0)
                {
                    sbBody.AppendLine("<div class='TSDashBoard SixtyPerW LGBorder  W98'>");
                    sbBody.AppendLine("<h4> SURGERY REQUEST <img src='../img/minimize16.png' border='0' class='DocMaximize FLR' data-value=\"0\" title='Minimize View' /></h4>");
                    sbBody.AppendLine("<div class='DashContent' style='margin-bottom: 0px;' >");
                    sbBody.AppendLine("<table class='TableData FS11 TableDataHover' cellspacing='0' cellpadding='5' style='width:100%;'>");
                    sbBody.AppendLine("<tr>");
                    sbBody.AppendLine("<td class='TableHead' style='width:5%;'>Sl#</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:15%;'>Req. To Date</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:15%;'>Referred To</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:25%;'>Requested Surgery</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:10%;'>Req. Status</td>");
                    if ((assessmentEnable ?? "") == ("Y" ?? ""))
                    {
                        sbBody.AppendLine("<td class='TableHead' style='width:15%;'>Assessment Status</td>");
                    }

                    sbBody.AppendLine("<td class='TableHead' style='width:15%;'>Remarks</td>");
                    sbBody.AppendLine("</tr>");

                    iIndex = 0;

                    foreach (DataRow dr in newdtSurgery.Rows)
                    {
                        iIndex = iIndex + 1;

                        sbBody.AppendLine("<tr>");
                        sbBody.AppendLine("<td class='TableData' style='vertical-align:top;'>" + iIndex + "</td>");
                        // SurgeryDate prints as date plus time with AM/PM, or empty when it is
                        // null.
                        sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData' style='vertical-align:top;'>" + (Information.IsDBNull(dr["SurgeryDate"]) ? "" : genFun.GetDateString(Conversions.ToDate(dr["SurgeryDate"]), "dd/MM/yyyy hh:mm:ss tt")) + "</td>"));
                        sbBody.AppendLine("<td class='TableData' style='vertical-align:top;'> Dr. " + Strings.StrConv(dr["DoctorName"].ToString(), VbStrConv.ProperCase) + "</td>");
                        sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData' style='vertical-align:top;'>" + dr["SurgeryName"] + "</td>"));
                        sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData' style='vertical-align:top;'>" + dr["RequestStatus"] + "</td>"));
                        if ((assessmentEnable ?? "") == ("Y" ?? ""))
                        {
                            sbBody.AppendLine("<td class='TableData' style='vertical-align:top;'>" + dr["Assessmentstatus"].ToString() + "</td>");
                        }
                        if (!Information.IsDBNull(dr["Remarks"]))
                        {
                            string replace, replaceR, replaceF;
                            replace = HttpUtility.HtmlEncode(dr["Remarks"].ToString());
                            replaceF = "";
                            replaceF = replace.Replace("\r\n", "<br />");

                            replaceR = replaceF.Replace("\r", "<br />");
                            replaceF = replaceR.Replace("\n", "<br />");
                            sbBody.AppendLine("<td class='TableData'  style='vertical-align:top;'>" + replaceF + "</td>");
                        }
                        else
                            sbBody.AppendLine("<td class='TableData'></td>");

                        sbBody.AppendLine("</tr>");
                    }

                    sbBody.AppendLine("</table>");
                    sbBody.AppendLine("</div>");
                    sbBody.AppendLine("</div>");
                }
                #endregion

                #region "Medicine Request - IN PATIENT"
                DataRow[] drCMFromOrder = null;
                // Prescriptions and the multi-dose schedule load only for a positive opn key; the
                // multi-dose table is consulted later for items flagged MultipleFreq.
                if (Conversion.Val(sOpnKey) > 0)
                {
                    dt = medReq.GetMedicineRequest(Conversions.ToString(ipConsult.OpnKey), "", false);
                    dtMultiDose = pres.LoadMultiDosage(ipConsult.OpnKey, "");
                }
                // Opens the Prescription panel. Its two wrapper divs are closed only after the
                // approval tables and Other Advices, by the same dt.Rows.Count test, so those are
                // rendered inside this panel when it is open.
                if (dt != null && dt.Rows.Count > 0)
                {
                    sbBody.AppendLine("<div class='TSDashBoard SixtyPerW LGBorder LGShadow W98'>");
                    sbBody.AppendLine("<h4>Prescription </h4>");
                    sbBody.AppendLine("<div class='DashContent' style='margin-bottom: 0px;' >");
                    sbBody.AppendLine("<table class='TableData FS11 TableDataHover' style='width: 100%;'>");
                    sbBody.AppendLine("<tr>");
                    sbBody.AppendLine("<td class='TableHead' style='width:2%;'>Sl#</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:34%;'>Medicine</td>");

                    // The Dosage and Period headings are conditional, and every row writes those
                    // cells under the same IsHidePrescriptionColumns test, so rows and headings
                    // keep the same column count.
                    if (!IsHidePrescriptionColumns) sbBody.AppendLine("<td class='TableHead' style='width:6%;'>Dosage</td>");

                    sbBody.AppendLine("<td class='TableHead' style='width:12%;'>Frequency</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:11%;'>Route</td>");
                    if (!IsHidePrescriptionColumns) sbBody.AppendLine("<td class='TableHead'  style='text-align:left;width:10%;'>Period</td>");

                    sbBody.AppendLine("<td class='TableHead' style='width:15%;'>Remarks</td>");
                    sbBody.AppendLine("<td class='TableHead' style='width:10%;'>Status</td>");

                    sbBody.AppendLine("</tr>");

                    iIndex = 0;
                    // reqdate and strMedicineRequest group rows by request time: whenever a row's
                    // time differs from the previous row's, a header row with the time,
                    // prescribing doctor and entering user is inserted. strMedicineRequest starts
                    // empty, so the first row always gets a header. Example: rows at 10:15:00 AM,
                    // 10:15:00 AM and 02:30:00 PM produce two headers.
                    var reqdate = "";
                    foreach (DataRow dr in dt.Rows)
                    {
                        iIndex = iIndex + 1;
                        if (!Information.IsDBNull(dr["Dosage"]))
                        {
                            patDose = Conversion.Val(dr["Dosage"]);
                        }
                        else
                        {
                            patDose = 0;
                        }
                        // Only the hh:mm:ss tt part of Reqdate is kept, formatted with the
                        // invariant culture, so the comparison ignores the date and the server
                        // culture.
                        reqdate = Conversions.ToDate(dr["Reqdate"]).ToString("hh:mm:ss tt", CultureInfo.InvariantCulture);

                        if (reqdate != strMedicineRequest)
                        {
                            sbBody.AppendLine("<tr class='DataRow' >");
                            sbBody.AppendLine("<td ></td>");
                            sbBody.AppendLine(Conversions.ToString("<td colspan='7' ><label id='reqDateClass' style='font-size:12px;font-weight:bold;'>" + reqdate + "</label><label>  For <b>Dr." + dr["docname"] + "</b>   Entered by <b>" + dr["username"] + "</b></label></td>"));
                            sbBody.AppendLine("</tr>");

                        }

                        // Rows with IMC_STATUS "N" get the strike-through class unless ADV_STATUS
                        // is 1; all other rows have no class attribute.
                        sbBody.AppendLine(Conversions.ToString("" + "<tr " + (Operators.ConditionalCompareObjectEqual(dr["IMC_STATUS"], "N", false) ? (Operators.ConditionalCompareObjectEqual(dr["ADV_STATUS"], 1, false) ? "" : "class='DataRow ClsItemStrike'") : "") + ">"));

                        sbBody.AppendLine("<td class='TableData'>" + iIndex + "</td>");
                        // sPrescCapital "Y" prints the names as stored; any other value
                        // proper-cases them. With the columns hidden the cell shows MedicineName
                        // and puts the generic name in a title tooltip; otherwise it reads
                        // "generic (medicine)".
                        if ((sPrescCapital ?? "") == ("Y" ?? ""))
                        {
                            if (IsHidePrescriptionColumns) sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData' title='Generic: " + dr["GenericName"] + "'>" + dr["MedicineName"] + "</td>"));
                            else sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData'>" + dr["GenericName"] + " (" + dr["MedicineName"] + ")</td>"));

                        }
                        else
                        {
                            if (IsHidePrescriptionColumns) sbBody.AppendLine("<td class='TableData' title='Generic: " + Strings.StrConv(Conversions.ToString(dr["GenericName"]), VbStrConv.ProperCase) + "'>" + Strings.StrConv(Conversions.ToString(dr["MedicineName"]), VbStrConv.ProperCase) + "</td>");

                            else sbBody.AppendLine("<td class='TableData'>" + Strings.StrConv(Conversions.ToString(dr["GenericName"]), VbStrConv.ProperCase) + " (" + Strings.StrConv(Conversions.ToString(dr["MedicineName"]), VbStrConv.ProperCase) + ")</td>");
                        }
                        // Items with MultipleFreq "true" take their frequency and doses from the
                        // multi-dose rows that share their ItemCode.
                        if (!Information.IsDBNull(dr["MultipleFreq"]) && Operators.ConditionalCompareObjectEqual(dr["MultipleFreq"], "true", false))
                        {
                            if (dtMultiDose != null && dtMultiDose.Rows.Count > 0)
                            {
                                drCMFromOrder = dtMultiDose.Select(Conversions.ToString("ItemCode='" + dr["ItemCode"] + "'"), "");
                            }
                            string sFrequency = "";
                            string sdoses = "";
                            bool bShowDoses = true;
                            if (drCMFromOrder != null && drCMFromOrder.Length > 0)
                            {

                                int iDoseCount = 0;
                                // Each matching dose row adds a frequency line built from its
                                // columns 7, 3 and 5 separated by two spaces, and its Dose to a
                                // second list; both lists end each entry with a br tag.
                                foreach (DataRow dataRow in drCMFromOrder)
                                {
                                    if (iDoseCount == 0)
                                    {
                                        sFrequency = Conversions.ToString(dataRow[7] + "  " + dataRow[3] + "  " + dataRow[5] + "<br/>");
                                    }
                                    else
                                    {
                                        sFrequency = Conversions.ToString(sFrequency + dataRow[7] + "  " + dataRow[3] + "  " + dataRow[5] + "<br/>");
                                    }
                                    iDoseCount = iDoseCount + 1;
                                    sdoses = Conversions.ToString(sdoses + dataRow["Dose"] + "<br/>");
                                    // A single dose that is missing, zero or non-numeric (Val
                                    // gives 0) turns off the per-dose list, and the item's own
                                    // Dosage is shown instead. Example: doses 1 and 0.5 print
                                    // "1<br/>0.5<br/>", while doses 1 and 0 print the row's
                                    // Dosage.
                                    if (!(Conversion.Val(dataRow["Dose"]) > 0))
                                    {
                                        bShowDoses = false;
                                    }
                                }

                                if (!(IsHidePrescriptionColumns))
                                {
                                    if (bShowDoses)
                                    {
                                        sbBody.AppendLine("<td class='TableData' style='text-align:center'>" + sdoses + " </td>");
                                    }
                                    else
                                    {
                                        sbBody.AppendLine("<td class='TableData' style='text-align:center'>" + patDose + " </td>");
                                    }
                                }
                                sbBody.AppendLine(Conversions.ToString("<td class='TableData'>" + sFrequency + "</td>"));
                            }
                            // When no dose rows matched, sFrequency is still empty, so the row
                            // gets its Dosage and an empty Frequency cell, keeping the column
                            // count equal to the heading.
                            if (sFrequency == "")
                            {
                                if (!(IsHidePrescriptionColumns)) sbBody.AppendLine("<td class='TableData' style='text-align:center'>" + patDose + " </td>");
                                sbBody.AppendLine(Conversions.ToString("<td class='TableData'></td>"));
                            }

                        }
                        else
                        {
                            if (!(IsHidePrescriptionColumns)) sbBody.AppendLine("<td class='TableData' style='text-align:center'>" + patDose + " </td>");
                            sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData'>" + (Information.IsDBNull(dr["Frequency"]) ? "" : dr["Frequency"]) + "</td>"));

                        }
                        sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData'>" + (Information.IsDBNull(dr["Route"]) ? "" : dr["Route"]) + "</td>"));

                        // Period type "T" with a Period of 0 prints only PeriodTypeDesc; otherwise
                        // Period and PeriodTypeDesc are joined by a space, so Period 5 prints "5 "
                        // followed by the description. With the columns hidden neither branch
                        // writes a cell.
                        if (!(IsHidePrescriptionColumns) && (((!Information.IsDBNull(dr["PeriodType"]) && Operators.ConditionalCompareObjectEqual(dr["PeriodType"], "T", false)) && !Information.IsDBNull(dr["Period"])) && Operators.ConditionalCompareObjectEqual(dr["Period"], 0, false)))
                        {
                            sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData' style='text-align:left'>" + (Information.IsDBNull(dr["PeriodTypeDesc"]) ? "" : dr["PeriodTypeDesc"]) + "</td>"));
                        }
                        else if (!IsHidePrescriptionColumns) sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData' style='text-align:left'>" + (Information.IsDBNull(dr["Period"]) ? "" : dr["Period"]) + " " + (Information.IsDBNull(dr["PeriodTypeDesc"]) ? "" : dr["PeriodTypeDesc"]) + "</td>"));


                        sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData'>" + (Information.IsDBNull(dr["Remarks"]) ? "" : HttpUtility.HtmlEncode(Conversions.ToString(dr["Remarks"]))) + "</td>"));
                        s = "";
                        // ADV_STATUS values 1 to 5 map to Stop, Continue, Stop After Course, Stat
                        // & Continue and Stat; any other value, including null, leaves Status
                        // empty. The approval table repeats this mapping.
                        if (Operators.ConditionalCompareObjectEqual(dr["ADV_STATUS"], 1, false))
                        {
                            s = "Stop";
                        }
                        else if (Operators.ConditionalCompareObjectEqual(dr["ADV_STATUS"], 2, false))
                        {
                            s = "Continue";
                        }
                        else if (Operators.ConditionalCompareObjectEqual(dr["ADV_STATUS"], 3, false))
                        {
                            s = "Stop After Course";
                        }
                        else if (Operators.ConditionalCompareObjectEqual(dr["ADV_STATUS"], 4, false))
                        {
                            s = "Stat & Continue";
                        }
                        else if (Operators.ConditionalCompareObjectEqual(dr["ADV_STATUS"], 5, false))
                        {
                            s = "Stat";
                        }
                        sbBody.AppendLine("<td class='TableData'>" + s + "</td>");



                        sbBody.AppendLine("</tr>");
                        // Stored after the row is written, so the next row's time is compared with
                        // this one.
                        strMedicineRequest = reqdate;
                    }
                    sbBody.AppendLine("</table>");

                }



                //************** REPRESENTATION OF DATA FOR APPROVED PICKUP WITH CHANGES ***************
                dtApprove = new DataTable();
                String color = "";
                if (Conversion.Val(sOpnKey) > 0)
                {
                    // The key passes through Val and back to text, so "00123" is sent as "123";
                    // the call runs only when Val is positive.
                    dtApprove = medReq.GetApprovedPrescriptions(Conversions.ToString(Conversion.Val(sOpnKey)));
                }
                if (dtApprove.Rows.Count > 0)
                {
                    // Rows whose NEWOREDIT_ITEM is not 'P' mark changes. With none, only the
                    // approval caption with approver and time is printed; otherwise the full table
                    // of approved items follows.
                    drApprove = dtApprove.Select("NEWOREDIT_ITEM<>'P'", "");

                    if (drApprove != null && drApprove.Count() == 0)
                    {
                        sbBody.AppendLine(Conversions.ToString("" + "<table class='TableData FS11 TableDataHover' style='width:100%;'>"));
                        sbBody.AppendLine("<caption style='color: rgb(241, 65, 31);font-weight: bold;text-align: left;'>Prescription Approved.</caption>");
                        // The approver comes from the first approved row's do_code and the time
                        // from its edt_date, formatted with the invariant culture so AM/PM text
                        // does not depend on the server culture.
                        dtDoctor = objDoctor.GetDatatable(Conversions.ToString("" + "A.DO_CODE = '" + dtApprove.Rows[0]["do_code"] + "'"), "", "", "");
                        sbBody.AppendLine("<caption style='color: rgb(241, 65, 31);font-weight: bold;text-align: left;'> Approved By Dr. " + dtDoctor.Rows[0]["DocName"].ToString() + " - " + Conversions.ToDate(dtApprove.Rows[0]["edt_date"]).ToString("dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture) + "</caption>");
                        sbBody.AppendLine("</table>");
                    }
                    else if (dtApprove != null && dtApprove.Rows.Count > 0)
                    {
                        sbBody.AppendLine(Conversions.ToString("" + "<table class='TableData FS11 TableDataHover' style='width:100%;'>"));
                        sbBody.AppendLine("<caption style='color: rgb(241, 65, 31);font-weight: bold;text-align: left;'>Prescription Approved with Changes</caption>");
                        dtDoctor = objDoctor.GetDatatable(Conversions.ToString("" + "A.DO_CODE = '" + dtApprove.Rows[0]["do_code"] + "'"), "", "", "");
                        sbBody.AppendLine("<caption style='color: rgb(241, 65, 31);font-weight: bold;text-align: left;'> Approved By Dr. " + dtDoctor.Rows[0]["DocName"].ToString() + " - " + Conversions.ToDate(dtApprove.Rows[0]["edt_date"]).ToString("dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture) + "</caption>");
                        sbBody.AppendLine("<tr>");
                        sbBody.AppendLine("<td class='TableHead'>Sl#</td>");
                        sbBody.AppendLine("<td class='TableHead'>Medicine</td>");

                        if (!IsHidePrescriptionColumns) sbBody.AppendLine("<td class='TableHead' style='text-align:center'>Dosage</td>");

                        sbBody.AppendLine("<td class='TableHead'>Frequency</td>");
                        sbBody.AppendLine("<td class='TableHead'>Route</td>");
                        if (!IsHidePrescriptionColumns) sbBody.AppendLine("<td class='TableHead' style='text-align:center'>Period</td>");

                        sbBody.AppendLine("<td class='TableHead'>Remarks</td>");
                        sbBody.AppendLine("<td class='TableHead'>Status</td>");

                        sbBody.AppendLine("</tr>");

                        iIndex = 0;
                        bool blnNew = false;
                        bool blnCancel = false;

                        foreach (DataRow dr in dtApprove.Rows)
                        {
                            iIndex = iIndex + 1;
                            if (!Information.IsDBNull(dr["Dosage"]))
                            {
                                patDose = Conversion.Val(dr["Dosage"]);
                            }
                            else
                            {
                                patDose = 0;
                            }
                            color = "";
                            // APPROVE "N" takes precedence, so an item that is both rejected and
                            // new is coloured as cancelled; otherwise NEWOREDIT_ITEM "N" colours
                            // it as new. The two flags drive the legend row after the table.
                            if (Operators.ConditionalCompareObjectEqual(dr["APPROVE"], "N", false))
                            {
                                color = "style='color: rgb(156, 93, 35);'";
                                blnCancel = true;
                            }
                            else if (Operators.ConditionalCompareObjectEqual(dr["NEWOREDIT_ITEM"], "N", false))
                            {
                                color = "style='color: rgb(28, 182, 71);'";
                                blnNew = true;
                            }
                            sbBody.AppendLine("<tr >");
                            sbBody.AppendLine("<td class='TableData'>" + iIndex + "</td>");
                            sbBody.AppendLine("<td " + color + " class='TableData'>" + Strings.StrConv(Conversions.ToString(dr["GenericName"]), VbStrConv.ProperCase) + " (" + Strings.StrConv(Conversions.ToString(dr["MedicineName"]), VbStrConv.ProperCase) + ")</td>");

                            if (!IsHidePrescriptionColumns) sbBody.AppendLine("<td " + color + " class='TableData'>" + Conversions.ToString(patDose) + "</td>");

                            sbBody.AppendLine(Conversions.ToString("" + "<td " + color + " class='TableData'>" + (Information.IsDBNull(dr["Frequency"]) ? "" : dr["Frequency"]) + "</td>"));
                            sbBody.AppendLine(Conversions.ToString("" + "<td " + color + " class='TableData'>" + (Information.IsDBNull(dr["Route"]) ? "" : dr["Route"]) + "</td>"));
                            // Unlike the main prescription table, the Period cell here shows only
                            // Period, without its description.
                            if (!IsHidePrescriptionColumns) sbBody.AppendLine(Conversions.ToString("" + "<td " + color + " class='TableData'>" + (Information.IsDBNull(dr["Period"]) ? "" : dr["Period"]) + "</td>"));

                            sbBody.AppendLine(Conversions.ToString("" + "<td " + color + " class='TableData'>" + (Information.IsDBNull(dr["Remarks"]) ? "" : HttpUtility.HtmlEncode(Conversions.ToString(dr["Remarks"]))) + "</td>"));
                            s = "";
                            if (Operators.ConditionalCompareObjectEqual(dr["ADV_STATUS"], 1, false))
                            {
                                s = "Stop";
                            }
                            else if (Operators.ConditionalCompareObjectEqual(dr["ADV_STATUS"], 2, false))
                            {
                                s = "Continue";
                            }
                            else if (Operators.ConditionalCompareObjectEqual(dr["ADV_STATUS"], 3, false))
                            {
                                s = "Stop After Course";
                            }
                            else if (Operators.ConditionalCompareObjectEqual(dr["ADV_STATUS"], 4, false))
                            {
                                s = "Stat & Continue";
                            }
                            else if (Operators.ConditionalCompareObjectEqual(dr["ADV_STATUS"], 5, false))
                            {
                                s = "Stat";
                            }
                            sbBody.AppendLine("<td " + color + " class='TableData'>" + s + "</td>");

                            sbBody.AppendLine("</tr>");
                        }
                        // The legend row appears only if some item was cancelled or new, with one
                        // cell for each flag that is set.
                        if (blnCancel | blnNew)
                        {
                            sbBody.AppendLine("<tr>");
                            if (blnCancel)
                            {
                                sbBody.AppendLine("<td style='color: rgb(156, 93, 35);' >[Cancelled]</td>");
                            }
                            if (blnNew)
                            {
                                sbBody.AppendLine("<td style='color: rgb(28, 182, 71);' >[New]</td>");
                            }
                            sbBody.AppendLine("</tr>");
                        }
                        sbBody.AppendLine("</table>");
                    }
                }
                #endregion
                // Other Advices text is trimmed and HTML-encoded, and it is written whether or not
                // the Prescription panel was opened.
                if (!Information.IsNothing(ipConsult) && ipConsult.IPOthrAdvice.Trim().Length > 0)
                {
                    sbBody.AppendLine("<div class='SubText'> Other Advices </div><br />");
                    sbBody.AppendLine("<div class='divArticle' >");
                    sbBody.AppendLine(HttpUtility.HtmlEncode(ipConsult.IPOthrAdvice.Trim()));
                    sbBody.AppendLine("</div>");
                }
                // Closes the Prescription panel. The test matches the opening one because nothing
                // between them reassigns dt.
                if (dt.Rows.Count > 0)
                {
                    sbBody.AppendLine("</div>");
                    sbBody.AppendLine("</div>");
                }
                #region "Special care Instrcutions"
                // dIpDate, first parsed from the IpDate request value, is replaced here by the
                // visit date with its time dropped before special care instructions are loaded.
                genFun.ConvertToDate(ipConsult.VisitDate.ToString("dd/MM/yyyy"), ref dIpDate, "dd/MM/yyyy");
                sbBody.AppendLine(GenerateSpecialCareInstructionsList(Request["IpNo"], dIpDate));

                #endregion




                // Vitals are skipped when CallFrom is "PR"; otherwise they are read by the
                // consultation's VisitSlNo and VisitDate with mode "N".
                if ((Request["CallFrom"] ?? "") != ("PR" ?? ""))
                {
                    #region"VITALS"
                    dt = objVitals.GetIPPatientVitals(ipConsult.VisitSlNo, ipConsult.VisitDate, "N", "");
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // The vitals panel is wrapped in a one-cell outer table, which the
                        // combined closing tags after the inner table shut again.
                        sbBody.AppendLine("<table style='width:100%;'><tr><td><div class='TSDashBoard W98 LGBorder LGShadow W98' style='overflow: visible'> ");
                        sbBody.AppendLine("<h4>Vital Signs</h4>");
                        sbBody.AppendLine("<div class='DashContent' style='margin-bottom: 0px; overflow: visible'>");
                    }


                    if (dt != null && dt.Rows.Count > 0)
                    {
                        sbBody.AppendLine("<table class='TableData FS11 TableDataHover' style='width:100%;'>");
                        sbBody.AppendLine("<tr>");
                        sbBody.AppendLine("<td class='TableHead'>Time</td>");
                        sbBody.AppendLine("<td class='TableHead'>BP<br/>(mm/Hg)</td>");
                        sbBody.AppendLine("<td class='TableHead'>Pulse<br/>(/min)</td>");
                        // Only the heading changes with the hospital's temperature unit; the
                        // Temperature values are printed as stored.
                        if ((hospSetting.DefaultUnitOfTemp ?? "") == ("C" ?? ""))
                        {
                            sbBody.AppendLine("<td class='TableHead'>TMP<br/>(<sup>o</sup>C)</td>");
                        }
                        else
                        {
                            sbBody.AppendLine("<td class='TableHead'>TMP<br/>(<sup>o</sup>F)</td>");
                        }
                        sbBody.AppendLine("<td class='TableHead'>RSP<br/>(/min)</td>");
                        sbBody.AppendLine("<td class='TableHead'>Weight(kg)</td>");
                        sbBody.AppendLine("<td class='TableHead'>Height(cm)</td>");
                        sbBody.AppendLine("<td class='TableHead'>SPO<sub>2</sub><br/>(%)</td>");
                        sbBody.AppendLine("<td class='TableHead'>PCO<sub>2</sub><br/>(%)</td>");
                        sbBody.AppendLine("<td class='TableHead'>CVP<br/>(mm/H<sub>2</sub>O)</td>");
                        sbBody.AppendLine("<td class='TableHead'>ETCO<sub>2</sub><br/>(%)</td>");
                        sbBody.AppendLine("<td class='TableHead'>HCO<sub>3</sub><br/>(%)</td>");
                        sbBody.AppendLine("<td class='TableHead'>pH<br/>(mol/L)</td>");
                        sbBody.AppendLine("<td class='TableHead'>FHS<br/>(bpm)</td>");
                        sbBody.AppendLine("<td class='TableHead'>RBS<br/>(mg/dL)</td>");
                        sbBody.AppendLine("<td class='TableHead' title='Head Circumference'>H C<br/>(cm)</td>");
                        sbBody.AppendLine("<td class='TableHead' title=' Apgar Score'>A S</td>");
                        sbBody.AppendLine("<td class='TableHead' title='Abdominal Girth'>A G<br/>(cm)</td>");
                        sbBody.AppendLine("<td class='TableHead Hidevitalcol flagclass'>Bowel Washing</td>");
                        sbBody.AppendLine("</tr>");

                        iIndex = 0;

                        foreach (DataRow dr in dt.Rows)
                        {
                            iIndex = iIndex + 1;

                            sbBody.AppendLine("<tr>");
                            sbBody.AppendLine("<td class='TableData'>");
                            sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["VTD_DATE"]), "hh:mm:ss tt"));
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData' style='text-align:left'>");
                            // BP prints as "SBP - DBP", and the dash appears only when both parts
                            // exist, so 120 and 80 give "120 - 80" while a lone diastolic 80
                            // prints just "80".
                            if (!Information.IsDBNull(dr["SBP"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["SBP"]));
                            }
                            if (!Information.IsDBNull(dr["DBP"]))
                            {
                                if (!Information.IsDBNull(dr["SBP"]))
                                {
                                    sbBody.AppendLine(" - ");
                                }
                                sbBody.AppendLine(Conversions.ToString(dr["DBP"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData' style='text-align:left'>");
                            if (!Information.IsDBNull(dr["Pulse"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["Pulse"]));
                            }
                            sbBody.AppendLine("</td>");

                            sbBody.AppendLine("<td class='TableData' style='text-align:left'>");
                            if (!Information.IsDBNull(dr["Temperature"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["Temperature"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData' style='text-align:left'>");
                            if (!Information.IsDBNull(dr["Respiration"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["Respiration"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData' style='text-align:left'>");
                            // Weight and height go through Val, so a null or 0 leaves the cell
                            // blank instead of printing 0.
                            if (Conversion.Val(dr["VTN_WEIGHT"]) != 0)
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["VTN_WEIGHT"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData' style='text-align:left'>");
                            if (Conversion.Val(dr["VTN_HEIGHT"]) != 0)
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["VTN_HEIGHT"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'style='text-align:left'>");
                            if (!Information.IsDBNull(dr["SPO2"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["SPO2"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'style='text-align:left'>");
                            if (!Information.IsDBNull(dr["PCO2"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["PCO2"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'style='text-align:left'>");
                            if (!Information.IsDBNull(dr["CVP"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["CVP"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'style='text-align:left'>");
                            if (!Information.IsDBNull(dr["ETCO2"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["ETCO2"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'style='text-align:left'>");
                            if (!Information.IsDBNull(dr["HCO3"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["HCO3"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'style='text-align:left'>");
                            if (!Information.IsDBNull(dr["PH"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["PH"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'style='text-align:left'>");
                            if (!Information.IsDBNull(dr["FHS"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["FHS"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'style='text-align:left'>");
                            if (!Information.IsDBNull(dr["RBS"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["RBS"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'style='text-align:left'>");
                            if (!Information.IsDBNull(dr["VTN_HC"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["VTN_HC"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'style='text-align:left'>");
                            if (!Information.IsDBNull(dr["VTN_APGAR"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["VTN_APGAR"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'style='text-align:left'>");
                            if (!Information.IsDBNull(dr["VTN_ABDOMGIRTH"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["VTN_ABDOMGIRTH"]));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData Hidevitalcol flagclass' style='text-align:center'>");
                            if (!Information.IsDBNull(dr["BowelWash"]))
                            {
                                // Bowel wash "Y" prints Yes and any other non-null value prints
                                // No; the cell carries the Hidevitalcol class shared with its
                                // heading.
                                sbBody.AppendLine(Conversions.ToString(Operators.ConditionalCompareObjectEqual(dr["BowelWash"], "Y", false) ? "Yes" : "No"));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("</tr>");
                        }
                        sbBody.AppendLine("</table>");
                        sbBody.AppendLine("</div>");
                        sbBody.AppendLine("</div></td></tr></table>");
                    }
                    #endregion
                }



                EMRIPDynamicPageDisplayBLL emrDyn = new EMRIPDynamicPageDisplayBLL();
                if (!(Information.IsNothing(Request.QueryString["DoCode"])))
                {
                    docode1 = Request.QueryString["DoCode"];
                }


                // Dynamic display content needs both IpNo and Mode. The returned control is
                // rendered to a string through an HtmlTextWriter and appended only when it has
                // content.
                if (!Information.IsNothing(Request["IpNo"]) & !Information.IsNothing(Request["Mode"]))
                {
                    sIpNo = Request["IpNo"];
                    sMode = Request["Mode"];
                    sCallFrom = Request["CallFrom"];

                    genFun.ConvertToDate(ipConsult.VisitDate.ToString("dd/MM/yyyy"), ref dSelDate, "dd/MM/yyyy");
                    HtmlGenericControl divDynamic = emrDyn.GetHTMLDataForDynamicDisplay(sIpNo, sMode, dSelDate, docode1, sCallFrom, "", sOpnKey, "");
                    if (!(Information.IsNothing(divDynamic)))
                    {
                        var sw = new StringWriter();
                        var htw = new HtmlTextWriter(sw);
                        divDynamic.RenderControl(htw);

                        // The raw string is tested for emptiness and the trimmed string against an
                        // empty div, so an empty div surrounded by whitespace also counts as
                        // empty.
                        if ((sw.ToString() ?? "") != ("" ?? "") && (sw.ToString().Trim() ?? "") != ("<div></div>" ?? ""))
                        {
                            sbBody.AppendLine(sw.ToString());
                        }
                    }
                }

                // "Consultation" is the form action used both to select the saved dynamic forms
                // and to print each one.
                sFormAction = "Consultation";


                if (!Information.IsNothing(Request["SelDate"]))
                {
                    if (!genFun.ConvertToDate(Request["SelDate"], ref dRequestSelDate, "dd/MM/yyyy"))
                    {
                        dRequestSelDate = default(DateTime);
                    }
                }
                if (!Information.IsNothing(Request["pt_no"]))
                {
                    sPtNo = Request["pt_no"];
                }
                if (!Information.IsNothing(Request["IpNo"]))
                {
                    sIpNumber = Request["IpNo"];
                }
                if (!Information.IsNothing(Session["HoCode"]))
                {
                    sHOCode = Conversions.ToString(Session["HoCode"]);
                }

                objPGdto = new EMRIPDynamicPageGenerationDto();
                objBll = new EMRIPDynamicPageGenerationBLL();


                dt = new DataTable();
                // For the whole admission the date is DateTime.MinValue and no opn key is passed;
                // for one consultation the SelDate value and sOpnKey narrow the saved forms.
                if ((sAllData ?? "") == ("Y" ?? ""))
                {
                    dt = objBll.GetEdnTypeofSavedData(sPtNo, "", "", sHOCode, sIpNumber, sFormAction, DateTime.MinValue, "", "IP", "", "", "");
                }
                else
                {

                    dt = objBll.GetEdnTypeofSavedData(sPtNo, "", "", sHOCode, sIpNumber, sFormAction, dRequestSelDate, "", "IP", "", "", sOpnKey);
                }
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Each saved form row fills the shared DTO from EDN_TYPE, DO_CODE, ICN_SLNO
                    // and OPN_KEY, with null columns becoming empty strings, and is printed into
                    // its own panel titled by the upper-cased EDC_REPKEY.
                    for (iIndex = 0; iIndex <= dt.Rows.Count - 1; iIndex++)
                    {
                        objPGdto.EdnType = dt.Rows[iIndex]["EDN_TYPE"].ToString();
                        objPGdto.IpNo = sIpNumber ?? "";
                        objPGdto.OPIP = "IP";
                        objPGdto.VisitSlNo = "";
                        objPGdto.DoctorCode = Conversions.ToString(!Information.IsDBNull(dt.Rows[iIndex]["DO_CODE"]) ? dt.Rows[iIndex]["DO_CODE"].ToString() : "");
                        objPGdto.PtNo = sPtNo;
                        objPGdto.IcnSlno = Conversions.ToString(!Information.IsDBNull(dt.Rows[iIndex]["ICN_SLNO"]) ? dt.Rows[iIndex]["ICN_SLNO"].ToString() : "");
                        objPGdto.DFC_SLNO = "";
                        objPGdto.OpnKey = Conversions.ToString(!Information.IsDBNull(dt.Rows[iIndex]["OPN_KEY"]) ? dt.Rows[iIndex]["OPN_KEY"].ToString() : "");
                        objPGdto.FormAction = sFormAction;

                        sResult = objBll.LoadHTMLForDynamicPagePrint(objPGdto, null, false, "");

                        sbBody.AppendLine("<div class='TSDashBoard SixtyPerW LGBorder W98' id='divDynamicPages' style='margin-top:10px;box-sizing: border-box;margin-right: 0px;'>");
                        sbBody.AppendLine(Conversions.ToString("<h4>" + (Information.IsDBNull(dt.Rows[iIndex]["EDC_REPKEY"]) ? "" : dt.Rows[iIndex]["EDC_REPKEY"].ToString().ToUpper()) + "</h4>"));
                        sbBody.AppendLine("<div class='' style='margin-bottom: 0px;margin-top:0px;' >");
                        sbBody.AppendLine(sResult);
                        sbBody.AppendLine("</div></div>");
                    }
                }
            }

            #region"Investigations"
            // Investigations run on every call, even when the large block above was skipped.
            s = "";
            DateTime dAdmitDate = default(DateTime);

            if ((sAllData ?? "") == ("Y" ?? ""))
            {
                // AdmitDate falls back to today when it does not parse as dd/MM/yyyy; the range
                // from that date to today is passed as strings made by Conversions.ToString.
                if (!genFun.ConvertToDate(Request["AdmitDate"], ref dAdmitDate, "dd/MM/yyyy"))
                {
                    dAdmitDate = DateTime.Today;
                }
                dtInv = objInv.LoadInvestigations(0, InvestigationDto.InvestigationType.All, Request["IpNo"], Conversions.ToString(dAdmitDate), Conversions.ToString(DateTime.Today), Request["DoCode"]);
            }
            else
            {
                // For a single consultation the investigations are selected by opn key and the
                // DoCode value alone, with no IpNo or date range.
                dtInv = objInv.LoadInvestigations(Convert.ToInt64(Math.Round(Conversion.Val(sOpnKey))), InvestigationDto.InvestigationType.All, null, null, null, Request["DoCode"]);
            }
            if (dtInv.Rows.Count > 0)
            {
                sbBody.AppendLine("<div class='TSDashBoard LGBorder LGShadow W60 W98'>");
                sbBody.AppendLine("<h4>Investigation Orders </h4>");
                sbBody.AppendLine("<div class='DashContent' style='margin-bottom: 0px;' >");
                sbBody.AppendLine("<table class='TableData' style='width:100%;'>");
                sbBody.AppendLine("<tr>");
                sbBody.AppendLine("<th class='TableHead' align='left' style='width:5px;'>Sl#</th>");
                sbBody.AppendLine("<th class='TableHead' align='left;'  style='text-align:left;' >Date and Time</th>");
                sbBody.AppendLine("<th class='TableHead' align='left;'  style='text-align:left;' >Description</th>");
                sbBody.AppendLine("<th class='TableHead' align='left' style='' >Remarks</th>");
                sbBody.AppendLine("<th class='TableHead' align='left' style='' >Priority</th>");
                // The last heading cell names the doctor from the first sorted-out row of dtInv
                // only; rows with another DocName do not change it.
                if (!Information.IsDBNull(dtInv.Rows[0]["DocName"]))
                {
                    sbBody.AppendLine(Conversions.ToString("" + "<th class='TableHead' align='left' style='' ><b> For Dr." + dtInv.Rows[0]["DocName"] + "</b></th>"));
                }
                else
                {
                    sbBody.AppendLine("<th class='TableHead' align='left' style='' ></th>");
                }
                sbBody.AppendLine("</tr>");
            }

            string sProcName = "";
            string sPrevProcName = "";
            int iInvIndex = 0;
            DateTime dReqDate = default(DateTime);
            // Rows are sorted newest ReqDate first, then by PROCNAME, and a bold group row is
            // inserted each time PROCNAME differs from the previous row's. PROCEDURE and TREATMENT
            // get expanded captions and other names print as they are with < and > escaped.
            // Because the date sorts first, the same name can head several groups, for example
            // PROCEDURE, TREATMENT, PROCEDURE across three dates.
            DataRow[] drInv = dtInv.Select("", "ReqDate desc,PROCNAME Asc");
            for (int i = 0; i <= drInv.Length - 1; i++)
            {
                var dr = drInv[i];
                if (!Information.IsDBNull(dr["DocName"]))
                {
                    strCaption = Conversions.ToString(dr["DocName"]);
                }
                if (!Information.IsDBNull(dr["UserName"]))
                {
                    s = Conversions.ToString(dr["UserName"]);
                }
                sProcName = Conversions.ToString(Interaction.IIf(Information.IsDBNull(dr["PROCNAME"]), "", dr["PROCNAME"]));
                if ((sProcName ?? "") != (sPrevProcName ?? ""))
                {
                    sPrevProcName = Conversions.ToString(Interaction.IIf(Information.IsDBNull(dr["PROCNAME"]), "", dr["PROCNAME"]));
                    sbBody.AppendLine("<tr>");
                    if (Operators.ConditionalCompareObjectEqual(dr["PROCNAME"], "PROCEDURE", false))
                    {
                        strCaption = "INVESTIGATIVE PROCEDURE";
                    }
                    else if (Operators.ConditionalCompareObjectEqual(dr["PROCNAME"], "TREATMENT", false))
                    {
                        strCaption = "TREATMENT PROCEDURE";
                    }
                    else
                    {
                        strCaption = Conversions.ToString(Interaction.IIf(Information.IsDBNull(dr["PROCNAME"]), "", dr["PROCNAME"]));
                    }

                    sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData' style='color:#000203;font-weight:bold;text-align:left;padding:5px;' colspan='6' >" + strCaption.Replace("<", "&lt;").Replace(">", "&gt;") + "</td>"));
                    sbBody.AppendLine("</tr>");

                }
                iInvIndex = iInvIndex + 1;
                sbBody.AppendLine("<tr>");
                sbBody.AppendLine("<td class='TableData'>" + iInvIndex + "</td>");
                // ReqDate is reparsed with the dd/MM/yyyy hh:mm:ss tt pattern and printed again in
                // that pattern with the invariant culture.
                genFun.ConvertToDate(Conversions.ToString(dr["ReqDate"]), ref dReqDate, "dd/MM/yyyy hh:mm:ss tt");
                sbBody.AppendLine("<td class='TableData' style='text-align:left;'>" + dReqDate.ToString("dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture) + "</td>");
                // Future requests, with IsFutureRequest "true" and a FutureDate, add a red
                // "Requested for" note after the proper-cased description.
                if (!Information.IsDBNull(dr["IsFutureRequest"]) && Operators.ConditionalCompareObjectEqual(dr["IsFutureRequest"], "true", false) && !Information.IsDBNull(dr["FutureDate"]))
                {
                    sbBody.AppendLine("<td class='TableData' style='text-align:left;'>" + Strings.StrConv(dr["Description"].ToString().Replace("<", "&lt;").Replace(">", "&gt;"), VbStrConv.ProperCase) + "<span style='color:red;'> (Requested for " + dr["FutureDate"] + ")</span></td>");
                }
                else
                {
                    sbBody.AppendLine("<td class='TableData' style='text-align:left;'>" + Strings.StrConv(dr["Description"].ToString().Replace("<", "&lt;").Replace(">", "&gt;"), VbStrConv.ProperCase) + "</td>");
                }
                sbBody.AppendLine(Conversions.ToString("" + "<td class='TableData' style='word-break:break-word;'>" + (Information.IsDBNull(dr["Remarks"]) ? "" : dr["Remarks"].ToString().Replace("<", "&lt;").Replace(">", "&gt;")) + "</td>"));
                s = "";
                // Appending "" turns a DBNull priority into an empty string, so a null priority,
                // like any value other than H or S, prints Routine.
                if ((dr["PROCD_PRIORITY"] + "" ?? "") == ("H" ?? ""))
                {
                    s = "Urgent";
                }
                else if ((dr["PROCD_PRIORITY"] + "" ?? "") == ("S" ?? ""))
                {
                    s = "Stat";
                }
                else
                {
                    s = "Routine";
                }

                sbBody.AppendLine("<td class='TableData' style='word-break:break-word;'>" + s + "</td>");

                sbBody.AppendLine("<td class='TableData' style='word-break:break-word;'>Entered by: <b>" + (Information.IsDBNull(dr["UserName"]) ? "" : dr["UserName"]) + "</b></td>"); sbBody.AppendLine("</tr>");
            }

            if (dtInv.Rows.Count > 0)
            {
                sbBody.AppendLine("</table>");
            }

            // Other investigation text is tested with Length and not Trim, so whitespace-only text
            // still prints the Other table; when there are no coded investigations it appears
            // without the surrounding panel.
            if (!(Information.IsNothing(ipConsult)) && (ipConsult.IPOthrInvestigation.Length > 0))
            {
                sbBody.AppendLine("<table style='width:100%;margin-top:10px;margin-bottom:10px;'>");
                sbBody.AppendLine("<tr>");
                sbBody.AppendLine("<td class='TableData' style='width:50%;font-weight:bold;font-size:12px;color:Maroon;border-bottom:1px solid silver;'>Other</td>");
                sbBody.AppendLine("</tr>");
                sbBody.AppendLine("<tr>");
                sbBody.AppendLine("<td colspan='2' class='TableData' style='width:50%;font-weight:bold;font-size:12px;text-align:left;color:Maroon;word-break:break-word;'>" + HttpUtility.HtmlEncode(ipConsult.IPOthrInvestigation) + "</td>");
                sbBody.AppendLine("</tr>");
                sbBody.AppendLine("</table>");

            }
            if (dtInv.Rows.Count > 0)
            {
                sbBody.AppendLine("</div>");
                sbBody.AppendLine("</div>");
            }
            #endregion

            #region "Verbal Order"
            string strVerbalOrder = "";
            if (!Information.IsNothing(ipConsult))
            {
                strVerbalOrder = "";
                // Verbal orders are read for the consultation's patient, visit, doctor and visit
                // date with mode "ALL"; an empty string from the helper suppresses the panel.
                strVerbalOrder = LoadVerbalOrder(ipConsult.PatientNo, ipConsult.VisitSlNo, ipConsult.DoctorCode, ipConsult.VisitDate, "ALL");
                if ((strVerbalOrder ?? "") != ("" ?? ""))
                {
                    sbBody.AppendLine("<div class='TSDashBoard ThirtyPerW LGBorder LGShadow W98'>");
                    sbBody.AppendLine("<h4>Verbal Order</h4>");
                    sbBody.AppendLine(strVerbalOrder);
                    sbBody.AppendLine("</div>");
                }
            #endregion

                #region"NURSE"
                // Nursing notes, like vitals, are skipped for CallFrom "PR"; they are read for the
                // visit slot and the visit date with its time dropped.
                if ((Request["CallFrom"] ?? "") != ("PR" ?? ""))
                {
                    IPNursingNotesBLL objIPNotes = new IPNursingNotesBLL();
                    DateTime dRoundsdate = default(DateTime);

                    genFun.ConvertToDate(ipConsult.VisitDate.ToString("dd/MM/yyyy"), ref dRoundsdate, "dd/MM/yyyy");
                    dt = objIPNotes.GetNursingNotes(ipConsult.VisitSlNo, dRoundsdate, "");

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        sbBody.AppendLine("<div class='TSDashBoard W98 LGBorder LGShadow' style='overflow: visible'> ");

                        sbBody.AppendLine("<h4>Progress Notes : Nurses</h4>");
                        sbBody.AppendLine("<div class='DashContent' style='margin-bottom: 0px; overflow: visible'>");
                    }

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        sbBody.AppendLine("<table class='TableData FS11 TableDataHover' style='width:100%;'>");
                        sbBody.AppendLine("<tr>");
                        sbBody.AppendLine("<td class='TableHead'>Time</td>");
                        sbBody.AppendLine("<td class='TableHead'>Nurses Notes</td>");
                        sbBody.AppendLine("<td class='TableHead'>Action Plan</td>");
                        sbBody.AppendLine("<td class='TableHead'>Nurse</td>");
                        sbBody.AppendLine("</tr>");


                        foreach (DataRow dr in dt.Rows)
                        {
                            sbBody.AppendLine("<tr>");
                            sbBody.AppendLine("<td class='TableData'>");
                            // Only the time of day of NTD_DATE is printed.
                            sbBody.AppendLine(genFun.GetDateString(Conversions.ToDate(dr["NTD_DATE"]), "hh:mm:ss tt"));
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData' style='word-break: break-word;'>");
                            if (!Information.IsDBNull(dr["Nursing_Note"]))
                            {
                                sbBody.AppendLine(HttpUtility.HtmlEncode(Conversions.ToString(dr["Nursing_Note"])));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");
                            if (!Information.IsDBNull(dr["Planof_Action"]))
                            {
                                sbBody.AppendLine(HttpUtility.HtmlEncode(Conversions.ToString(dr["Planof_Action"])));
                            }
                            sbBody.AppendLine("</td>");
                            sbBody.AppendLine("<td class='TableData'>");
                            if (!Information.IsDBNull(dr["UseName"]))
                            {
                                sbBody.AppendLine(Conversions.ToString(dr["UseName"]));
                            }
                            sbBody.AppendLine("</td>");

                            sbBody.AppendLine("</tr>");
                        }
                        sbBody.AppendLine("</table>");
                        sbBody.AppendLine("</div>");
                        sbBody.AppendLine("</div>");
                    }
                }
                #endregion
            }

            sReturn = sbBody.ToString();
        }
        catch (Exception ex)
        {
            // Any failure in any section lands here. The error is logged with the method name,
            // message and raw URL, a fixed failure message is written to the response, and sReturn
            // stays empty, so no partly built HTML is returned.
            GenFunction genErr = new GenFunction();
            genErr.AddToLogFile("Method : " + MethodBase.GetCurrentMethod().Name + " , Exception: " + ex.Message + " Exception Path : " + System.Web.HttpContext.Current.Request.RawUrl, ex, "", "");
            Response.Write("Failed to Load Treatment Summary.");
        }

        return sReturn;
    }

    /// <summary>
    /// Builds the inner content of the Verbal Order panel: a numbered table of order time,
    /// HTML-encoded order text, ordering doctor and entering user. It returns an empty string when
    /// there are no orders, and the caller supplies the outer panel and heading. Exceptions are not
    /// caught here and reach the caller's handler.
    /// </summary>
    string LoadVerbalOrder(string patientNo, string visitSlNo, string doctorCode, DateTime visitDate, string mode)
    {
        IPVerbalOrderBLL objVerbal = new IPVerbalOrderBLL();
        GenFunction genFun = new GenFunction();
        DataTable dt = objVerbal.GetVerbalOrders(patientNo, visitSlNo, doctorCode, visitDate, mode);
        if (dt.Rows.Count == 0)
        {
            return "";
        }
        StringBuilder sbOrder = new StringBuilder();
        sbOrder.AppendLine("<div class='DashContent' style='margin-bottom: 0px;' >");
        sbOrder.AppendLine("<table class='TableData FS11 TableDataHover' style='width:100%;'>");
        sbOrder.AppendLine("<tr>");
        sbOrder.AppendLine("<td class='TableHead'>Sl#</td>");
        sbOrder.AppendLine("<td class='TableHead'>Date and Time</td>");
        sbOrder.AppendLine("<td class='TableHead'>Order</td>");
        sbOrder.AppendLine("<td class='TableHead'>Ordered By</td>");
        sbOrder.AppendLine("<td class='TableHead'>Entered By</td>");
        sbOrder.AppendLine("</tr>");
        int iIndex = 0;
        foreach (DataRow dr in dt.Rows)
        {
            iIndex = iIndex + 1;
            sbOrder.AppendLine("<tr>");
            sbOrder.AppendLine("<td class='TableData'>" + iIndex + "</td>");
            // Order time shows date and time, unlike the nursing and special care tables, which
            // show only the time.
            sbOrder.AppendLine("<td class='TableData'>" + genFun.GetDateString(Conversions.ToDate(dr["VOD_DATE"]), "dd/MM/yyyy hh:mm:ss tt") + "</td>");
            sbOrder.AppendLine("<td class='TableData' style='word-break: break-word;'>" + HttpUtility.HtmlEncode(Conversions.ToString(dr["VOC_ORDER"])) + "</td>");
            // The ordering doctor is shown as SalutAlias, a dot and DocName, and only when DocName
            // is not null.
            sbOrder.AppendLine("<td class='TableData'>" + (Information.IsDBNull(dr["DocName"]) ? "" : HttpUtility.HtmlEncode(dr["SalutAlias"] + ". " + dr["DocName"])) + "</td>");
            sbOrder.AppendLine("<td class='TableData'>" + (Information.IsDBNull(dr["UserName"]) ? "" : HttpUtility.HtmlEncode(Conversions.ToString(dr["UserName"]))) + "</td>");
            sbOrder.AppendLine("</tr>");
        }
        sbOrder.AppendLine("</table>");
        sbOrder.AppendLine("</div>");
        return sbOrder.ToString();
    }

    /// <summary>
    /// Returns a complete Special Care Instructions panel, including its own wrapper and heading,
    /// for an IpNo and date, or an empty string when there are none, so the caller can append the
    /// result without a check. Rows are numbered from 1, times show hh:mm:ss tt, and instruction
    /// and user text are HTML-encoded.
    /// </summary>
    string GenerateSpecialCareInstructionsList(string ipNo, DateTime date)
    {
        IPSpecialCareInstructionsBLL objSpecialCare = new IPSpecialCareInstructionsBLL();
        GenFunction genFun = new GenFunction();
        DataTable dt = objSpecialCare.GetSpecialCareInstructions(ipNo, date);
        if (dt.Rows.Count == 0)
        {
            return "";
        }
        StringBuilder sbCare = new StringBuilder();
        sbCare.AppendLine("<div class='TSDashBoard W98 LGBorder LGShadow'>");
        sbCare.AppendLine("<h4>Special Care Instructions</h4>");
        sbCare.AppendLine("<div class='DashContent' style='margin-bottom: 0px;' >");
        sbCare.AppendLine("<table class='TableData FS11 TableDataHover' style='width:100%;'>");
        sbCare.AppendLine("<tr>");
        sbCare.AppendLine("<td class='TableHead'>Sl#</td>");
        sbCare.AppendLine("<td class='TableHead'>Time</td>");
        sbCare.AppendLine("<td class='TableHead'>Instruction</td>");
        sbCare.AppendLine("<td class='TableHead'>Entered By</td>");
        sbCare.AppendLine("</tr>");
        int iIndex = 0;
        foreach (DataRow dr in dt.Rows)
        {
            iIndex = iIndex + 1;
            sbCare.AppendLine("<tr>");
            sbCare.AppendLine("<td class='TableData'>" + iIndex + "</td>");
            sbCare.AppendLine("<td class='TableData'>" + genFun.GetDateString(Conversions.ToDate(dr["SCD_DATE"]), "hh:mm:ss tt") + "</td>");
            sbCare.AppendLine("<td class='TableData' style='word-break: break-word;'>" + HttpUtility.HtmlEncode(Conversions.ToString(dr["SCC_INSTRUCTION"])) + "</td>");
            sbCare.AppendLine("<td class='TableData'>" + (Information.IsDBNull(dr["UserName"]) ? "" : HttpUtility.HtmlEncode(Conversions.ToString(dr["UserName"]))) + "</td>");
            sbCare.AppendLine("</tr>");
        }
        sbCare.AppendLine("</table>");
        sbCare.AppendLine("</div>");
        sbCare.AppendLine("</div>");
        return sbCare.ToString();
    }
}
