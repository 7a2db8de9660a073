/*
 * Checks the outpatient summary page. Each test inserts an opconsult row with AddConsult plus
 * section rows that share its OpnKey and patient, fetches the page with Get, and asserts exact
 * HTML pieces. Query flags such as er, MultiVitals and VisitDate change what prints, and several
 * tests fetch one consultation under two flags or two doctor codes to compare the results.
 */
using Xunit;

namespace TreatmentSummary.Tests
{
    // The OP summary (LoadTreatment_Summary): requests without IpNo. Keys: opn 2000-2999, OP2xx, OV2xx, OD2x.
    public class OpSummaryTests
    {
        /// <summary>
        /// columns and values are appended after the fixed ones, so each must start with a comma
        /// and both must list the same number of items. The visit date and time are fixed, and the
        /// radiology and disposal tests place their own rows and VisitDate on that same day.
        /// </summary>
        private static void AddConsult(long opnKey, string ptNo, string visitNo, string doCode, string columns, string values)
        {
            PageFixture.Execute("INSERT INTO opconsult (opn_key, pt_no, visitno, do_code, visitdate" + columns + ") VALUES (" +
                opnKey + ", '" + ptNo + "', '" + visitNo + "', '" + doCode + "', '2024-03-10 09:00'" + values + ")");
        }

        /// <summary>
        /// Line endings are normalised to \n, so expected fragments written with \n match whatever
        /// line breaks the page emits.
        /// </summary>
        private static string Get(string query)
        {
            return PageFixture.Get(query).Replace("\r\n", "\n");
        }

        /// <summary>
        /// Seeds one row per section for a single consultation and checks each section's text along
        /// with its formatting rules.
        /// </summary>
        [Fact]
        public void Summary_ShowsEachSectionOfTheConsultation()
        {
            AddConsult(2001, "OP201", "OV201", "OD20", "", "");
            // emritem compexamtype 1 with period 3 and periodtype 1 prints as the description
            // followed by "(3 Days)".
            PageFixture.Execute(
                "INSERT INTO doctor (do_code, do_name) VALUES ('OD20', 'RANA HADDAD'), ('OD21', 'SAMIR KHAN');" +
                "INSERT INTO emritem (opn_key, pt_no, compexamtype, description, period, periodtype, remarks) VALUES (2001, 'OP201', 1, 'Headache OP201', 3, 1, 'Worse at night');" +
                "INSERT INTO opdiagnosis (opn_key, icd_slno, pt_no, icd_level, icd_type, icd_code, icd_desc) VALUES (2001, 1, 'OP201', 1, 0, 'J20.9', 'Acute bronchitis');" +
                "INSERT INTO vitals (pt_no, visitno, ent_date, pulse) VALUES ('OP201', 'OV201', '2024-03-10 09:15', 88);" +
                "INSERT INTO opinvestigation (opn_key, pt_no, do_code, description, cpt) VALUES (2001, 'OP201', 'OD20', 'complete blood count', '85025');" +
                "INSERT INTO opprescription (opn_key, vsnorder, itemcode, genericname, medicinename, dosage, uom, frequency) VALUES (2001, 1, 'OPM201', 'paracetamol', 'panadol', 500, 'mg', 'TDS');" +
                "INSERT INTO allergy (pt_no, allergykind, genericname) VALUES ('OP201', 'D', 'penicillin');" +
                "INSERT INTO allergy (pt_no, allergykind, allergytype, otherallergy) VALUES ('OP201', 'X', 'F', 'shellfish & nuts');" +
                "INSERT INTO erinfusion (opn_key, fluidname, additives) VALUES (2001, 'Normal saline', 'KCl 20 mmol & MgSO4');" +
                "INSERT INTO visitrequest (pt_no, do_code, visittypecode, vreqbydate, vreqtodate, doctorto, mhc_desc) VALUES ('OP201', 'OD20', 'R', '2024-03-10 10:00', '2024-03-12', 'OD21', 'City Clinic OP201');" +
                "INSERT INTO observationnotes (pt_no, visitno, do_code, ond_time, onc_obsernotes) VALUES ('OP201', 'OV201', 'OD20', '2024-03-10 11:00', 'Stable overnight OP201');" +
                "INSERT INTO opdischarge (pt_no, visitno, odc_docode, odc_disdate, odc_distype, odc_remarks) VALUES ('OP201', 'OV201', 'OD20', '2024-03-10 12:00', 'R', 'Home care OP201');");

            string html = Get("pt_no=OP201&DoCode=OD20&OpnKey=2001&VisitNo=OV201");

            Assert.Contains("<tr><td>Headache OP201 (3 Days)</td>", html);
            Assert.Contains("Worse at night", html);
            Assert.Contains("<b>J20.9</b> - Acute bronchitis", html);
            Assert.Contains(">Last Vitals</th>", html);
            // Without MultiVitals, the vitals heading reads Last Vitals and the pulse prints in
            // bold as "88/min".
            Assert.Contains("<b> 88/min </b>", html);
            Assert.Contains("Complete Blood Count</td>", html);
            Assert.Contains("Paracetamol (Panadol)</td>", html);
            Assert.Contains("<td class='TableData'>TDS</td>", html);
            Assert.Contains("1. Penicillin</td>", html);
            // Allergy type F prints as Food, with the other-allergy text title-cased and
            // HTML-encoded in brackets.
            Assert.Contains("1. Food (Shellfish &amp; Nuts) </td>", html);
            // Infusion additives are HTML-encoded but keep their stored case.
            Assert.Contains(">KCl 20 mmol &amp; MgSO4</td>", html);
            // The referral doctor's upper-case name is title-cased after "Dr.", while the
            // consulting doctor's name also appears upper-case as stored.
            Assert.Contains("<td class='TableData'> Dr. Samir Khan</td>", html);
            Assert.Contains("City Clinic OP201", html);
            Assert.Contains("Stable overnight OP201", html);
            Assert.Contains("RANA HADDAD", html);
            // Discharge type R prints as Recovered.
            Assert.Contains("Recovered", html);
            Assert.Contains("Home care OP201", html);
        }

        /// <summary>
        /// A comment with hidesplcomment N shows to any doctor. A comment with Y shows only when
        /// DoCode matches the consultation's doctor; for anyone else both its text and its heading
        /// are left out, while the rest of the page still renders.
        /// </summary>
        [Fact]
        public void SpecialComments_ShownWhenNotHiddenOrToOwnDoctor_HiddenFromOthers()
        {
            AddConsult(2011, "OP211", "OV211", "OD22", ", specialcomments, hidesplcomment", ", 'Open comment OP211', 'N'");
            AddConsult(2012, "OP212", "OV212", "OD22", ", specialcomments, hidesplcomment", ", 'Private comment OP212', 'Y'");

            Assert.Contains("Open comment OP211", Get("pt_no=OP211&DoCode=OD23&OpnKey=2011&VisitNo=OV211"));
            Assert.Contains("Private comment OP212", Get("pt_no=OP212&DoCode=OD22&OpnKey=2012&VisitNo=OV212"));
            string hidden = Get("pt_no=OP212&DoCode=OD23&OpnKey=2012&VisitNo=OV212");
            Assert.Contains("<table class='TableData'", hidden);
            Assert.DoesNotContain("Private comment OP212", hidden);
            Assert.DoesNotContain("Special Comments", hidden);
        }

        /// <summary>
        /// Labels follow icd_level, not icd_slno: slno 2 at level 1 is Principal and slno 1 at
        /// level 2 is Secondary. icd_type 1 puts "? " inside the bold code.
        /// </summary>
        [Fact]
        public void Diagnosis_MarksProvisionalAndLabelsPrincipalAndSecondary()
        {
            AddConsult(2021, "OP221", "OV221", "OD24", "", "");
            PageFixture.Execute("INSERT INTO opdiagnosis (opn_key, icd_slno, pt_no, icd_level, icd_type, icd_code, icd_desc) VALUES" +
                " (2021, 1, 'OP221', 2, 0, 'E11.9', 'Diabetes OP221'), (2021, 2, 'OP221', 1, 1, 'R50.9', 'Fever OP221')");

            string html = Get("pt_no=OP221&DoCode=OD24&OpnKey=2021&VisitNo=OV221");

            Assert.Contains("<td>Principal Diagnosis </td>\n<td style='white-space:normal;'>\n<b>? R50.9</b> - Fever OP221</td></tr>", html);
            Assert.Contains("<td>Secondary Diagnosis </td>\n<td style='white-space:normal;'>\n<b>E11.9</b> - Diabetes OP221</td></tr>", html);
        }

        /// <summary>
        /// Given the visit date, an order on that same day is listed first with no header, and a
        /// later order follows a Future Orders header. Numbering runs on across the header, so the
        /// later order is number 2.
        /// </summary>
        [Fact]
        public void RadiologyOrders_FutureHeaderOnlyBeforeOrdersOfAnotherDate()
        {
            AddConsult(2031, "OP231", "OV231", "OD25", "", "");
            PageFixture.Execute("INSERT INTO radiologyorder (pt_no, visitno, do_code, vsd_date, cpt_code, organs) VALUES" +
                " ('OP231', 'OV231', 'OD25', '2024-03-10 09:30', 'OPR231A', 'Chest'), ('OP231', 'OV231', 'OD25', '2024-03-20 09:30', 'OPR231B', 'Knee')");

            string html = Get("pt_no=OP231&DoCode=OD25&OpnKey=2031&VisitNo=OV231&VisitDate=10/03/2024");

            Assert.DoesNotContain("Future Orders</td>\n</tr>\n<tr>\n<td>1</td>\n<td>OPR231A</td>", html);
            Assert.Contains("<tr>\n<td>1</td>\n<td>OPR231A</td>", html);
            Assert.Contains("Future Orders</td>\n</tr>\n<tr>\n<td>2</td>\n<td>OPR231B</td>", html);
        }

        /// <summary>
        /// With multiplefreq true, the dose and frequency cells list one line per opmultidosage
        /// row, each ended by &lt;br/&gt;. A plain line prints the dosage with a title-cased unit
        /// and its frequency as stored.
        /// </summary>
        [Fact]
        public void Prescription_MultipleFrequencyPrintsDoseLines_PlainLinePrintsFrequency()
        {
            AddConsult(2041, "OP241", "OV241", "OD26", "", "");
            PageFixture.Execute(
                "INSERT INTO opprescription (opn_key, vsnorder, itemcode, genericname, medicinename, uom, multiplefreq) VALUES (2041, 1, 'OPM241', 'amoxicillin', 'amoxil', 'cap', true);" +
                "INSERT INTO opprescription (opn_key, vsnorder, itemcode, genericname, medicinename, dosage, uom, frequency) VALUES (2041, 2, 'OPM242', 'ibuprofen', 'brufen', 250, 'mg', 'BD OP241');" +
                "INSERT INTO opmultidosage (opn_key, vsnorder, itemcode, doseslno, dose, frequency, period, periodtypedesc, instruction) VALUES" +
                " (2041, 1, 'OPM241', 1, 1, '1-0-0', 5, 'Days', 'after food'), (2041, 1, 'OPM241', 2, 2, '0-1-0', 2, 'Weeks', NULL)," +
                " (2041, 1, 'OPM241', 3, 1, '0-0-1', 1, 'Months', NULL), (2041, 1, 'OPM241', 4, 1, '1-1-1', 6, 'Hours', NULL)");

            string html = Get("pt_no=OP241&DoCode=OD26&OpnKey=2041&VisitNo=OV241");

            Assert.Contains("<td class='TableData'>1 Cap<br/>2 Cap<br/>1 Cap<br/>1 Cap<br/></td>", html);
            // Each line shows frequency, period and the first letter of periodtypedesc, and an
            // instruction prints in brackets only when it is set. Spacing differs between the
            // first line and the rest, and this fragment pins that spacing exactly.
            Assert.Contains("<td class='TableData'>1-0-0 5  D (after food)<br/>0-1-0  2  W<br/>0-0-1  1  M<br/>1-1-1  6  H<br/></td>", html);
            Assert.Contains("<td class='TableData'>250 Mg</td>\n<td class='TableData'>BD OP241</td>", html);
        }

        /// <summary>
        /// When a consultation has no emritem rows, its complaints and history text print, with
        /// complaints keeping their line breaks through pre-line. Once emritem rows of types 1 and
        /// 2 exist, they replace both texts.
        /// </summary>
        [Fact]
        public void Complaints_WithoutEmrItemsPrintsConsultationText()
        {
            AddConsult(2051, "OP251", "OV251", "OD27", ", complaints, historyofcomplaints", ", 'Cough OP251', 'After travel OP251'");
            AddConsult(2052, "OP252", "OV252", "OD27", ", complaints, historyofcomplaints", ", 'Cough OP252', 'After travel OP252'");
            PageFixture.Execute("INSERT INTO emritem (opn_key, pt_no, compexamtype, description, remarks) VALUES" +
                " (2052, 'OP252', 1, 'Sore throat OP252', ''), (2052, 'OP252', 2, 'Onset OP252', '')");

            string fallback = Get("pt_no=OP251&DoCode=OD27&OpnKey=2051&VisitNo=OV251");
            Assert.Contains("<tr><td colspan='2' align='left' style='white-space:pre-line;' >Cough OP251</td></tr>", fallback);
            Assert.Contains("<tr><td colspan='2' align='left' style='white-space:normal;' >After travel OP251</td></tr>", fallback);

            string items = Get("pt_no=OP252&DoCode=OD27&OpnKey=2052&VisitNo=OV252");
            Assert.Contains("Sore throat OP252", items);
            Assert.Contains("Onset OP252", items);
            // Only the pre-line fallback form of the complaint text is ruled out here, whereas the
            // history text must not appear at all.
            Assert.DoesNotContain("style='white-space:pre-line;' >Cough OP252", items);
            Assert.DoesNotContain("After travel OP252", items);
        }

        /// <summary>
        /// MultiVitals=Y heads the section Vitals and prints both readings. Without it, the heading
        /// is Last Vitals and only the later reading shows.
        /// </summary>
        [Fact]
        public void Vitals_MultiVitalsPrintsEveryReading_OtherwiseOnlyTheLast()
        {
            AddConsult(2061, "OP261", "OV261", "OD28", "", "");
            PageFixture.Execute("INSERT INTO vitals (pt_no, visitno, ent_date, pulse) VALUES" +
                " ('OP261', 'OV261', '2024-03-10 09:00', 71), ('OP261', 'OV261', '2024-03-10 11:00', 93)");

            string all = Get("pt_no=OP261&DoCode=OD28&OpnKey=2061&VisitNo=OV261&MultiVitals=Y");
            Assert.Contains(">Vitals</th>", all);
            Assert.Contains("<b> 71/min </b>", all);
            Assert.Contains("<b> 93/min </b>", all);

            string last = Get("pt_no=OP261&DoCode=OD28&OpnKey=2061&VisitNo=OV261");
            Assert.Contains(">Last Vitals</th>", last);
            Assert.Contains("<b> 93/min </b>", last);
            Assert.DoesNotContain("71/min", last);
        }

        /// <summary>
        /// Both dialysis prescriptions print, but only the one with a dosage gets a Dosage label. A
        /// comorbidity linked to the patient prints its description followed by Yes.
        /// </summary>
        [Fact]
        public void Dialysis_TwoRequestsAndOneComorbidity_PrintsBoth_EmptyDosageLeftOut()
        {
            AddConsult(2071, "OP271", "OV271", "OD29", "", "");
            PageFixture.Execute(
                "INSERT INTO dialysisprescription (opn_key, pt_no, dfc_desc, prn_dosage) VALUES (2071, 'OP271', 'Twice weekly OP271', 500), (2071, 'OP271', 'Thrice weekly OP271', NULL);" +
                "INSERT INTO comorbidity (cbc_code, cbc_description) VALUES ('OP271C', 'Hypertension OP271');" +
                "INSERT INTO patientcomorbidity (pt_no, cbc_code) VALUES ('OP271', 'OP271C');");

            string html = Get("pt_no=OP271&DoCode=OD29&OpnKey=2071&VisitNo=OV271");

            Assert.Contains("Twice weekly OP271</td>", html);
            Assert.Contains("Thrice weekly OP271</td>", html);
            // Two parts after the split means the Dosage label occurs exactly once, so the row
            // with a NULL dosage prints no label.
            Assert.Equal(2, html.Split(new string[] { "Dosage:&nbsp" }, System.StringSplitOptions.None).Length);
            Assert.Contains(">500</td></tr>", html);
            Assert.Contains("<b>Hypertension OP271&nbsp:</b>&nbspYes", html);
        }

        /// <summary>
        /// Disposal prints only when er=1, with the stored time shown as h:mm plus AM or PM, so
        /// 10:30 gives "10:30 AM". Without er the page still renders but holds no disposal text.
        /// </summary>
        [Fact]
        public void Disposal_PrintedOnlyForEr()
        {
            AddConsult(2081, "OP281", "OV281", "OD29", ", disposal, disposaltime, disposalremarks", ", 'Admitted OP281', '2024-03-10 10:30', 'Observe OP281'");

            string er = Get("pt_no=OP281&DoCode=OD29&OpnKey=2081&VisitNo=OV281&er=1");
            Assert.Contains("<tr><td  class='PrintSubTitle'>Disposal</td>", er);
            Assert.Contains("Admitted OP281</td>", er);
            Assert.Contains("Time : 10:30 AM</td>", er);
            Assert.Contains("Observe OP281</td>", er);

            string op = Get("pt_no=OP281&DoCode=OD29&OpnKey=2081&VisitNo=OV281");
            Assert.Contains("<table class='TableData'", op);
            Assert.DoesNotContain("Admitted OP281", op);
            Assert.DoesNotContain("Observe OP281", op);
        }
    }
}
