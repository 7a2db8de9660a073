/*
 * Renders one patient consultation as a single HTML fragment for printing and places it in a
 * Literal. Page_Load reads the request and picks a builder. When an IpNo value is present it calls
 * IPTreatmentSummary. Otherwise it calls LoadTreatment_Summary, which gathers the consultation
 * record, EMR items, diagnoses, vitals, orders, prescriptions, allergies, notes, discharge,
 * dialysis and emergency records through the business-layer classes. LoadTreatment_Summary appends
 * each section in a fixed order to one StringBuilder, and prints a section only when it has rows
 * or non-blank text; several sections fall back to free-text fields of the consultation record
 * when no structured rows exist. The consultation DTO, the EMR item loader and the builder are
 * shared by all sections, and any exception is logged and turns the whole result into null.
 */
using Cylaza.Mediware.CAS.Core;
using Cylaza.Mediware.CAS.Domain;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Web.SessionState;

public partial class EMR_TeatmentSummaryPrint : System.Web.UI.Page, IRequiresSessionState
{
  /// <summary>
  /// Receives the generated markup; Page_Load sets its Text once per request, so any value that
  /// needs HTML escaping must already be encoded while the fragment is built.
  /// </summary>
  protected System.Web.UI.WebControls.Literal ltrSummary;

  /// <summary>
  /// Picks the summary builder from the request. HttpRequest's indexer searches the query string,
  /// form fields, cookies and server variables, so the parameters may arrive by any of these
  /// routes.
  /// </summary>
  protected void Page_Load(object sender, EventArgs e)
  {
    // Only the presence of IpNo matters, not its value: any IpNo, even an empty one, routes to
    // IPTreatmentSummary with PrescCapital and AllData. The other path passes VisitNo and
    // MultiVitals instead. Either result is assigned directly, so a null return leaves the literal
    // without text.
    if (this.Request["IpNo"] != null)
      ltrSummary.Text = IPTreatmentSummary(this.Request["pt_no"], this.Request["DoCode"], this.Request["OpnKey"], this.Request["PrescCapital"], this.Request["AllData"]);
    else
      ltrSummary.Text = LoadTreatment_Summary(this.Request["pt_no"], this.Request["DoCode"], this.Request["OpnKey"], this.Request["VisitNo"], this.Request["MultiVitals"]);
  }

  /// <summary>
  /// Builds the printable summary for the consultation identified by sOpnKey and the patient
  /// sPatientNo. Sections are appended in a fixed order to one builder and returned as one string.
  /// Any exception along the way discards everything built so far and returns null. VisitNo and
  /// MultiVitals are passed to the vitals query, and a MultiVitals value of Y switches the vitals
  /// box from the newest reading to every reading.
  /// </summary>
  private string LoadTreatment_Summary(string sPatientNo, string sDoctor, string sOpnKey, string VisitNo = "", string MultiVitals = "")
  {
    // Holds either the finished HTML or null from the catch block; it is assigned on both paths,
    // so the single return at the end always has a value.
    string result;
    try
    {
      // Read once for the whole request; only DefaultUnitOfTemp is used, to choose the F or C
      // suffix on temperatures in both vitals layouts.
      var hospitalSettingsDto = new SettingsBLL().GetHospitalSettings();
      // The consultation key is parsed leniently here. Val reads the leading number of the string
      // and gives 0 when there is none, and Math.Round uses banker's rounding, so '1024.5' becomes
      // 1024 and '1025.5' becomes 1026. The returned DTO supplies the free-text fallbacks, the
      // doctor code, the visit date and the HideSplComment flag used below.
      var opConsultDto = new OpConsultBLL().GetOpConsultation(Convert.ToInt64(Math.Round(Conversion.Val(sOpnKey))));
      // Settings are read for the doctor stored on the consultation, not for the DoCode in the
      // request. Only EnableDuplicatePrescription is used, to decide whether discharge medicines
      // are flagged in the prescription table.
      var doctorSettingsDto = new SettingsBLL().GetDoctorSettings(opConsultDto.DoctorCode);
      // One loader is reused for every EMR item section below; each call passes the consultation
      // key and an item type code written as a string.
      var emrItemBll = new EMRItemBLL();
      // Type '1' items feed the Complaints section. Unlike the Val-based parse above,
      // Conversions.ToLong raises an exception for a key that is not numeric, which sends the
      // whole method into the catch block. This table is read again later to decide whether the
      // free-text complaints are also printed under Chief Complaints.
      DataTable compExam = emrItemBll.LoadCompExam(Conversions.ToLong(sOpnKey), "1", "", "", "", "", 0);
      // Every section writes into this one builder and there is no buffer per section, so each
      // section's opening and closing tags must be appended under matching conditions.
      var stringBuilder = new StringBuilder(string.Empty);
      // Opens the table shared by Complaints, custom items, History of Complaints, the grouped
      // other items, Review of systems, Physical Examination and Special Comments; it is closed
      // after Special Comments.
      stringBuilder.AppendLine(" <table class='TableData' style='width:100%;'>");
      stringBuilder.AppendLine("   <tr>");
      stringBuilder.AppendLine("   <td colspan='2'></td>");
      stringBuilder.AppendLine("   </tr>");
      // Structured complaint rows take precedence: the free-text Complaints field is printed in
      // this spot only when no type 1 rows exist.
      if (compExam.Rows.Count > 0)
      {
        stringBuilder.AppendLine("   <tr>");
        stringBuilder.AppendLine("   <td colspan='2' class='PrintSubTitle'>Complaints</td>");
        stringBuilder.AppendLine("   </tr>");
        stringBuilder.AppendLine("    <tr>");
        stringBuilder.AppendLine("   <th class='TableHead' style='width:25%;' align='left' >Chief Complaints</th>");
        stringBuilder.AppendLine("   <th class='TableHead' style='width:75%;' align='left'>Remarks</td></th>");
        stringBuilder.AppendLine("   </tr>");
        // Prints one row per complaint item, in the order the loader returned them.
        foreach (DataRow dataRow in compExam.Rows)
        {
          // Builds the description cell and adds '(period unit)' only when Period reads as a
          // positive number. For example, Period 3 with a defined PERIODTYPE gives 'DESCRIPTION (3
          // name)', where name is the enum member returned by GetPeriodType; Period 0 or blank
          // gives the description followed by a trailing space. IIf evaluates both branches, so
          // PERIODTYPE is converted to an integer for every row, even when no period is shown.
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td>", dataRow["DESCRIPTION"]), " "), Interaction.IIf(Conversion.Val(dataRow["Period"]) > 0.0, Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("(", dataRow["Period"]), " "), GetPeriodType((EMRItemDto.PeriodTypes) Conversions.ToInteger(dataRow["PERIODTYPE"]))), ")"), "")), "</td>")));
          // Remarks are HTML-escaped through EncodeText. Escaping leaves raw newlines in the text,
          // so pre-wrap is what keeps the line breaks and spacing the user typed.
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='white-space: pre-wrap;'>", EncodeText(dataRow["REMARKS"])), "</td></tr>")));
        }
      }
      else if (opConsultDto.Complaints.Length > 0)
      {
        // Fallback when no structured complaints exist: the consultation's free-text Complaints go
        // into one full-width, HTML-encoded row, with pre-line so typed line breaks still show.
        stringBuilder.AppendLine("   <tr>");
        stringBuilder.AppendLine("   <td colspan='2' class='PrintSubTitle'>Complaints</td>");
        stringBuilder.AppendLine("   </tr>");
        stringBuilder.AppendLine(string.Concat(new object[3]
        {
          "<tr><td colspan='2' align='left' style='white-space:pre-line;' >",
          HttpUtility.HtmlEncode(opConsultDto.Complaints),
          "</td></tr>"
        }));
      }
      // Type '10' items print each item's DESCRIPTION as its own subtitle row, followed by a
      // full-width row of its encoded remarks. Nothing is printed when there are no such items,
      // and this section has no free-text fallback.
      var customItems = emrItemBll.LoadCompExam(Conversions.ToLong(sOpnKey), "10", "", "", "", "", 0);
      if (customItems.Rows.Count > 0)
      {
        foreach (DataRow dataRow in customItems.Rows)
        {
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td  class='PrintSubTitle'>", dataRow["DESCRIPTION"]), "</td><td>&nbsp;</td></tr>")));
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td colspan='2' align='left' style='white-space:normal;' >", EncodeText(dataRow["REMARKS"])), "</td></tr>")));
        }
      }
      // Type '2' items make up History of Complaints.
      var historyItems = emrItemBll.LoadCompExam(Conversions.ToLong(sOpnKey), "2", "", "", "", "", 0);
      // The subtitle and the rows are guarded by the same count, so the subtitle appears exactly
      // when at least one history row follows it.
      if (historyItems.Rows.Count > 0)
        stringBuilder.AppendLine("<tr><td  class='PrintSubTitle'>History of Complaints</td><td>&nbsp;</td></tr>");
      if (historyItems.Rows.Count > 0)
      {
        foreach (DataRow dataRow in historyItems.Rows)
        {
          // Description and remarks share one row: the description cell opens the row and the
          // remarks cell on the next line closes it.
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td  align='left'>", dataRow["DESCRIPTION"]), "</td>")));
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td align='left' style='white-space:normal;' >", EncodeText(dataRow["REMARKS"])), "</td></tr>")));
        }
      }
      else if (opConsultDto.HistoryOfComplaints.Length > 0)
      {
        // Fallback when there are no type 2 rows: the free-text HistoryOfComplaints field,
        // encoded, in one full-width row under the same subtitle.
        stringBuilder.AppendLine("<tr><td  class='PrintSubTitle'>History of Complaints</td><td>&nbsp;</td></tr>");
        stringBuilder.AppendLine(string.Concat(new object[3]
        {
          "<tr><td colspan='2' align='left' style='white-space:normal;' >",
          HttpUtility.HtmlEncode(opConsultDto.HistoryOfComplaints),
          "</td></tr>"
        }));
      }
      // Passing null as the type loads every item of the consultation, so the filter below can
      // pick out the rows whose COMPEXAMTYPE is not 1 through 10.
      var allItems = emrItemBll.LoadCompExam(Conversions.ToLong(sOpnKey), null, "", "", "", "", 0);
      // Starts as an empty table so that the row-count test below is simply false when no such
      // items exist.
      var otherItems = new DataTable();
      // Remembers the group key of the previous row. Because it starts as an empty string, a first
      // group whose EDC_REPKEY is null or empty gets no subtitle.
      string lastRepKey = "";
      // The filter runs once only to test for matches, because CopyToDataTable throws on an empty
      // row set. The copy is sorted by EDC_REPKEY so that rows of one group sit together and each
      // group heading prints once.
      if (allItems.Select("COMPEXAMTYPE not in (1,2,3,4,5,6,7,8,9,10)").Length > 0)
        otherItems = allItems.Select("COMPEXAMTYPE not in (1,2,3,4,5,6,7,8,9,10)", "EDC_REPKEY").CopyToDataTable();
      if (otherItems.Rows.Count > 0)
      {
        foreach (DataRow dataRow in otherItems.Rows)
        {
          // A subtitle is printed each time the group key changes. The keys are compared as text,
          // with null read as an empty string. For rows keyed A, A, B, the loop prints subtitle A,
          // two rows, subtitle B, then one row.
          if (Operators.ConditionalCompareObjectNotEqual(Interaction.IIf(Information.IsDBNull(dataRow["EDC_REPKEY"]), "", dataRow["EDC_REPKEY"]), lastRepKey, false))
            stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td  class='PrintSubTitle'>", dataRow["EDC_REPKEY"]), "</td><td>&nbsp;</td></tr>")));
          // Uses the same description and period formatting as the complaint rows, including the
          // eager conversion of PERIODTYPE.
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td  align='left'>", dataRow["DESCRIPTION"]), " "), Interaction.IIf(Conversion.Val(dataRow["Period"]) > 0.0, Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("(", dataRow["Period"]), " "), GetPeriodType((EMRItemDto.PeriodTypes) Conversions.ToInteger(dataRow["PERIODTYPE"]))), ")"), "")), "</td>")));
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td align='left' style='white-space:normal;' >", EncodeText(dataRow["REMARKS"])), "</td></tr>")));
          // Stores the key with the same null-to-empty rule as the comparison above, so
          // consecutive null keys stay in one group.
          lastRepKey = Conversions.ToString(Interaction.IIf(Information.IsDBNull(dataRow["EDC_REPKEY"]), "", dataRow["EDC_REPKEY"]));
        }
      }
      else if (compExam.Rows.Count > 0 && opConsultDto.Complaints.Length > 0)
      {
        // Reached only when there are no other-type items. If structured complaints were printed
        // and the free-text Complaints is also non-empty, the free text is shown here under Chief
        // Complaints, so neither source is dropped.
        stringBuilder.AppendLine("<tr><td  class='PrintSubTitle'>Chief Complaints</td><td>&nbsp;</td></tr>");
        stringBuilder.AppendLine(string.Concat(new object[3]
        {
          "<tr><td colspan='2' align='left' style='white-space:normal;' >",
          HttpUtility.HtmlEncode(opConsultDto.Complaints),
          "</td></tr>"
        }));
      }
      // Empties the copied rows once the grouped section is done; the table is not read again.
      otherItems.Clear();
      // Type '5' items form Review of systems.
      var reviewItems = emrItemBll.LoadCompExam(Conversions.ToLong(sOpnKey), "5", "", "", "", "", 0);
      if (reviewItems.Rows.Count > 0)
        stringBuilder.AppendLine("<tr><td  class='PrintSubTitle'>Review of systems</td><td>&nbsp;</td></tr>");
      if (reviewItems.Rows.Count > 0)
      {
        foreach (DataRow dataRow in reviewItems.Rows)
        {
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td align='left' style='white-space:normal;'>", dataRow["DESCRIPTION"]), "</td>")));
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td align='left' style='white-space:normal;'>", EncodeText(dataRow["REMARKS"])), "</td></tr>")));
        }
      }
      else if (opConsultDto.GeneralExam.Length > 0)
      {
        // When no type 5 rows exist, the free-text GeneralExam field is printed instead, under its
        // own General Examination subtitle.
        stringBuilder.AppendLine("<tr><td  class='PrintSubTitle'>General Examination</td><td>&nbsp;</td></tr>");
        stringBuilder.AppendLine(string.Concat(new object[3]
        {
          "<tr><td style='white-space:normal;'>",
          HttpUtility.HtmlEncode(opConsultDto.GeneralExam),
          "</td></tr>"
        }));
      }
      // Type '6' items form Physical Examination.
      var physicalItems = emrItemBll.LoadCompExam(Conversions.ToLong(sOpnKey), "6", "", "", "", "", 0);
      if (physicalItems.Rows.Count > 0)
        stringBuilder.AppendLine("<tr ><td  class='PrintSubTitle'>Physical Examination</td><td>&nbsp;</td></tr>");
      if (physicalItems.Rows.Count > 0)
      {
        foreach (DataRow dataRow in physicalItems.Rows)
        {
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td align='left' style='white-space:normal;'>", dataRow["DESCRIPTION"]), "</td>")));
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td align='left' style='white-space:normal;'>", EncodeText(dataRow["REMARKS"])), "</td></tr>")));
        }
      }
      else if (opConsultDto.LocalExam.Length > 0)
      {
        // Without type 6 rows, the free-text LocalExam field is printed under a Local Examination
        // subtitle.
        stringBuilder.AppendLine("<tr><td class='PrintSubTitle'>Local Examination</td></tr>");
        stringBuilder.AppendLine(string.Concat(new object[3]
        {
          "<tr><td colspan='2' style='white-space:normal;'>",
          HttpUtility.HtmlEncode(opConsultDto.LocalExam),
          "</td></tr>"
        }));
      }
      // Special comments print only when the trimmed text is non-empty and either HideSplComment
      // is 'N' or the request's doctor code equals the consultation's doctor. The
      // non-short-circuit & and | evaluate every comparison. CompareString treats null as an empty
      // string, so a request with no doctor code matches a consultation whose doctor code is
      // empty. Request keys are matched without regard to case, so Docode reads the DoCode value.
      if (Operators.CompareString(opConsultDto.SpecialComments.Trim(), "", false) != 0 & (Operators.CompareString(opConsultDto.HideSplComment, "N", false) == 0 | Operators.CompareString(this.Request["Docode"], opConsultDto.DoctorCode, false) == 0))
      {
        stringBuilder.AppendLine("<tr ><td  class='PrintSubTitle'> Special Comments</td></tr>");
        // Encodes first and only then turns line breaks into <br>, so the inserted tags are not
        // escaped. \r\n is replaced before the lone \r and \n, so a Windows line break yields one
        // <br> rather than two: 'a\r\nb' becomes 'a<br>b'.
        string comments = HttpUtility.HtmlEncode(opConsultDto.SpecialComments).Replace("\r\n", "<br>");
        comments = comments.Replace("\r", "<br>");
        comments = comments.Replace("\n", "<br>");
        stringBuilder.AppendLine(string.Concat(new object[3]
        {
          "<tr><td align='left' colspan='2' style='white-space:normal;word-break:break-word;width:100%;'>",
          comments,
          "</td></tr>"
        }));
      }
      // Closes the table opened at the start of the method; each later section opens its own table
      // or block.
      stringBuilder.AppendLine("</table>");
      var diagnosisBll = new DiagnosisBLL();
      // Makes only the first secondary diagnosis carry the 'Secondary Diagnosis' label.
      bool secondaryShown = false;
      // Diagnoses are loaded by patient number and consultation key; the key conversion throws for
      // non-numeric text, as in the EMR item calls.
      var diagnoses = diagnosisBll.LoadDiagnosis(sPatientNo, Conversions.ToLong(sOpnKey), "", "");
      // The table opens when there are coded diagnoses or non-blank OtherDiagnosis text. The
      // identical test at the end closes it, so both tests must stay in step.
      if (diagnoses.Rows.Count > 0 | opConsultDto.OtherDiagnosis.Trim().Length > 0)
      {
        stringBuilder.AppendLine(" <table class='TableData' style='width:100%;'>");
        stringBuilder.AppendLine("<tr><td  class='PrintSubTitle' >Diagnosis</td><td style='width:80%;' >&nbsp;</td></tr>");
      }
      // An empty filter keeps every row and the sort string orders the rows by ICD_LEVEL
      // ascending, so level 1 rows come before level 2 rows.
      foreach (DataRow dataRow in diagnoses.Select("", "ICD_LEVEL"))
      {
        stringBuilder.AppendLine("    <tr>");
        // Labels the left cell. Every level 1 row reads Principal Diagnosis and the first level 2
        // row reads Secondary Diagnosis. Later level 2 rows, and rows of any other level, get a
        // blank cell. For levels 1, 2, 2 the labels are Principal, Secondary, blank.
        if (Conversions.ToBoolean(Operators.AndObject(Operators.CompareObjectEqual(dataRow["ICD_LEVEL"], 2, false), !secondaryShown)))
        {
          secondaryShown = true;
          stringBuilder.AppendLine("   <td>Secondary Diagnosis </td>");
        }
        else if (Operators.ConditionalCompareObjectEqual(dataRow["ICD_LEVEL"], 1, false))
          stringBuilder.AppendLine("   <td>Principal Diagnosis </td>");
        else
          stringBuilder.AppendLine("   <td>&nbsp;</td>");
        string diagnosisSuffix = "";
        stringBuilder.AppendLine("<td style='white-space:normal;'>");
        // Rows with ICD_TYPE 1 get '? ' before the bold code; a null ICD_TYPE is tested first, so
        // it takes the plain form. Either way the cell reads 'CODE - description'.
        if (!Information.IsDBNull(dataRow["ICD_TYPE"]) && Operators.ConditionalCompareObjectEqual(dataRow["ICD_TYPE"], 1, false))
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("<b>? ", dataRow["ICD_CODE"]), "</b> - "), dataRow["ICD_DESC"]), diagnosisSuffix), "</td></tr>")));
        else
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("<b>", dataRow["ICD_CODE"]), "</b> - "), dataRow["ICD_DESC"]), diagnosisSuffix), "</td></tr>")));
      }
      if (diagnoses.Rows.Count > 0 | opConsultDto.OtherDiagnosis.Trim().Length > 0)
      {
        // OtherDiagnosis is trimmed both for the test and for output, then encoded, and goes in
        // its own labelled row after the coded diagnoses.
        if (opConsultDto.OtherDiagnosis.Trim().Length > 0)
        {
          stringBuilder.AppendLine("    <tr>");
          stringBuilder.AppendLine("   <td style='width:20%;' >Other Diagnosis </td>");
          stringBuilder.AppendLine(string.Concat(new object[3]
          {
            "<td style='white-space:normal;width:80%;'> ",
            HttpUtility.HtmlEncode(opConsultDto.OtherDiagnosis.Trim()),
            "</td></tr>"
          }));
        }
        // Closes the diagnosis table under the same condition that opened it.
        stringBuilder.AppendLine("</table>");
      }
      // These history items are loaded by patient number with 0 in place of a consultation key,
      // unlike the sections above that pass sOpnKey.
      var pastMedical = emrItemBll.LoadCompExamByPatientNo(0L, sPatientNo, EMRItemDto.EMRItemType.PastMedicalHistory);
      // Opens the table with its column headers when either structured rows or free text exist.
      // The loop and the Others row below add to it, and the same combined test closes it.
      if (pastMedical.Rows.Count > 0 | opConsultDto.PastMedicalHistory.Length > 0)
      {
        stringBuilder.AppendLine(" <table class='TableData' style='width:100%;'>");
        stringBuilder.AppendLine("    <tr>");
        stringBuilder.AppendLine("   <td colspan='2' class='PrintSubTitle'>Past Medical History</td>");
        stringBuilder.AppendLine("   </tr>");
        stringBuilder.AppendLine("    <tr>");
        stringBuilder.AppendLine("   <td style='width:25%;font-weight: bold;' align='left'>Past Medical History</td>");
        stringBuilder.AppendLine("   <td style='width:75%;font-weight: bold;' align='left' >Remarks</td>");
        stringBuilder.AppendLine("   </tr>");
      }
      foreach (DataRow dataRow in pastMedical.Rows)
      {
        // Uses the same description and optional period formatting as the complaints, with encoded
        // remarks in a pre-wrap cell.
        stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td align='left'>", dataRow["DESCRIPTION"]), " "), Interaction.IIf(Conversion.Val(dataRow["Period"]) > 0.0, Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("(", dataRow["Period"]), " "), GetPeriodType((EMRItemDto.PeriodTypes) Conversions.ToInteger(dataRow["PERIODTYPE"]))), ")"), "")), "</td>")));
        stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td align='left' style='white-space:pre-wrap;'>", EncodeText(dataRow["REMARKS"])), "</td></tr>")));
      }
      // The free-text PastMedicalHistory is added as a final row labelled Others, after any
      // structured rows rather than instead of them.
      if (opConsultDto.PastMedicalHistory.Length > 0)
      {
        stringBuilder.AppendLine("<tr><td align='left'>Others</td>");
        stringBuilder.AppendLine(string.Concat(new object[3]
        {
          "<td align='left' style='white-space:pre-wrap;'>",
          HttpUtility.HtmlEncode(opConsultDto.PastMedicalHistory),
          "</td></tr>"
        }));
      }
      if (pastMedical.Rows.Count > 0 | opConsultDto.PastMedicalHistory.Length > 0)
        stringBuilder.AppendLine(" </table>");
      // Past surgical history has no free-text counterpart, so its table exists only when rows do.
      var pastSurgical = emrItemBll.LoadCompExamByPatientNo(0L, sPatientNo, EMRItemDto.EMRItemType.PastSurgicalHistory);
      if (pastSurgical.Rows.Count > 0)
      {
        stringBuilder.AppendLine(" <table class='TableData' style='width:100%;'>");
        stringBuilder.AppendLine("    <tr>");
        stringBuilder.AppendLine("   <td colspan='2' class='PrintSubTitle'>Past Surgical History</td>");
        stringBuilder.AppendLine("   </tr>");
        stringBuilder.AppendLine("    <tr>");
        stringBuilder.AppendLine("   <td style='width:25%;font-weight: bold;' align='left' >Past Surgical History</td>");
        stringBuilder.AppendLine("   <td style='width:75%;font-weight: bold;' align='left'>Remarks</td>");
        stringBuilder.AppendLine("   </tr>");
      }
      foreach (DataRow dataRow in pastSurgical.Rows)
      {
        stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td align='left'>", dataRow["DESCRIPTION"]), " "), Interaction.IIf(Conversion.Val(dataRow["Period"]) > 0.0, Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("(", dataRow["Period"]), " "), GetPeriodType((EMRItemDto.PeriodTypes) Conversions.ToInteger(dataRow["PERIODTYPE"]))), ")"), "")), "</td>")));
        stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td align='left' style='white-space:pre-wrap;'>", EncodeText(dataRow["REMARKS"])), "</td></tr>")));
      }
      if (pastSurgical.Rows.Count > 0)
        stringBuilder.AppendLine("</table>");
      // Type '7' items of this consultation form Social History, with the same two-column layout
      // as the past history tables.
      var socialHistory = emrItemBll.LoadCompExam(Conversions.ToLong(sOpnKey), "7", "", "", "", "", 0);
      if (socialHistory.Rows.Count > 0)
      {
        stringBuilder.AppendLine(" <table class='TableData' style='width:100%;'>");
        stringBuilder.AppendLine("    <tr>");
        stringBuilder.AppendLine("   <td colspan='2' class='PrintSubTitle'>Social History</td>");
        stringBuilder.AppendLine("   </tr>");
        stringBuilder.AppendLine("    <tr>");
        stringBuilder.AppendLine("   <td style='width:25%;font-weight: bold;' align='left' >Social History</td>");
        stringBuilder.AppendLine("   <td style='width:75%;font-weight: bold;' align='left'>Remarks</td>");
        stringBuilder.AppendLine("   </tr>");
      }
      foreach (DataRow dataRow in socialHistory.Rows)
      {
        stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td align='left'>", dataRow["DESCRIPTION"]), " "), Interaction.IIf(Conversion.Val(dataRow["Period"]) > 0.0, Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("(", dataRow["Period"]), " "), GetPeriodType((EMRItemDto.PeriodTypes) Conversions.ToInteger(dataRow["PERIODTYPE"]))), ")"), "")), "</td>")));
        stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td align='left' style='white-space:pre-wrap;'>", EncodeText(dataRow["REMARKS"])), "</td></tr>")));
      }
      if (socialHistory.Rows.Count > 0)
        stringBuilder.AppendLine("</table>");
      var vitalsBll = new VitalsBLL();
      // Vitals are fetched for the patient using the consultation's visit date; the value 10,
      // VisitNo and MultiVitals are passed straight to the query.
      DataTable vitals = vitalsBll.RetrieveByVisitDate(sPatientNo, 10, opConsultDto.VisitDate, VisitNo, MultiVitals);
      // Sorting by ENT_DATE descending and taking the first row gives the newest reading, or null
      // when there are none.
      DataRow lastVitals = vitals.Select("", "ENT_DATE desc").FirstOrDefault<DataRow>();
      // A MultiVitals value of 'Y' lists every returned reading. Any other value, including a
      // missing one, shows only the newest reading under Last Vitals.
      if (Operators.CompareString(MultiVitals, "Y", false) == 0)
      {
        // In the list layout, lastVitals serves only as a non-empty check; the readings themselves
        // are printed in the order the query returned them, not re-sorted by date.
        if (lastVitals != null)
        {
          // The vitals box floats left at a quarter of the page width.
          stringBuilder.AppendLine("<div style='width:25%;float:left;margin-left:3px;'>");
          stringBuilder.AppendLine("<table style='width:100%;border:1px solid #999494;' id='tblVitals' cellspacing='0' cellpadding='0'>");
          stringBuilder.AppendLine("<tr><th colspan='2' style='color:#fff;background-color: #999494;padding: 5px;'>Vitals</th></tr>");
          foreach (DataRow vitalRow in vitals.Rows)
          {
            // Each reading starts with a header holding its entry date, formatted with the pattern
            // dd/MM/yyyy hh:mm:ss tt.
            stringBuilder.AppendLine("<tr><th colspan='2' style='background-color: #CFCFCF;padding: 5px;color: black;text-align:left;'>" + new ClassDbFunctions().GetDateString(Conversions.ToDate(vitalRow["ENT_DATE"]), "dd/MM/yyyy hh:mm:ss tt") + "</th></tr>");
            // Each vital row is printed only when its value reads as a non-zero number, so zero,
            // empty or non-numeric text leaves the row out, though AppendLine still writes an
            // empty line. The temperature suffix is 'F' when the hospital setting is exactly 'F',
            // and 'C' for any other setting.
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["TEMPERATURE"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr ><td style='background-color: #E7E4E4;'>Temperature</td><td> <b> ", vitalRow["TEMPERATURE"]), "<sup> O</sup> "), Interaction.IIf(Operators.CompareString(hospitalSettingsDto.DefaultUnitOfTemp, "F", false) == 0, "F", "C")), "</b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["PULSE"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Pulse</td><td>  <b> ", vitalRow["PULSE"]), "/min </b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["RESPIRATION"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Respiration</td><td>  <b> ", vitalRow["RESPIRATION"]), "/min </b></td></tr>") : ""));
            // Only SBP decides whether the blood pressure row appears; the row shows both values
            // as 'SBP / DBP mm Hg', for example '120 / 80 mm Hg'.
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["SBP"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Blood Pressure</td><td>  <b> ", vitalRow["SBP"]), " / "), vitalRow["DBP"]), " mm Hg </b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["WEIGHT"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Weight</td><td>  <b> ", vitalRow["WEIGHT"]), " kg </b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["HEIGHT"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Height</td><td>  <b> ", vitalRow["HEIGHT"]), " cm </b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["BMI"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>BMI</td><td>  <b> ", vitalRow["BMI"]), " kg/m<sup>2</sup> </b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["BSA"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>BSA</td><td>  <b> ", vitalRow["BSA"]), " m<sup>2</sup> </b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["HR"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>HR</td><td>  <b> ", vitalRow["HR"]), "/min </b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["HEADC"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Head Circum</td><td>  <b> ", vitalRow["HEADC"]), " cm </b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["BIRTHWEIGHT"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Birth Weight</td><td>  <b> ", vitalRow["BIRTHWEIGHT"]), " kg </b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["WAISTC"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Waist Circum</td><td>  <b> ", vitalRow["WAISTC"]), " cm </b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["HIPC"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Hip Circum</td><td>  <b> ", vitalRow["HIPC"]), " cm </b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["MIDARMC"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Mid-Arm Circum</td><td>  <b> ", vitalRow["MIDARMC"]), " cm </b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["HEADNECKC"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Head Neck Circum</td><td>  <b> ", vitalRow["HEADNECKC"]), " cm </b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["SPO2"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>SpO<sub>2</sub></td><td>  <b> ", vitalRow["SPO2"]), " % </b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["CRT"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>CRT</td><td>  <b>", vitalRow["CRT"]), " sec </b></td></tr>") : ""));
            stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(vitalRow["BGLEVEL"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>BG Level</td><td>  <b>", vitalRow["BGLEVEL"]), " mg/dl </b></td></tr>") : ""));
            // Pain score and EWS are formatted with the pattern '0', which rounds to a whole
            // number, so 3.6 prints as 4.
            stringBuilder.AppendLine(Conversion.Val(RuntimeHelpers.GetObjectValue(vitalRow["PAINSCORE"])) != 0.0 ? "<tr><td style='background-color: #E7E4E4;'>Pain Score</td><td>  <b>" + Strings.Format(vitalRow["PAINSCORE"], "0") + " </b></td></tr>" : "");
            stringBuilder.AppendLine(Conversion.Val(RuntimeHelpers.GetObjectValue(vitalRow["EWS"])) != 0.0 ? "<tr><td style='background-color: #E7E4E4;'>EWS</td><td>  <b>" + Strings.Format(vitalRow["EWS"], "0") + " </b></td></tr>" : "");
          }
          // Closes the list table and its floating block after all readings have been printed.
          stringBuilder.AppendLine("</table>");
          stringBuilder.AppendLine("</div>");
        }
      }
      else if (lastVitals != null)
      {
        // Single-reading layout: one box headed Last Vitals that holds only the newest row found
        // above.
        stringBuilder.AppendLine("<div style='width:25%;float:left;margin-left:3px;'>");
        stringBuilder.AppendLine("<table class='TableData' style='width:100%;border:1px solid #999494;color:black;' id='tblVitals' cellspacing='0' cellpadding='0'>");
        stringBuilder.AppendLine("<tr><th colspan='2' style='color:#fff;background-color: #999494;padding: 5px;'>Last Vitals</th></tr>");
        // Date header of the newest reading, using the same date-time pattern as the list layout.
        stringBuilder.AppendLine("<tr><th colspan='2' style='background-color: #CFCFCF;padding: 5px;color: black;'>" + new GenFunction().GetDateString(Conversions.ToDate(lastVitals["ENT_DATE"]), "dd/MM/yyyy hh:mm:ss tt") + "</th></tr>");
        // The same non-zero rule applies field by field. This layout differs from the list layout
        // only in its table class, some labels and spacing.
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["TEMPERATURE"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Temperature</td><td> <b> ", lastVitals["TEMPERATURE"]), "<sup> O</sup>"), Interaction.IIf(Operators.CompareString(hospitalSettingsDto.DefaultUnitOfTemp, "F", false) == 0, "F", "C")), " </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["PULSE"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Pulse</td><td>  <b> ", lastVitals["PULSE"]), "/min </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["RESPIRATION"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Respiration</td><td>  <b> ", lastVitals["RESPIRATION"]), "/min </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["SBP"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Blood Pressure</td><td>  <b> ", lastVitals["SBP"]), " / "), lastVitals["DBP"]), " mm Hg </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["WEIGHT"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Weight</td><td>  <b> ", lastVitals["WEIGHT"]), " kg </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["HEIGHT"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Height</td><td>  <b> ", lastVitals["HEIGHT"]), " cm </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["BMI"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>BMI</td><td>  <b> ", lastVitals["BMI"]), " kg/m<sup>2</sup> </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["BSA"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>BSA</td><td>  <b> ", lastVitals["BSA"]), " m<sup>2</sup> </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["HR"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>HR</td><td>  <b> ", lastVitals["HR"]), "/min </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["HEADC"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Head Circum</td><td>  <b> ", lastVitals["HEADC"]), " cm </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["BIRTHWEIGHT"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Birth Weight</td><td>  <b> ", lastVitals["BIRTHWEIGHT"]), " kg </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["WAISTC"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Waist Circum</td><td>  <b> ", lastVitals["WAISTC"]), " cm </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["HIPC"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Hip Circum</td><td>  <b> ", lastVitals["HIPC"]), " cm </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["MIDARMC"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Mid-arm Circumference</td><td>  <b> ", lastVitals["MIDARMC"]), " cm </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["HEADNECKC"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>Head Neck Circumference</td><td>  <b> ", lastVitals["HEADNECKC"]), " cm </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["SPO2"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>SpO<sub>2</sub></td><td>  <b> ", lastVitals["SPO2"]), " % </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["CRT"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>CRT</td><td>  <b>", lastVitals["CRT"]), " sec </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversions.ToString(Conversion.Val(lastVitals["BGLEVEL"]) != 0.0 ? Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td style='background-color: #E7E4E4;'>BG Level</td><td>  <b>", lastVitals["BGLEVEL"]), " mg/dl </b></td></tr>") : ""));
        stringBuilder.AppendLine(Conversion.Val(RuntimeHelpers.GetObjectValue(lastVitals["PAINSCORE"])) != 0.0 ? "<tr><td style='background-color: #E7E4E4;'>Pain Score</td><td>  <b>" + Strings.Format(lastVitals["PAINSCORE"], "0") + " </b></td></tr>" : "");
        stringBuilder.AppendLine(Conversion.Val(RuntimeHelpers.GetObjectValue(lastVitals["EWS"])) != 0.0 ? "<tr><td style='background-color: #E7E4E4;'>EWS</td><td>  <b>" + Strings.Format(lastVitals["EWS"], "0") + " </b></td></tr>" : "");
        stringBuilder.AppendLine("</table>");
        stringBuilder.AppendLine("</div>");
      }
      var investigationBll = new InvestigationBLL();
      // Investigations of every type are loaded for the consultation key, parsed leniently with
      // Val, with the request's DoCode passed along.
      var investigations = investigationBll.LoadInvestigations(Convert.ToInt64(Math.Round(Conversion.Val(sOpnKey))), InvestigationDto.InvestigationType.AllInvestigation, this.Request["DoCode"], "");
      if (investigations.Rows.Count > 0)
      {
        // The subtitle sits in its own table, followed by a separate table for the five-column
        // list.
        stringBuilder.AppendLine("<table class='TableData  TableDataHover' style='width:100%;'>");
        stringBuilder.AppendLine("    <tr>");
        stringBuilder.AppendLine("   <td class='PrintSubTitle'>Investigation</td>");
        stringBuilder.AppendLine("   </tr>");
        stringBuilder.AppendLine("</table>");
        stringBuilder.AppendLine("<table class='TableData  TableDataHover' style='width:100%;'>");
        stringBuilder.AppendLine("<tr>");
        stringBuilder.AppendLine("<td class='TableHead' style='width: 2%;'>Sl#</td>");
        stringBuilder.AppendLine("<td class='TableHead'>Description</td>");
        stringBuilder.AppendLine("<td class='TableHead'>CPT Code</td>");
        stringBuilder.AppendLine("<td class='TableHead'>Quantity</td>");
        stringBuilder.AppendLine("<td  class='TableHead' style='white-space: pre-wrap;'>Remarks</td>");
        stringBuilder.AppendLine("</tr>");
        // Numbering restarts at 1 and counts every printed row.
        int serialNo = 0;
        foreach (DataRow dataRow in investigations.Rows)
        {
          ++serialNo;
          stringBuilder.AppendLine("<tr>");
          stringBuilder.AppendLine("<td class='TableData' >" + Conversions.ToString(serialNo) + "</td>");
          // A row is marked as a future request only when IsFutureRequest equals 'true' as text
          // and FutureDate is present; the description then gets a red '(Requested for date)'
          // note. The null checks come first and && stops before a null is compared. ProperCase
          // capitalises each word and lowercases the rest, so 'CBC COUNT' prints as 'Cbc Count'.
          if (!Information.IsDBNull(dataRow["IsFutureRequest"]) && Operators.ConditionalCompareObjectEqual(dataRow["IsFutureRequest"], "true", false) && !Information.IsDBNull(dataRow["FutureDate"]))
            stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(("<td class='TableData' style='text-align:left;'><div style='white-space:pre-wrap;min-width:250px;word-break: break-word;'>" + Strings.StrConv(Conversions.ToString(dataRow["Description"]), VbStrConv.ProperCase, 0) + "<span style='color:red;'> (Requested for "), dataRow["FutureDate"]), ")</span></div></td>")));
          else
            stringBuilder.AppendLine("<td class='TableData' style='text-align:left;white-space: pre-wrap;'>" + Strings.StrConv(Conversions.ToString(dataRow["Description"]), VbStrConv.ProperCase, 0) + "</td>");
          // CPT and Qty are printed as stored; only Remarks goes through EncodeText.
          stringBuilder.AppendLine("<td class='TableData' ><div style='white-space:pre-wrap;'>" + dataRow["CPT"] + "</div></td>");
          stringBuilder.AppendLine("<td class='TableData' style='text-align:right;' >" + dataRow["Qty"] + "</td>");
          stringBuilder.AppendLine("<td style='white-space: pre-wrap;' class='TableData'>" + EncodeText(dataRow["Remarks"]) + "</td>");
          stringBuilder.AppendLine("</tr>");
        }
        stringBuilder.AppendLine("</table>");
      }
      var graphicalRadiologyBll = new GraphicalRadiologyBLL();
      // Starts empty so that its row count is 0 when no consultation key is given and no
      // prescription query runs.
      DataTable prescriptions = new DataTable();
      // Running number for the radiology rows; the flag below lets the Future Orders divider
      // appear only once.
      int radiologySerialNo = 0;
      bool futureHeaderShown = false;
      // Radiology orders are read using request values (pt_no, VisitNo, DoCode) rather than the
      // method's parameters, with DateTime.MinValue as the date argument.
      var radiologyOrders = graphicalRadiologyBll.GetSavedData(this.Request["pt_no"], this.Request["VisitNo"], this.Request["DoCode"], DateTime.MinValue);
      // Reorders the rows by Vsd_date ascending; the count check avoids CopyToDataTable throwing
      // on an empty result.
      if (radiologyOrders.Rows.Count > 0)
        radiologyOrders = radiologyOrders.Select("", "Vsd_date").CopyToDataTable();
      DateTime visitDate = default(DateTime);
      // GenFunction.ConvertToDate receives the request's VisitDate, the pattern dd/MM/yyyy and
      // this variable by ref; the variable starts as default(DateTime).
      new GenFunction().ConvertToDate(this.Request["VisitDate"], ref visitDate, "dd/MM/yyyy");
      if (radiologyOrders.Rows.Count > 0)
      {
        stringBuilder.AppendLine("<table class='TableData  TableDataHover' style='width:100%;'>");
        stringBuilder.AppendLine("    <tr>");
        stringBuilder.AppendLine("   <td class='PrintSubTitle'>Radiology Order</td>");
        stringBuilder.AppendLine("   </tr>");
        stringBuilder.AppendLine("</table>");
        // The table has eight columns, of which Total no view and Rate are hidden with
        // display:none; the divider row below spans all eight.
        stringBuilder.AppendLine("<table id='GraphRadTable' class='TableData' width='100%'>");
        stringBuilder.AppendLine("<tr>");
        stringBuilder.AppendLine("<th style='text-align:left;width:2%;color:black;' bgcolor='#F5F5F5'>Sl#</th>");
        stringBuilder.AppendLine("<th style='text-align:left; width:8%;color:black;' bgcolor='#F5F5F5'>CPT Code</th>");
        stringBuilder.AppendLine("<th style='text-align:left;width:30%;color:black;' bgcolor='#F5F5F5'>Body Part/Organ</th>");
        stringBuilder.AppendLine("<th style='text-align:left;width:10%;color:black;' bgcolor='#F5F5F5'>Direction</th>");
        stringBuilder.AppendLine("<th style='text-align:left;width:10%;display:none;color:black;' bgcolor='#F5F5F5'>Total no view</th>");
        stringBuilder.AppendLine("<th style='text-align:left; width:15%;color:black;' bgcolor='#F5F5F5'>Clinical info</th>");
        stringBuilder.AppendLine("<th style='text-align:left;width:15%;color:black;' bgcolor='#F5F5F5'>Instruction to technician</th>");
        stringBuilder.AppendLine("<th style='text-align:right;width:10%;display:none;color:black; ' bgcolor='#F5F5F5'>Rate</th>");
        stringBuilder.AppendLine("</tr>");
        foreach (DataRow dataRow in radiologyOrders.Rows)
        {
          ++radiologySerialNo;
          // The first order whose vsd_date differs from the visit date gets a Future Orders
          // divider above it, and no later order does. With a visit date of 05/03 and orders dated
          // 05/03, 05/03, 12/03, the divider appears before the third order. The test compares
          // full DateTime values.
          if (Conversions.ToBoolean(Operators.AndObject(Operators.CompareObjectNotEqual(visitDate, dataRow["vsd_date"], false), !futureHeaderShown)))
          {
            stringBuilder.AppendLine("<tr>");
            stringBuilder.AppendLine("<td colspan='8' style='font-weight:bold;'>Future Orders</td>");
            stringBuilder.AppendLine("</tr>");
            futureHeaderShown = true;
          }
          stringBuilder.AppendLine("<tr>");
          stringBuilder.AppendLine("<td>" + Conversions.ToString(radiologySerialNo) + "</td>");
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td>", dataRow["cpt_code"]), "</td>")));
          // The body part cell holds the organs label and, after a line break, the CPT
          // description; the next line closes the cell.
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='white-space:pre-wrap;word-break: break-all;' ><label class='GraphTd'>", dataRow["Organs"]), "</label>")));
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<br/><b>CPT Desc :</b>", dataRow["pdc_desc"]), "</td>")));
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td>", dataRow["Direction"]), "</td>")));
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='display:none;'>", dataRow["TotalView"]), "</td>")));
          // Clinical info and instructions are encoded; a null Instructions value is replaced with
          // an empty string first.
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='white-space:pre-wrap;word-break: break-all;' class='GraphTd'>", EncodeText(dataRow["ClinicalInfo"])), "</td>")));
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='white-space:pre-wrap;word-break: break-all;' class='GraphTd'>", EncodeText(Interaction.IIf(Information.IsDBNull(dataRow["Instructions"]), "", dataRow["Instructions"]))), "</td>")));
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align:right;display:none;'>", dataRow["PDN_RATE"]), "</td>")));
          stringBuilder.AppendLine("</tr>");
        }
        stringBuilder.AppendLine("</table>");
      }
      var prescriptionBll = new PrescriptionBLL();
      // Holds the current row's numeric dosage and is set again at the top of each row.
      double dosage = 0.0;
      // Cleared for each row before its optional value is read.
      string remarks = "";
      // Becomes 'Y' only on the pending-approval page and is passed to the prescription query.
      string pendingApproval = "N";
      // Dose breakdown rows for medicines with multiple frequencies; stays empty when no
      // consultation key is given.
      var multiDosage = new DataTable();
      // Prescriptions load only for a key that reads as a positive number; otherwise both tables
      // stay empty and the Prescription section is skipped.
      if (Conversion.Val(sOpnKey) > 0.0)
      {
        // Strings.Len returns 0 for a missing value, so an absent Page parameter leaves the flag
        // at 'N'.
        if (Strings.Len(this.Request["Page"]) > 0 && Operators.CompareString(this.Request["Page"], "PendingAppr", false) == 0)
          pendingApproval = "Y";
        // Loads the prescription rows with 'N' and the approval flag; the dose breakdown uses the
        // same rounded key.
        prescriptions = prescriptionBll.LoadPrescription(Convert.ToInt64(Math.Round(Conversion.Val(sOpnKey))), "N", "", "", pendingApproval);
        multiDosage = prescriptionBll.LoadMultiDosage(Convert.ToInt64(Math.Round(Conversion.Val(sOpnKey))), "", "N", "");
      }
      if (prescriptions.Rows.Count > 0)
      {
        stringBuilder.AppendLine("<table class='TableData' style='width:100%;'>");
        stringBuilder.AppendLine("<tr>");
        stringBuilder.AppendLine("<td class='PrintSubTitle' style='width:100%;'>Prescription</td>");
        stringBuilder.AppendLine("</tr>");
        stringBuilder.AppendLine("</table>");
        stringBuilder.AppendLine("<table class='TableData' style='width:100%;'>");
        stringBuilder.AppendLine("<tr>");
        stringBuilder.AppendLine("<th class='TableHead' align='left' style='width:2%;'>Sl#</th>");
        stringBuilder.AppendLine("<th class='TableHead' align='left' >Medicine</th>");
        stringBuilder.AppendLine("<th class='TableHead' align='left' >Dosage</th>");
        stringBuilder.AppendLine("<th class='TableHead' align='left'>Frequency</th>");
        stringBuilder.AppendLine("<th class='TableHead' align='left'>Route</th>");
        stringBuilder.AppendLine("<th class='TableHead' align='left'>Period</th>");
        stringBuilder.AppendLine("<th class='TableHead' align='left'>Remarks</th>");
        stringBuilder.AppendLine("<th class='TableHead' align='left'></th>");
        stringBuilder.AppendLine("</tr>");
        // Numbering restarts at 1 for the prescription list.
        int serialNo = 0;
        foreach (DataRow dataRow in prescriptions.Rows)
        {
          ++serialNo;
          // A null Dosage counts as 0; Val reads the leading number of the stored value.
          dosage = !Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["Dosage"])) ? Conversion.Val(RuntimeHelpers.GetObjectValue(dataRow["Dosage"])) : 0.0;
          stringBuilder.AppendLine("<tr>");
          stringBuilder.AppendLine("<td class='TableData'>" + Conversions.ToString(serialNo) + "</td>");
          // The discharge-medicine marker needs both the doctor setting
          // EnableDuplicatePrescription and a DISCMEDICINE value of 'Y'. The medicine cell shows
          // 'Generic (Brand)' in proper case, so 'ABC XYZ' and 'PQR' print as 'Abc Xyz (Pqr)'.
          if (doctorSettingsDto.EnableDuplicatePrescription && Operators.ConditionalCompareObjectEqual(dataRow["DISCMEDICINE"], "Y", false))
            stringBuilder.AppendLine("<td class='TableData' style='white-space:pre-wrap;'>" + Strings.StrConv(Conversions.ToString(dataRow["GenericName"]), VbStrConv.ProperCase, 0) + " (" + Strings.StrConv(Conversions.ToString(dataRow["MedicineName"]), VbStrConv.ProperCase, 0) + ")<span style='color:red;'>(Discharge medicine)</span></td>");
          else
            stringBuilder.AppendLine("<td class='TableData' style='white-space:pre-wrap;'>" + Strings.StrConv(Conversions.ToString(dataRow["GenericName"]), VbStrConv.ProperCase, 0) + " (" + Strings.StrConv(Conversions.ToString(dataRow["MedicineName"]), VbStrConv.ProperCase, 0) + ")</td>");
          // Medicines flagged MultipleFreq 'true' build their Dosage and Frequency cells from the
          // breakdown rows; other medicines use the single Dosage and Frequency columns of the
          // prescription row.
          if (!Information.IsDBNull(dataRow["MultipleFreq"]) && Operators.ConditionalCompareObjectEqual(dataRow["MultipleFreq"], "true", false))
          {
            DataRow[] dosageRows;
            // External medicines are matched on ExtMedCode. Others are matched on ItemCode plus a
            // VSNORDER equal to this row's Slno, so each prescription line picks up only its own
            // breakdown. The values are quoted inside the filter expression.
            if (!Information.IsDBNull(dataRow["ExternalMedicine"]) && Operators.ConditionalCompareObjectEqual(dataRow["ExternalMedicine"], "Y", false))
              dosageRows = multiDosage.Select(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("ExtMedCode='", dataRow["ExternalMedicineCode"]), "'")), "");
            else
              dosageRows = multiDosage.Select(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("ItemCode='", dataRow["ItemCode"]), "'  AND VSNORDER='"), dataRow["Slno"]), "'")), "");
            // frequencyText and dosageText collect one line per breakdown row. showDosage decides
            // whether dosageText is printed, and hasDosage records whether any row had a positive
            // dose.
            string frequencyText = "";
            string dosageText = "";
            bool showDosage = true;
            bool hasDosage = false;
            if (dosageRows != null)
            {
              // Counts the breakdown rows so the first one can be formatted differently from the
              // rest.
              int dosageIndex = 0;
              foreach (DataRow dosageRow in dosageRows)
              {
                // Column 8 is mapped to a one-letter unit: Days to D, Months to M, Hours to H,
                // Weeks to W; any other value leaves the unit empty.
                string periodCode = "";
                if (Operators.ConditionalCompareObjectEqual(dosageRow[8], "Days", false))
                  periodCode = "D";
                else if (Operators.ConditionalCompareObjectEqual(dosageRow[8], "Months", false))
                  periodCode = "M";
                else if (Operators.ConditionalCompareObjectEqual(dosageRow[8], "Hours", false))
                  periodCode = "H";
                else if (Operators.ConditionalCompareObjectEqual(dosageRow[8], "Weeks", false))
                  periodCode = "W";
                // Each breakdown row adds 'col7 col4  unit', plus ' (col12)' when column 12 is not
                // null, and ends in <br/>. The first row puts one space after column 7 and later
                // rows put two; otherwise they read the same. For example, values 1, 8 and Days on
                // the first row give '1 8  D<br/>'.
                if (dosageIndex == 0)
                {
                  frequencyText = Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(dosageRow[7], " "), dosageRow[4]), "  "), periodCode));
                  if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dosageRow[12])))
                    frequencyText = Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(frequencyText + " (", dosageRow[12]), ")"), "<br/>"));
                  else
                    frequencyText += "<br/>";
                }
                else
                {
                  frequencyText = Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(frequencyText, dosageRow[7]), "  "), dosageRow[4]), "  "), periodCode));
                  if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dosageRow[12])))
                    frequencyText = Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(frequencyText + " (", dosageRow[12]), ")"), "<br/>"));
                  else
                    frequencyText += "<br/>";
                }
                ++dosageIndex;
                // showDosage ends true when any breakdown row has a positive dose in column 3,
                // because hasDosage stays set once true. Doses 5 then 0 give true, 0 then 5 give
                // true, and 0 and 0 give false. With no breakdown rows it keeps its initial true,
                // and an empty dosage cell is printed.
                if (!(Conversion.Val(RuntimeHelpers.GetObjectValue(dosageRow[3])) > 0.0))
                  showDosage = hasDosage;
                else
                {
                  hasDosage = true;
                  showDosage = true;
                }
                // Every breakdown row adds its column 3 value and the row's unit in proper case,
                // one per line, including zero doses. Doses 5 and 0 with unit MG give '5 Mg<br/>0
                // Mg<br/>'.
                dosageText = Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(dosageText, dosageRow[3]), " "), Strings.StrConv(Conversions.ToString(Interaction.IIf(Information.IsDBNull(dataRow["UOM"]), "", dataRow["UOM"])), VbStrConv.ProperCase, 0)), "<br/>"));
              }
            }
            // When no breakdown row has a positive dose, the prescription's own Dosage is used
            // instead, and a zero dosage leaves the cell empty.
            if (showDosage)
              stringBuilder.AppendLine("<td class='TableData'>" + dosageText + "</td>");
            else if (dosage != 0.0)
              stringBuilder.AppendLine("<td class='TableData'>" + Conversions.ToString(dosage) + " " + Strings.StrConv(Conversions.ToString(Interaction.IIf(Information.IsDBNull(dataRow["UOM"]), "", dataRow["UOM"])), VbStrConv.ProperCase, 0) + "</td>");
            else
              stringBuilder.AppendLine("<td class='TableData'></td>");
            // The frequency cell holds the breakdown lines built above.
            stringBuilder.AppendLine("<td class='TableData'>" + frequencyText + "</td>");
          }
          else
          {
            // Reads Dosage again for the single-frequency form, with the same null-to-zero rule.
            if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["Dosage"])))
              dosage = Conversion.Val(RuntimeHelpers.GetObjectValue(dataRow["Dosage"]));
            else
              dosage = 0.0;
            // A zero dosage prints an empty cell rather than '0'; otherwise the cell shows the
            // value and the unit in proper case, so 500 and 'MG' print as '500 Mg'.
            if (dosage != 0.0)
              stringBuilder.AppendLine("<td class='TableData'>" + Conversions.ToString(dosage) + " " + Strings.StrConv(Conversions.ToString(Interaction.IIf(Information.IsDBNull(dataRow["UOM"]), "", dataRow["UOM"])), VbStrConv.ProperCase, 0) + "</td>");
            else
              stringBuilder.AppendLine("<td class='TableData'></td>");
            // Frequency is printed as stored, with null shown as empty.
            stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td class='TableData'>", Interaction.IIf(Information.IsDBNull(dataRow["Frequency"]), "", dataRow["Frequency"])), "</td>")));
          }
          // Route and period are printed as stored, with nulls replaced by empty strings; the
          // period cell joins Period and PeriodTypeDesc with a space.
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td class='TableData'>", Interaction.IIf(Information.IsDBNull(dataRow["Route"]), "", dataRow["Route"])), "</td>")));
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject("<td class='TableData'>", Interaction.IIf(Information.IsDBNull(dataRow["Period"]), "", dataRow["Period"])), " "), Interaction.IIf(Information.IsDBNull(dataRow["PeriodTypeDesc"]), "", dataRow["PeriodTypeDesc"])), "</td>")));
          remarks = "";
          // Proper case is applied before HtmlEncode; in the other order, escapes such as &amp;
          // would become &Amp;.
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["Remarks"])))
            remarks = HttpUtility.HtmlEncode(Strings.StrConv(Conversions.ToString(dataRow["Remarks"]), VbStrConv.ProperCase, 0));
          stringBuilder.AppendLine("<td class='TableData'>" + remarks + "</td>");
          // The approval image appears only on the pending-approval page and only for rows whose
          // Approval equals 1; other rows get an empty last cell to keep eight columns.
          if (Conversions.ToBoolean(Operators.AndObject(Operators.CompareObjectEqual(dataRow["Approval"], 1, false), (Operators.CompareString(this.Request["Page"], "PendingAppr", false) == 0))))
            stringBuilder.AppendLine("<td class='TableData'><img src='../img/Approved.png'/>(Approved)</td>");
          else
            stringBuilder.AppendLine("<td class='TableData'></td>");
          stringBuilder.AppendLine("</tr>");
        }
        stringBuilder.AppendLine("</table>");
      }
      // Other Advices print when the trimmed text is not empty, but the text itself is encoded
      // without trimming.
      if (!string.IsNullOrEmpty(opConsultDto.OtherPrescriptionAdvices.Trim()))
      {
        stringBuilder.AppendLine(" <table class='TableData' style='width:100%;'>");
        stringBuilder.AppendLine("    <tr>");
        stringBuilder.AppendLine("   <td colspan='2'><b>Other Advices</b></td>");
        stringBuilder.AppendLine("   </tr>");
        stringBuilder.AppendLine("    <tr>");
        // The stacked white-space declarations let the browser apply the last one it supports,
        // keeping line breaks and wrapping long words.
        stringBuilder.AppendLine("   <td colspan='2' style='  white-space: pre;  white-space: pre-wrap;  white-space: pre-line;  white-space: -pre-wrap;  white-space: -o-pre-wrap; white-space: -moz-pre-wrap;  white-space: -hp-pre-wrap;  word-wrap: break-word;' >" + HttpUtility.HtmlEncode(opConsultDto.OtherPrescriptionAdvices) + "</td>");
        stringBuilder.AppendLine("   </tr>");
        stringBuilder.AppendLine("   </table>");
      }
      var allergiesBll = new AllergiesBLL();
      // Drug allergies ('D') and other allergies ('X') are fetched separately for the patient,
      // each with the argument 50.
      var drugAllergies = allergiesBll.RetrieveAsDt(sPatientNo, 50, "D");
      var otherAllergies = allergiesBll.RetrieveAsDt(sPatientNo, 50, "X");
      // Each allergy list opens its table, prints its subtitle and numbered rows, and closes the
      // table under the same row-count test.
      if (drugAllergies.Rows.Count > 0)
        stringBuilder.AppendLine(" <table class='TableData' style='width:100%;'>");
      // Numbering starts at 1 and rises by one for each printed allergy.
      int drugAllergyNo = 1;
      if (drugAllergies.Rows.Count > 0)
      {
        stringBuilder.AppendLine("    <tr>");
        stringBuilder.AppendLine("   <td  class='PrintSubTitle'>Drug Allergies</td>");
        stringBuilder.AppendLine("   </tr>");
      }
      foreach (DataRow dataRow in drugAllergies.Rows)
      {
        stringBuilder.AppendLine("    <tr>");
        // Each drug allergy shows the generic name, plus ' (item) ' when MedicineItem is present,
        // all in proper case, numbered and in red.
        stringBuilder.AppendLine("   <td style='white-space:normal;color: rgb(255, 68, 68);'>" + Conversions.ToString(drugAllergyNo) + ". " + Strings.StrConv(Conversions.ToString(Operators.ConcatenateObject(dataRow["GenericName"], Interaction.IIf(Information.IsDBNull(dataRow["MedicineItem"]), "", Operators.ConcatenateObject(Operators.ConcatenateObject(" (", dataRow["MedicineItem"]), ") ")))), VbStrConv.ProperCase, 0) + "</td>");
        stringBuilder.AppendLine("   </tr>");
        ++drugAllergyNo;
      }
      if (drugAllergies.Rows.Count > 0)
        stringBuilder.AppendLine(" </table>");
      if (otherAllergies.Rows.Count > 0)
        stringBuilder.AppendLine(" <table class='TableData' style='width:100%;'>");
      int otherAllergyNo = 1;
      if (otherAllergies.Rows.Count > 0)
      {
        stringBuilder.AppendLine("    <tr>");
        stringBuilder.AppendLine("   <td  class='PrintSubTitle'>Other Allergies</td>");
        stringBuilder.AppendLine("   </tr>");
      }
      foreach (DataRow dataRow in otherAllergies.Rows)
      {
        stringBuilder.AppendLine("    <tr>");
        // Each other allergy shows 'type (detail) ' in proper case, then HTML-encoded, numbered
        // from 1 and in red.
        stringBuilder.AppendLine("   <td style='white-space:normal;color: rgb(255, 68, 68);'>" + Conversions.ToString(otherAllergyNo) + ". " + HttpUtility.HtmlEncode(Strings.StrConv(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(dataRow["ALGYTYPE"], " ("), dataRow["OtherAllergy"]), ") ")), VbStrConv.ProperCase, 0)) + "</td>");
        stringBuilder.AppendLine("   </tr>");
        ++otherAllergyNo;
      }
      // The consultation's free-text OtherAllergy prints in its own table with the same subtitle
      // whenever it is non-empty, independent of the structured rows. It is written after the
      // structured other-allergy rows and before their table's closing tag.
      if (opConsultDto.OtherAllergy.Length > 0)
      {
        stringBuilder.AppendLine(" <table class='TableData' style='width:100%;'>");
        stringBuilder.AppendLine("    <tr>");
        stringBuilder.AppendLine("    <td  class='PrintSubTitle'>Other Allergies</td>");
        stringBuilder.AppendLine("    </tr>");
        stringBuilder.AppendLine("    <tr><td colspan='2' style='white-space:normal;color: rgb(255, 68, 68);'>" + HttpUtility.HtmlEncode(opConsultDto.OtherAllergy) + "</td></tr>");
        stringBuilder.AppendLine(" </table>");
      }
      if (otherAllergies.Rows.Count > 0)
        stringBuilder.AppendLine(" </table>");
      // Type '8' items form Reports and Notes, with their own table opened and closed under the
      // same row-count test.
      var reportsAndNotes = emrItemBll.LoadCompExam(Conversions.ToLong(sOpnKey), "8", "", "", "", "", 0);
      if (reportsAndNotes.Rows.Count > 0)
        stringBuilder.AppendLine(" <table class='TableData' style='width:100%;'>");
      if (reportsAndNotes.Rows.Count > 0)
        stringBuilder.AppendLine("<tr><td  class='PrintSubTitle'>Reports and Notes</td><td>&nbsp;</td></tr>");
      if (reportsAndNotes.Rows.Count > 0)
      {
        foreach (DataRow dataRow in reportsAndNotes.Rows)
        {
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<tr><td  align='left' style='white-space:normal;'>", dataRow["DESCRIPTION"]), "</td>")));
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td align='left'  style='white-space:normal;'>", EncodeText(dataRow["REMARKS"])), "</td></tr>")));
        }
      }
      if (reportsAndNotes.Rows.Count > 0)
        stringBuilder.AppendLine(" </table>");
      bool hasTreatmentNotes = false;
      // The treatment block opens only when at least one of the six treatment fields is non-blank
      // after trimming; the non-short-circuit | evaluates all six fields.
      if (opConsultDto.TreatmentSurgeryOtherReports.Trim().Length > 0 | opConsultDto.TreatmentSurgeryPlan.Trim().Length > 0 | opConsultDto.TreatmentSurgeryProcedure.Trim().Length > 0 | opConsultDto.TreatmentSurgeryObservationNotes.Trim().Length > 0 | opConsultDto.TreatmentSurgeryHandout.Trim().Length > 0 | opConsultDto.TreatmentSurgeryAnaesthesiaNotes.Trim().Length > 0)
        hasTreatmentNotes = true;
      // Each field then adds its own subtitle and its trimmed, encoded text only when it is
      // non-blank, in a fixed order.
      if (hasTreatmentNotes)
      {
        stringBuilder.AppendLine(" <table class='TableData' style='width:100%;'>");
        if (opConsultDto.TreatmentSurgeryOtherReports.Trim().Length > 0)
        {
          stringBuilder.AppendLine("<tr><td  class='PrintSubTitle'>Other Reports (X-Ray, CT, MRI etc)</td><td>&nbsp;</td></tr>");
          stringBuilder.AppendLine("<tr><td  align='left' style='white-space:normal;'>" + HttpUtility.HtmlEncode(opConsultDto.TreatmentSurgeryOtherReports.Trim()) + "</td></tr>");
        }
        if (opConsultDto.TreatmentSurgeryPlan.Trim().Length > 0)
        {
          stringBuilder.AppendLine("<tr><td  class='PrintSubTitle'>Plan for Treatment/Surgery</td><td>&nbsp;</td></tr>");
          stringBuilder.AppendLine("<tr><td  align='left' style='white-space:normal;'>" + HttpUtility.HtmlEncode(opConsultDto.TreatmentSurgeryPlan.Trim()) + "</td></tr>");
        }
        if (opConsultDto.TreatmentSurgeryProcedure.Trim().Length > 0)
        {
          stringBuilder.AppendLine("<tr><td  class='PrintSubTitle'>Procedure</td><td>&nbsp;</td></tr>");
          stringBuilder.AppendLine("<tr><td  align='left' style='white-space:normal;'>" + HttpUtility.HtmlEncode(opConsultDto.TreatmentSurgeryProcedure.Trim()) + "</td></tr>");
        }
        if (opConsultDto.TreatmentSurgeryObservationNotes.Trim().Length > 0)
        {
          stringBuilder.AppendLine("<tr><td  class='PrintSubTitle'>Observation Notes</td></tr>");
          stringBuilder.AppendLine("<tr><td  align='left' style='white-space:normal;'>" + HttpUtility.HtmlEncode(opConsultDto.TreatmentSurgeryObservationNotes.Trim()) + "</td></tr>");
        }
        if (opConsultDto.TreatmentSurgeryHandout.Trim().Length > 0)
        {
          stringBuilder.AppendLine("<tr><td  class='PrintSubTitle'>Handout</td><td>&nbsp;</td></tr>");
          stringBuilder.AppendLine("<tr><td  align='left' style='white-space:normal;'>" + HttpUtility.HtmlEncode(opConsultDto.TreatmentSurgeryHandout.Trim()) + "</td></tr>");
        }
        if (opConsultDto.TreatmentSurgeryAnaesthesiaNotes.Trim().Length > 0)
        {
          stringBuilder.AppendLine("<tr><td  class='PrintSubTitle'>Anaesthesia Notes</td><td>&nbsp;</td></tr>");
          stringBuilder.AppendLine("<tr><td  align='left' style='white-space:normal;'>" + HttpUtility.HtmlEncode(opConsultDto.TreatmentSurgeryAnaesthesiaNotes.Trim()) + "</td></tr>");
        }
        stringBuilder.AppendLine("</table>");
      }
      if (Conversions.ToDouble(this.Request["er"]) == 1.0)
      {
        stringBuilder.AppendLine(" <table class='TableData' style='width:100%;'>");
        // Disposal text and its time share one row; the surrounding table is written even when
        // both fields are blank.
        if (opConsultDto.Disposal.Trim().Length > 0)
        {
          stringBuilder.AppendLine("<tr><td  class='PrintSubTitle'>Disposal</td><td>&nbsp;</td></tr>");
          stringBuilder.AppendLine("<tr>");
          stringBuilder.AppendLine("<td width='20%' align='left' style='white-space:pre-wrap;'>" + HttpUtility.HtmlEncode(opConsultDto.Disposal.Trim()) + "</td>");
          stringBuilder.AppendLine("<td  align='left' style='white-space:normal;'>Time : " + opConsultDto.DisposalTime.Trim() + "</td>");
          stringBuilder.AppendLine("</tr>");
        }
        if (opConsultDto.DisposalRemarks.Trim().Length > 0)
        {
          stringBuilder.AppendLine("<tr><td  class='PrintSubTitle'>Remarks</td><td>&nbsp;</td></tr>");
          stringBuilder.AppendLine("<tr><td colspan='2' align='left' style='white-space:pre-wrap;'>" + HttpUtility.HtmlEncode(opConsultDto.DisposalRemarks.Trim()) + "</td></tr>");
        }
        stringBuilder.AppendLine(" </table>");
      }
      var referenceBll = new ReferenceBLL();
      // References are matched by patient, the consultation's doctor and its visit date, not by
      // consultation key.
      var references = referenceBll.GetReferenceItems(sPatientNo, opConsultDto.DoctorCode, opConsultDto.VisitDate, "", "", "", "");
      if (references.Rows.Count > 0)
      {
        stringBuilder.AppendLine("<h3 class='PrintSubTitle' style='width:100%;'>Reference Request</h3>");
        stringBuilder.AppendLine("<table class='TableData FS11 TableDataHover' style='width:100%;'>");
        stringBuilder.AppendLine("<tr>");
        stringBuilder.AppendLine("<td class='TableHead'>Sl#</td>");
        stringBuilder.AppendLine("<td class='TableHead'>Requested Date</td>");
        stringBuilder.AppendLine("<td class='TableHead'>Referred To</td>");
        stringBuilder.AppendLine("<td class='TableHead'>Hospital</td>");
        stringBuilder.AppendLine("<td class='TableHead'>Approve Req.</td>");
        stringBuilder.AppendLine("<td class='TableHead'>Type</td>");
        stringBuilder.AppendLine("<td class='TableHead'>Remarks</td>");
        stringBuilder.AppendLine("</tr>");
        int serialNo = 0;
        foreach (DataRow dataRow in references.Rows)
        {
          ++serialNo;
          stringBuilder.AppendLine("<tr>");
          stringBuilder.AppendLine("<td class='TableData'>" + Conversions.ToString(serialNo) + "</td>");
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td class='TableData'>", dataRow["VREQTODATE"]), "</td>")));
          // Referred-to names get a 'Dr. ' prefix and are shown in proper case.
          stringBuilder.AppendLine("<td class='TableData'> Dr. " + Strings.StrConv(dataRow["DOCTORTONAME"].ToString(), VbStrConv.ProperCase, 0) + "</td>");
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td class='TableData'>", dataRow["MHC_DESC"]), "</td>")));
          // A VAPPROVALREQ of 'Y' shows Yes; any other value leaves the cell empty.
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td class='TableData'>", Interaction.IIf(Operators.CompareString(dataRow["VAPPROVALREQ"].ToString(), "Y", false) == 0, "Yes", "")), "</td>")));
          stringBuilder.AppendLine("<td class='TableData'>" + dataRow["VISITTYPE"].ToString() + "</td>");
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["VISITREMARKS"])))
          {
            // Uses the same encode-then-<br> order as the special comments, with \r\n replaced
            // before the single characters.
            string visitRemarks = HttpUtility.HtmlEncode(dataRow["VISITREMARKS"].ToString()).Replace("\r\n", "<br>");
            visitRemarks = visitRemarks.Replace("\r", "<br>");
            visitRemarks = visitRemarks.Replace("\n", "<br>");
            stringBuilder.AppendLine("<td class='TableData'>" + visitRemarks + "</td>");
          }
          else
            stringBuilder.AppendLine("<td class='TableData'></td>");
        }
        stringBuilder.AppendLine("</table>");
      }
      var observationNotesBll = new ObservationNotesBLL();
      // Observation notes are keyed by the request's Pt_No and VisitNo; request keys are not
      // case-sensitive, so Pt_No reads the same value as pt_no.
      var observationNotes = observationNotesBll.LoadObservationNotesForPrint(this.Request["Pt_No"], this.Request["VisitNo"], "");
      if (observationNotes.Rows.Count > 0)
      {
        stringBuilder.AppendLine("<table class='TableData  TableDataHover' style='width:100%;'>");
        stringBuilder.AppendLine("    <tr>");
        stringBuilder.AppendLine("   <td class='PrintSubTitle'>Observation Notes</td>");
        stringBuilder.AppendLine("   </tr>");
        stringBuilder.AppendLine("</table>");
        stringBuilder.AppendLine("<table class='TableData  TableDataHover' style='width:100%;'>");
        stringBuilder.AppendLine("<tr>");
        stringBuilder.AppendLine("<td class='TableHead' style='font-weight:bold;width:6%;'>Sl#</td>");
        stringBuilder.AppendLine("<td class='TableHead' style='font-weight:bold;width:25%;'>Observation Date</td>");
        stringBuilder.AppendLine("<td class='TableHead' style='font-weight:bold;width:25%;'>Doctor</td>");
        stringBuilder.AppendLine("<td class='TableHead' style='font-weight:bold;'>Observation Notes</td>");
        stringBuilder.AppendLine("</tr>");
        // Numbering restarts at 1 for the observation notes.
        int serialNo = 0;
        foreach (DataRow dataRow in observationNotes.Rows)
        {
          ++serialNo;
          stringBuilder.AppendLine("<tr>");
          stringBuilder.AppendLine("<td class='TableData' style='width:2%;'>" + Conversions.ToString(serialNo) + "</td>");
          stringBuilder.AppendLine("<td class='TableData'>");
          // A null time or null notes value prints an empty cell; the notes are encoded.
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["OND_TIME"])))
            stringBuilder.AppendLine(Conversions.ToString(RuntimeHelpers.GetObjectValue(dataRow["OND_TIME"])));
          stringBuilder.AppendLine("</td>");
          stringBuilder.AppendLine("<td class='TableData'>");
          stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(dataRow["DOC_NAME"], "")));
          stringBuilder.AppendLine("</td>");
          stringBuilder.AppendLine("<td class='TableData'>");
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["ONC_OBSERNOTES"])))
            stringBuilder.AppendLine(EncodeText(dataRow["ONC_OBSERNOTES"]));
          stringBuilder.AppendLine("</td>");
          stringBuilder.AppendLine("</tr>");
        }
        stringBuilder.AppendLine("</table>");
        stringBuilder.AppendLine("</div>");
        stringBuilder.AppendLine("</div>");
      }
      var observationBll = new CAObservationBLL();
      string dischargeStatus = "";
      var doctorBll = new DoctorBLL();
      int dischargeNo = 1;
      // Discharge data is looked up using request values. Only the first returned row is printed,
      // as a one-row table numbered 1.
      var discharge = observationBll.GetDischarge(this.Request["Pt_No"], this.Request["VisitNo"], this.Request["DoCode"]);
      if (discharge.Rows.Count > 0)
      {
        stringBuilder.AppendLine("<table class='TableData  TableDataHover' style='width:100%;'>");
        stringBuilder.AppendLine("    <tr>");
        stringBuilder.AppendLine("   <td class='PrintSubTitle'>Discharge Entry</td>");
        stringBuilder.AppendLine("   </tr>");
        stringBuilder.AppendLine("</table>");
        stringBuilder.AppendLine("<table class='TableData  TableDataHover' style='width:100%;'>");
        stringBuilder.AppendLine("<tr>");
        stringBuilder.AppendLine("<td class='TableHead' style='font-weight:bold;width:6%;'>Sl#</td>");
        stringBuilder.AppendLine("<td class='TableHead' style='font-weight:bold;width:25%;'>Discharge By</td>");
        stringBuilder.AppendLine("<td class='TableHead' style='font-weight:bold;width:25%;'>Discharge Date</td>");
        stringBuilder.AppendLine("<td class='TableHead' style='font-weight:bold;'>Discharge Status</td>");
        stringBuilder.AppendLine("<td class='TableHead' style='font-weight:bold;'>Remarks</td>");
        stringBuilder.AppendLine("</tr>");
        stringBuilder.AppendLine("<tr>");
        stringBuilder.AppendLine("<td class='TableData'>" + Conversions.ToString(dischargeNo) + "</td>");
        stringBuilder.AppendLine("<td class='TableData'>");
        // The discharging doctor's name comes from a second lookup on ODC_DOCODE, with a null code
        // passed as an empty string. If no doctor or no DocName is returned, the cell stays empty.
        DataTable userWiseDoctors = doctorBll.GetUserWiseDoctors("", Conversions.ToString(Interaction.IIf(!Information.IsDBNull(discharge.Rows[0]["ODC_DOCODE"]), discharge.Rows[0]["ODC_DOCODE"], "")), "");
        if (userWiseDoctors.Rows.Count > 0 && !Information.IsDBNull(RuntimeHelpers.GetObjectValue(userWiseDoctors.Rows[0]["DocName"])))
          stringBuilder.AppendLine(Conversions.ToString(userWiseDoctors.Rows[0]["DocName"]));
        stringBuilder.AppendLine("</td>");
        stringBuilder.AppendLine("<td class='TableData'>");
        // The discharge date uses the same dd/MM/yyyy hh:mm:ss tt pattern as the vitals.
        if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(discharge.Rows[0]["ODC_DISDATE"])))
          stringBuilder.AppendLine(new ClassDbFunctions().GetDateString(Conversions.ToDate(discharge.Rows[0]["ODC_DISDATE"]), "dd/MM/yyyy hh:mm:ss tt"));
        stringBuilder.AppendLine("</td>");
        // ODC_DISTYPE letters map to fixed status texts; an unmatched letter or a null leaves
        // dischargeStatus empty, so the status cell prints blank.
        if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(discharge.Rows[0]["ODC_DISTYPE"])))
        {
          if (Operators.ConditionalCompareObjectEqual(discharge.Rows[0]["ODC_DISTYPE"], "R", false))
            dischargeStatus = "Recovered";
          else if (Operators.ConditionalCompareObjectEqual(discharge.Rows[0]["ODC_DISTYPE"], "E", false))
            dischargeStatus = "Expired";
          else if (Operators.ConditionalCompareObjectEqual(discharge.Rows[0]["ODC_DISTYPE"], "Q", false))
            dischargeStatus = "Discharge On Request";
          else if (Operators.ConditionalCompareObjectEqual(discharge.Rows[0]["ODC_DISTYPE"], "U", false))
            dischargeStatus = "Unchanged";
          else if (Operators.ConditionalCompareObjectEqual(discharge.Rows[0]["ODC_DISTYPE"], "D", false))
            dischargeStatus = "Diagnosis Only";
          else if (Operators.ConditionalCompareObjectEqual(discharge.Rows[0]["ODC_DISTYPE"], "A", false))
            dischargeStatus = "Absconded";
          else if (Operators.ConditionalCompareObjectEqual(discharge.Rows[0]["ODC_DISTYPE"], "T", false))
            dischargeStatus = "Autopsy";
          else if (Operators.ConditionalCompareObjectEqual(discharge.Rows[0]["ODC_DISTYPE"], "H", false))
            dischargeStatus = "Transfer to Other Hospital";
          else if (Operators.ConditionalCompareObjectEqual(discharge.Rows[0]["ODC_DISTYPE"], "O", false))
            dischargeStatus = "Others";
        }
        stringBuilder.AppendLine("<td class='TableData'>");
        stringBuilder.AppendLine(dischargeStatus);
        stringBuilder.AppendLine("</td>");
        stringBuilder.AppendLine("<td class='TableData'>");
        // Discharge remarks are encoded; a null prints nothing.
        if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(discharge.Rows[0]["ODC_REMARKS"])))
          stringBuilder.AppendLine(EncodeText(discharge.Rows[0]["ODC_REMARKS"]));
        stringBuilder.AppendLine("</td>");
        stringBuilder.AppendLine("</tr>");
        stringBuilder.AppendLine("</table>");
        stringBuilder.AppendLine("</div>");
        stringBuilder.AppendLine("</div>");
      }
      var dialysisBll = new DialysisBLL();
      var dialysisRows = new DataTable();
      var cellHtml = string.Empty;
      if (Conversions.ToDouble(sOpnKey) > 0.0)
      {
        dialysisRows = dialysisBll.GetPrescriptions(Conversions.ToLong(sOpnKey), "", 0);
      }
      if (dialysisRows.Rows.Count > 0)
      {
        // Each dialysis row produces its own titled block, with one label-and-value row for each
        // field that has data.
        int lastIndex = dialysisRows.Rows.Count - 1;
        for (int index = 0; index <= lastIndex; ++index)
        {
          stringBuilder.AppendLine("<div class='TSDashBoard SixtyPerW W98' style='padding-top:2px;'>");
          stringBuilder.AppendLine("<h1 class='PrintSubTitle'><b>Dialysis Request Details</b></h1>");
          stringBuilder.AppendLine("<table class='TableData' style='width:100%;border:none;' cellspacing='0' cellpadding='0'>");
          // The start date is formatted dd/MM/yyyy with the invariant culture; a null date leaves
          // cellHtml empty, so the row is skipped.
          cellHtml = Conversions.ToString(!Information.IsDBNull(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPD_STARTDATE"]) ? ("<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + Conversions.ToDate(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPD_STARTDATE"]).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "</td>") : "");
          // Each field follows the same pattern: build a value cell or an empty string, and print
          // the labelled row only when the cell is not empty.
          if (Operators.CompareString(cellHtml, string.Empty, false) != 0)
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>Dialysis Start Date:&nbsp</b></td>" + cellHtml + "</tr>");
          cellHtml = string.Empty;
          cellHtml = Conversions.ToString(Information.IsDBNull(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DFC_DESC"]) ? "" : ("<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + Conversions.ToString(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DFC_DESC"]) + "</td>"));
          if (Operators.CompareString(cellHtml, string.Empty, false) != 0)
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>Dialysis Frequency:&nbsp</b></td>" + cellHtml + "</tr>");
          cellHtml = string.Empty;
          cellHtml = Conversions.ToString(Information.IsDBNull(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPN_DRYWEIGHT"]) ? "" : ("<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + Conversions.ToString(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPN_DRYWEIGHT"]) + "&nbspKg</td>"));
          if (Operators.CompareString(cellHtml, string.Empty, false) != 0)
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>Dry Weight:&nbsp</b></td>" + cellHtml + "</tr>");
          cellHtml = string.Empty;
          // The dialysis type code is resolved by fetching the full type list and selecting the
          // matching DTC_CODE. With no match the description is empty, but it is still wrapped in
          // a cell, so the row prints with a blank value. The list is fetched again for every
          // dialysis row.
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DTC_CODE"])))
          {
            DataTable dialysisTypes = new DialysisBLL().GetDialysisTypes("");
            DataRow[] typeRows = dialysisTypes.Select(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("[DTC_CODE]='", dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DTC_CODE"]), "'")));
            if (!Information.IsNothing(typeRows))
              cellHtml = typeRows.Count<DataRow>() <= 0 ? string.Empty : typeRows[0]["DTC_DESCRIPTION"].ToString();
            cellHtml = Conversions.ToString(Information.IsDBNull(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DTC_CODE"]) ? "" : ("<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + cellHtml + "</td>"));
          }
          else
            cellHtml = string.Empty;
          if (Operators.CompareString(cellHtml, string.Empty, false) != 0)
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>Dialysis Type:&nbsp</b></td>" + cellHtml + "</tr>");
          cellHtml = string.Empty;
          cellHtml = Conversions.ToString(Information.IsDBNull(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DTC_DESC"]) ? "" : ("<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + Conversions.ToString(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DTC_DESC"]) + "</td>"));
          if (Operators.CompareString(cellHtml, string.Empty, false) != 0)
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>Dialyzer Type:&nbsp</b></td>" + cellHtml + "</tr>");
          cellHtml = string.Empty;
          cellHtml = Conversions.ToString(Information.IsDBNull(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPN_DURATION"]) ? "" : ("<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + Conversions.ToString(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPN_DURATION"]) + "&nbspHours</td>"));
          if (Operators.CompareString(cellHtml, string.Empty, false) != 0)
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>Duration:&nbsp</b></td>" + cellHtml + "</tr>");
          cellHtml = string.Empty;
          // Heparin Model prints Yes only when PRC_HEPARENMODEL is 'Y'; ToString turns a null into
          // an empty string, so a null just skips the row.
          cellHtml += Operators.CompareString(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["PRC_HEPARENMODEL"].ToString(), "Y", false) == 0 ? "<td>Yes</td>" : "";
          if (Operators.CompareString(cellHtml, string.Empty, false) != 0)
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>Heparin Model:&nbsp</b></td>" + cellHtml + "</tr>");
          cellHtml = string.Empty;
          cellHtml = Conversions.ToString(Information.IsDBNull(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["ACC_DESC"]) ? "" : ("<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + Conversions.ToString(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["ACC_DESC"]) + "</td>"));
          if (Operators.CompareString(cellHtml, string.Empty, false) != 0)
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>Anticoagulation:&nbsp</b></td>" + cellHtml + "</tr>");
          cellHtml = string.Empty;
          cellHtml = Conversions.ToString(Information.IsDBNull(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["ACC_TYPE"]) ? "" : ("<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + Conversions.ToString(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["ACC_TYPE"]) + "</td>"));
          if (Operators.CompareString(cellHtml, string.Empty, false) != 0)
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>Anticoagulation Type:&nbsp</b></td>" + cellHtml + "</tr>");
          cellHtml = string.Empty;
          cellHtml = Conversions.ToString(Information.IsDBNull(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["PRN_DOSAGE"]) ? "" : ("<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + Conversions.ToString(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["PRN_DOSAGE"]) + "</td>"));
          // Dosage, infusion, pump speed and dialysate values must also differ from 0, so a stored
          // zero is hidden in the same way as a null.
          if (Operators.CompareString(cellHtml, string.Empty, false) != 0 && Conversions.ToBoolean(Operators.CompareObjectNotEqual(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["PRN_DOSAGE"], 0, false)))
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>Dosage:&nbsp</b></td>" + cellHtml + "</tr>");
          cellHtml = string.Empty;
          cellHtml = Conversions.ToString(Information.IsDBNull(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["PRN_INFUICION"]) ? "" : ("<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + Conversions.ToString(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["PRN_INFUICION"]) + "&nbspml/hour</td>"));
          if (Operators.CompareString(cellHtml, string.Empty, false) != 0 && Conversions.ToBoolean(Operators.CompareObjectNotEqual(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["PRN_INFUICION"], 0, false)))
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>Infusion:&nbsp</b></td>" + cellHtml + "</tr>");
          cellHtml = string.Empty;
          cellHtml = Conversions.ToString(Information.IsDBNull(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["PRN_PUMPSPEED"]) ? "" : ("<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + Conversions.ToString(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["PRN_PUMPSPEED"]) + "&nbspml/s</td>"));
          if (Operators.CompareString(cellHtml, string.Empty, false) != 0 && Conversions.ToBoolean(Operators.CompareObjectNotEqual(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["PRN_PUMPSPEED"], 0, false)))
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>Blood Flow Rate:&nbsp</b></td>" + cellHtml + "</tr>");
          cellHtml = string.Empty;
          cellHtml = Conversions.ToString(Information.IsDBNull(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["PRN_DIALYSATE"]) ? "" : ("<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + Conversions.ToString(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["PRN_DIALYSATE"]) + "&nbspml/s</td>"));
          if (Operators.CompareString(cellHtml, string.Empty, false) != 0 && Conversions.ToBoolean(Operators.CompareObjectNotEqual(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["PRN_DIALYSATE"], 0, false)))
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>Dialysate Flow Rate:&nbsp</b></td>" + cellHtml + "</tr>");
          cellHtml = string.Empty;
          // A serology flag equal to 'Y' always prints a Yes row; the date cell is added only when
          // the matching date is present, formatted dd/MM/yyyy.
          if (Operators.CompareString(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPC_HBV"].ToString(), "Y", false) == 0)
          {
            if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPD_HBV_DATE"])))
              cellHtml = "<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + Conversions.ToDate(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPD_HBV_DATE"]).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "</td>";
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>HBsAg:&nbsp</b>Yes&nbsp&nbsp&nbsp&nbsp</td>" + cellHtml + "</tr>");
          }
          cellHtml = string.Empty;
          if (Operators.CompareString(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPC_HCV"].ToString(), "Y", false) == 0)
          {
            if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPD_HCV_DATE"])))
              cellHtml = "<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + Conversions.ToDate(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPD_HCV_DATE"]).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "</td>";
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>HCV:&nbsp</b>Yes&nbsp&nbsp&nbsp&nbsp</td>" + cellHtml + "</tr>");
          }
          cellHtml = string.Empty;
          if (Operators.CompareString(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPC_HIV"].ToString(), "Y", false) == 0)
          {
            if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPD_HIV_DATE"])))
              cellHtml = "<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + Conversions.ToDate(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPD_HIV_DATE"]).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "</td>";
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>HIV:&nbsp</b>Yes&nbsp&nbsp&nbsp&nbsp</td>" + cellHtml + "</tr>");
          }
          cellHtml = string.Empty;
          if (Operators.CompareString(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPC_HBSAB"].ToString(), "Y", false) == 0)
          {
            if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPD_HBSAB_DATE"])))
              cellHtml = "<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + Conversions.ToDate(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DPD_HBSAB_DATE"]).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "</td>";
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>HBsAb:&nbsp</b>Yes&nbsp&nbsp&nbsp&nbsp</td>" + cellHtml + "</tr>");
          }
          cellHtml = string.Empty;
          // Patient status letters N, A and C map to Normal, Acute and Chronic. Any other non-null
          // letter still yields an empty cell, so the row prints with no value.
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DVC_PATIENTSTATUS"])))
          {
            object patientStatus = dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["DVC_PATIENTSTATUS"];
            if (Operators.ConditionalCompareObjectEqual(patientStatus, "N", false))
              cellHtml = "Normal";
            else if (Operators.ConditionalCompareObjectEqual(patientStatus, "A", false))
              cellHtml = "Acute";
            else if (Operators.ConditionalCompareObjectEqual(patientStatus, "C", false))
              cellHtml = "Chronic";
            cellHtml = "<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + cellHtml + "</td>";
          }
          if (Operators.CompareString(cellHtml, string.Empty, false) != 0)
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>Patient Status:&nbsp</b></td>" + cellHtml + "</tr>");
          cellHtml = string.Empty;
          cellHtml = Conversions.ToString(Information.IsDBNull(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["PRC_REMARK"]) ? "" : ("<td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' >" + EncodeText(dialysisRows.AsEnumerable().ElementAtOrDefault<DataRow>(index)["PRC_REMARK"]) + "</td>"));
          if (Operators.CompareString(cellHtml, string.Empty, false) != 0)
            stringBuilder.AppendLine("<tr><td style='height:12px;padding-bottom:8px;'><b>Remarks:&nbsp</b></td>" + cellHtml + "</tr>");
          // Comorbidities belong to the patient, not to the dialysis row, so the same list is
          // fetched and printed inside every dialysis block.
          DataTable patientComorbidities = new DialysisBLL().GetPatientCommorbidities(sPatientNo);
          if (patientComorbidities.Rows.Count > 0)
          {
            cellHtml = string.Empty;
            // The list is printed only when the first comorbidity row has a code. After the
            // Comorbidities heading cell, each code is matched against the full comorbidity list
            // and shown as 'description : Yes'.
            if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(patientComorbidities.AsEnumerable().ElementAtOrDefault<DataRow>(0)["CBC_CODE"])))
            {
              stringBuilder.AppendLine("<td class='SubText' style='height:12px;padding-top:4px;color:#fff;'>Comorbidities</td>");
              foreach (DataRow dataRow in patientComorbidities.Rows)
              {
                // The full list is fetched again for every comorbidity row. A code with no match
                // prints ' : Yes' with an empty description, while a null code prints nothing.
                DataTable comorbidities = new DialysisBLL().GetCommorbidities();
                DataRow[] comorbidityRows = comorbidities.Select(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("[CBC_CODE]='", dataRow["CBC_CODE"]), "'")));
                if (!Information.IsNothing(comorbidityRows))
                  cellHtml = comorbidityRows.Count<DataRow>() <= 0 ? string.Empty : comorbidityRows[0]["CBC_DESCRIPTION"].ToString();
                cellHtml = Conversions.ToString(Information.IsDBNull(dataRow["CBC_CODE"]) ? "" : ("<tr><td style='white-space: pre-wrap;word-wrap: break-word;padding-top:3px;' ><b>" + cellHtml + "&nbsp:</b>&nbspYes</td></tr>"));
                if (Operators.CompareString(cellHtml, string.Empty, false) != 0)
                  stringBuilder.AppendLine(cellHtml);
              }
            }
            else
              cellHtml = string.Empty;
          }
          stringBuilder.AppendLine("</table>");
          stringBuilder.AppendLine("</div>");
        }
      }
      // Drops the reference rows after they are printed; the table is not read again.
      references.Clear();
      // Emergency medications for the consultation key, which is parsed leniently with Val as in
      // the other prescription calls.
      var erMedications = prescriptionBll.LoadERMedications(Convert.ToInt64(Math.Round(Conversion.Val(sOpnKey))));
      if (erMedications.Rows.Count > 0)
      {
        stringBuilder.AppendLine("<table class='TableData' style='width:100%;'>");
        stringBuilder.AppendLine("<tr>");
        stringBuilder.AppendLine("<td class='PrintSubTitle' style='width:100%;'>Emergency Medicine Given</td>");
        stringBuilder.AppendLine("</tr>");
        stringBuilder.AppendLine("</table>");
        stringBuilder.AppendLine("<table class='TableData' style='width:100%;'>");
        stringBuilder.AppendLine("<tr>");
        stringBuilder.AppendLine("<td  style='width:100%;'><div class='SubText'>Medication Details</div></td>");
        stringBuilder.AppendLine("</tr>");
        stringBuilder.AppendLine("</table>");
        stringBuilder.AppendLine("<table class='TableData' style='width:100%;'>");
        stringBuilder.AppendLine("<tr>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Time ordered</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Medication</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Dose</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Route</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Ordered by</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Checked by/ ID #</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Given by RN/ ID#</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Time given</th>");
        stringBuilder.AppendLine("</tr>");
        foreach (DataRow dataRow in erMedications.Rows)
        {
          stringBuilder.AppendLine("<tr>");
          // Each column is printed when its value is not null and as a non-breaking space
          // otherwise, keeping all eight columns aligned. EditTime uses the invariant culture with
          // a 12-hour clock and an AM/PM marker.
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["EditTime"])))
            stringBuilder.AppendLine("<td style='text-align: left;'>" + Conversions.ToDate(dataRow["EditTime"]).ToString("dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture) + "</td>");
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          // Medicine names, and the ordering doctor below, are shown in proper case.
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["FullMedicineName"])))
            stringBuilder.AppendLine("<td style='text-align: left;'>" + Strings.StrConv(dataRow["FullMedicineName"].ToString(), VbStrConv.ProperCase, 0) + "</td>");
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["Dosage"])))
            stringBuilder.AppendLine("<td style='text-align: left;'>" + dataRow["Dosage"] + "</td>");
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["Route"])))
            stringBuilder.AppendLine("<td style='text-align: left;'>" + dataRow["Route"] + "</td>");
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["OrderedDoc"])))
            stringBuilder.AppendLine("<td style='text-align: left;'>" + Strings.StrConv(dataRow["OrderedDoc"].ToString(), VbStrConv.ProperCase, 0) + "</td>");
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          // The checked-by and given-by codes are each turned into a short user name by a separate
          // lookup on every row.
          var userProfileBll = new UserProfileBLL();
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["CheckedBy"])))
          {
            // The code is trimmed and any single quote is doubled, so the value stays inside the
            // quoted literal of the filter text; an unknown code prints an empty cell.
            var checkedByUsers = userProfileBll.GetDatatable("A.US_CODE = '" + dataRow["CheckedBy"].ToString().Trim().Replace("'", "''") + "'");
            if (checkedByUsers.Rows.Count > 0)
              stringBuilder.AppendLine("<td style='text-align: left;'>" + checkedByUsers.Rows[0]["UserShortName"] + "</td>");
            else
              stringBuilder.AppendLine("<td>&nbsp;</td>");
          }
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["GivenBy"])))
          {
            var givenByUsers = userProfileBll.GetDatatable("A.US_CODE = '" + dataRow["GivenBy"].ToString().Trim().Replace("'", "''") + "'");
            if (givenByUsers.Rows.Count > 0)
              stringBuilder.AppendLine("<td style='text-align: left;'>" + givenByUsers.Rows[0]["UserShortName"] + "</td>");
            else
              stringBuilder.AppendLine("<td>&nbsp;</td>");
          }
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          // GivenTime is printed as stored.
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["GivenTime"])))
            stringBuilder.AppendLine(Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("<td style='text-align: left;'>", dataRow["GivenTime"]), "</td>")));
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          stringBuilder.AppendLine("</tr>");
        }
        stringBuilder.AppendLine("</table>");
      }
      // Clears the medication rows once they are printed.
      erMedications.Clear();
      // ER infusions for the same key, printed in a ten-column table.
      var erInfusions = prescriptionBll.LoadERInfusions(Convert.ToInt64(Math.Round(Conversion.Val(sOpnKey))));
      if (erInfusions.Rows.Count > 0)
      {
        stringBuilder.AppendLine("<table class='TableData' style='width:100%;'>");
        stringBuilder.AppendLine("<tr>");
        stringBuilder.AppendLine("<td  style='width:100%;'><div class='SubText'>ER Infusion Details</div></td>");
        stringBuilder.AppendLine("</tr>");
        stringBuilder.AppendLine("</table>");
        stringBuilder.AppendLine("<table class='TableData' style='width:100%;'>");
        stringBuilder.AppendLine(" <tr>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Date</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Time</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Fluid Type</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>INF. Time</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Additives</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Doctor</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Start Time</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>End Time</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Given by</th>");
        stringBuilder.AppendLine("<th style='text-align: left;' class='TableHead'>Reviewed By</th>");
        stringBuilder.AppendLine("</tr>");
        foreach (DataRow dataRow in erInfusions.Rows)
        {
          stringBuilder.AppendLine("<tr>");
          // As with medications, a null value prints a non-breaking space so the columns stay
          // aligned; Additives is the only field that is encoded.
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["OrderDate"])))
            stringBuilder.AppendLine("<td style='text-align: left;'>" + dataRow["OrderDate"] + "</td>");
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["OrderTime"])))
            stringBuilder.AppendLine("<td style='text-align: left;'>" + dataRow["OrderTime"] + "</td>");
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["FluidName"])))
            stringBuilder.AppendLine("<td style='text-align: left;'>" + dataRow["FluidName"] + "</td>");
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["InfTime"])))
            stringBuilder.AppendLine("<td style='text-align: left;'>" + dataRow["InfTime"] + "</td>");
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["Additives"])))
            stringBuilder.AppendLine("<td style='text-align: left;'>" + EncodeText(dataRow["Additives"]) + "</td>");
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["OrderedDRName"])))
            stringBuilder.AppendLine("<td style='text-align: left;'>" + dataRow["OrderedDRName"] + "</td>");
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["StartTime"])))
            stringBuilder.AppendLine("<td style='text-align: left;'>" + dataRow["StartTime"] + "</td>");
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["EndTime"])))
            stringBuilder.AppendLine("<td style='text-align: left;'>" + dataRow["EndTime"] + "</td>");
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          // The Given by column is filled from GivenBy and the Reviewed By column from CheckedBy,
          // each resolved to a short user name with the same quote-doubling lookup.
          var userProfileBll = new UserProfileBLL();
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["GivenBy"])))
          {
            var givenByUsers = userProfileBll.GetDatatable("A.US_CODE = '" + dataRow["GivenBy"].ToString().Trim().Replace("'", "''") + "'");
            if (givenByUsers.Rows.Count > 0)
              stringBuilder.AppendLine("<td style='text-align: left;'>" + givenByUsers.Rows[0]["UserShortName"] + "</td>");
            else
              stringBuilder.AppendLine("<td>&nbsp;</td>");
          }
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRow["CheckedBy"])))
          {
            var checkedByUsers = userProfileBll.GetDatatable("A.US_CODE = '" + dataRow["CheckedBy"].ToString().Trim().Replace("'", "''") + "'");
            if (checkedByUsers.Rows.Count > 0)
              stringBuilder.AppendLine("<td style='text-align: left;'>" + checkedByUsers.Rows[0]["UserShortName"] + "</td>");
            else
              stringBuilder.AppendLine("<td>&nbsp;</td>");
          }
          else
            stringBuilder.AppendLine("<td>&nbsp;</td>");
          stringBuilder.AppendLine("</tr>");
        }
        stringBuilder.AppendLine("</table>");
      }
      // Reached only when every section has completed; the whole fragment is returned as one
      // string.
      result = stringBuilder.ToString();
    }
    catch (Exception ex)
    {
      var genFunction = new GenFunction();
      // Logs the method name, the exception message and the request's raw URL, along with the
      // exception itself.
      genFunction.AddToLogFile("Method : " + MethodBase.GetCurrentMethod().Name + " , Exception: " + ex.Message + " Exception Path : " + HttpContext.Current.Request.RawUrl, ex, "", "");
      // null signals failure to the caller; Page_Load assigns it directly to the literal, which
      // then renders no summary.
      result = null;
    }
    return result;
  }

  /// <summary>
  /// Turns a period type into its enum member name, or into an empty string when the number has no
  /// defined member. An unknown code therefore prints nothing instead of the bare digits that
  /// Enum.ToString would give.
  /// </summary>
  private string GetPeriodType(EMRItemDto.PeriodTypes periodType)
  {
    return Enum.IsDefined(typeof(EMRItemDto.PeriodTypes), periodType) ? periodType.ToString() : "";
  }

  /// <summary>
  /// Escapes free text for HTML. Convert.ToString turns null into an empty string, and DBNull also
  /// converts to empty text, so missing database values print as nothing instead of failing.
  /// </summary>
  private static string EncodeText(object value)
  {
    return HttpUtility.HtmlEncode(Convert.ToString(value));
  }
}
