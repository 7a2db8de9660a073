/*
 * Checks the inpatient summary page end to end. Each test seeds its own rows with SQL through
 * PageFixture.Execute, fetches the page with a query string through PageFixture.Get, and asserts
 * on exact HTML fragments, so whitespace, newlines and attribute order all matter. InsertRound
 * runs first in every test, and the later inserts and the query string reuse the same OpnKey,
 * patient and IP numbers. Flags such as CallFrom, Mode, SelDate, AllData and PrescCapital switch
 * sections or filters, and several tests fetch one patient twice to compare the two outputs.
 */
using System;
using Xunit;

namespace TreatmentSummary.Tests
{
    // The IP job: IPTreatmentSummary, requested with IpNo. Keys: opn 3000-3999, IP3xx, IPN3xx, VS3xx, ID3x, IU3x.
    public class IpSummaryTests
    {
        /// <summary>
        /// This is the opening cell of a dynamic form label. Value closes it and opens the value
        /// cell, so Label + label + Value + value + "&lt;/td&gt;" forms one printed field.
        /// </summary>
        private const string Label = "<td class='TableData' style='width:35%;font-weight:bold;text-align:left;'>";
        private const string Value = "</td>\n<td class='TableData' style='text-align:left;word-break:break-word;'>";

        // A doctor and one round of that doctor on 10/05/2024.
        private static void InsertRound(long opnKey, string ptNo, string ipNo, string slNo, string doCode, string doName)
        {
            // Arguments are spliced into the SQL as text, so none of them may contain a single
            // quote. Each test passes its own doctor code and keys from the ranges listed above.
            PageFixture.Execute("INSERT INTO doctor VALUES ('" + doCode + "', '" + doName + "', 'Dr');" +
                "INSERT INTO ipconsultation (opn_key, ip_no, pt_no, do_code, vsd_date, vsd_slno) VALUES (" + opnKey + ", '" + ipNo + "', '" + ptNo + "', '" + doCode + "', '2024-05-10 09:30', '" + slNo + "');");
        }

        /// <summary>
        /// Seeds one row in each section table for a single round and checks that every section
        /// prints. It also pins the text rules the page applies, such as title case for drug and
        /// investigation names and HTML encoding of allergy text.
        /// </summary>
        [Fact]
        public void RoundPrintsEverySection()
        {
            InsertRound(3001, "IP301", "IPN301", "VS301", "ID31", "Meera Nair");
            // Both allergy kinds are seeded: a drug allergy by generic name, and an other-kind
            // entry whose free text contains an ampersand.
            PageFixture.Execute("INSERT INTO userprofile VALUES ('IU31', 'Ravi Kumar', 'RK');" +
                "INSERT INTO ipdiagnosis (opn_key, ip_no, pt_no, icd_level, icd_code, icd_desc) VALUES (3001, 'IPN301', 'IP301', 1, 'J18.9', 'Lobar pneumonia');" +
                "INSERT INTO allergy (pt_no, allergykind, genericname) VALUES ('IP301', 'D', 'penicillin');" +
                "INSERT INTO allergy (pt_no, allergykind, allergytype, otherallergy) VALUES ('IP301', 'X', 'E', 'dust & mites');" +
                "INSERT INTO iprounds (opn_key, ip_no, pt_no, do_code, us_code, ird_roundsdate, irc_notetype, irc_remarks) VALUES" +
                " (3001, 'IPN301', 'IP301', 'ID31', 'IU31', '2024-05-10 09:40', 'C', 'Cough for three days')," +
                " (3001, 'IPN301', 'IP301', 'ID31', 'IU31', '2024-05-10 18:00', 'P', 'Fever settling');" +
                "INSERT INTO ipmedicinerequest (opn_key, do_code, us_code, imc_reqdate, imc_itemcode, imc_medicinename, imc_genericname, imc_dosage, imc_frequency, imc_route, imc_period, imc_periodtype, adv_status)" +
                " VALUES (3001, 'ID31', 'IU31', '2024-05-10 10:00', 'M301', 'augmentin', 'amoxicillin', 1, 'BD', 'Oral', 5, 'D', 2);" +
                "INSERT INTO ipvitals (pt_no, visit_slno, vtd_date, sbp, dbp, pulse) VALUES ('IP301', 'VS301', '2024-05-10 11:00', 128, 84, 92);" +
                "INSERT INTO ipprocedurerequest (pt_no, ip_no, opn_key, do_code, us_code, procname, description, procd_reqdate)" +
                " VALUES ('IP301', 'IPN301', 3001, 'ID31', 'IU31', 'LABORATORY', 'complete blood count', '2024-05-10 10:15');" +
                "INSERT INTO ipnursingnotes VALUES ('IP301', 'VS301', '2024-05-10 14:00', 'Patient resting', 'Monitor temperature', 'IU31');" +
                "INSERT INTO ipverbalorder VALUES ('IP301', 'VS301', '2024-05-10 20:00', 'Give paracetamol 1 g now', 'ID31', 'IU31');" +
                "INSERT INTO ipspecialcare VALUES ('IP301', 'IPN301', '2024-05-10 12:00', 'Keep head end elevated', 'IU31');" +
                "INSERT INTO surgeryrequest (ip_no, pt_no, do_code, src_surgeryname, src_surgerydate, src_requeststatus) VALUES ('IPN301', 'IP301', 'ID31', 'Thoracoscopy', '2024-05-12 08:00', 'Requested');");

            string html = PageFixture.Get("IpNo=IPN301&pt_no=IP301&DoCode=ID31&OpnKey=3001");

            // The round header shows the consultation date day-first as dd/MM/yyyy, then "Dr." and
            // the doctor's name in their own span.
            Assert.Contains("10/05/2024</span><span style='margin-left:5px;display:inline-block;'>    Dr. Meera Nair</span>", html);
            Assert.Contains("J18.9 - Lobar pneumonia </div>", html);
            // The lower-case generic name is title-cased and numbered from 1 within its list.
            Assert.Contains("<div class='divArticle' >1. Penicillin</div>", html);
            // Other-allergy text is both title-cased and HTML-encoded, so "dust & mites" becomes
            // "Dust &amp; Mites".
            Assert.Contains("<div class='divArticle' >1. Dust &amp; Mites</div>", html);
            // Note type C is headed as consultation notes, and type P is headed as progress notes.
            Assert.Contains("<h4>Consultation Notes : Doctor</h4>", html);
            Assert.Contains("Cough for three days", html);
            Assert.Contains("<h4>Progress Notes : Doctor</h4>", html);
            Assert.Contains("Fever settling", html);
            // The generic name comes first with the brand in brackets, and both are title-cased
            // from the stored lower-case values.
            Assert.Contains("<td class='TableData'>Amoxicillin (Augmentin)</td>", html);
            // Period 5 with period type D prints as "5 Days".
            Assert.Contains("<td class='TableData' style='text-align:left'>5 Days</td>", html);
            // Systolic and diastolic pressure are joined by a dash with a newline on each side.
            Assert.Contains("128\n - \n84", html);
            // Investigation descriptions are title-cased word by word.
            Assert.Contains("<td class='TableData' style='text-align:left;'>Complete Blood Count</td>", html);
            Assert.Contains("Patient resting", html);
            Assert.Contains("<td class='TableData' style='word-break: break-word;'>Give paracetamol 1 g now</td>", html);
            Assert.Contains("<td class='TableData' style='word-break: break-word;'>Keep head end elevated</td>", html);
            Assert.Contains("<td class='TableData' style='vertical-align:top;'>Thoracoscopy</td>", html);
        }

        /// <summary>
        /// The same round is fetched twice. CallFrom=PR gives the diagnosis grid and leaves vitals
        /// and nursing notes out; the plain request gives the diagnosis list with both of those
        /// sections present.
        /// </summary>
        [Fact]
        public void DiagnosisIsGridForRoundsPageAndListOtherwise()
        {
            InsertRound(3011, "IP311", "IPN311", "VS311", "ID32", "Anil Menon");
            // icd_type 1 on the level-1 diagnosis adds a "? " line before its text, while the
            // level-2 row with type 0 gets no such line.
            PageFixture.Execute("INSERT INTO ipdiagnosis (opn_key, ip_no, pt_no, icd_level, icd_type, icd_code, icd_desc) VALUES" +
                " (3011, 'IPN311', 'IP311', 1, 1, 'J18.9', 'Lobar pneumonia'), (3011, 'IPN311', 'IP311', 2, 0, 'E11', 'Type 2 diabetes');" +
                "INSERT INTO ipvitals (pt_no, visit_slno, vtd_date, pulse) VALUES ('IP311', 'VS311', '2024-05-10 11:00', 88);" +
                "INSERT INTO ipnursingnotes (pt_no, visit_slno, ntd_date, nursing_note) VALUES ('IP311', 'VS311', '2024-05-10 14:00', 'Slept well');");

            string grid = PageFixture.Get("IpNo=IPN311&pt_no=IP311&DoCode=ID32&OpnKey=3011&CallFrom=PR");
            string list = PageFixture.Get("IpNo=IPN311&pt_no=IP311&DoCode=ID32&OpnKey=3011");

            Assert.Contains("<td class='TableHead'>Level</td>", grid);
            // In the grid, level 1 is labelled Primary Diagnosis and only the description prints,
            // without the ICD code.
            Assert.Contains("<td class='TableData'>Primary Diagnosis</td>\n<td class='TableData'>\n? \nLobar pneumonia\n</td>", grid);
            Assert.Contains("<td class='TableData'>Secondary Diagnosis</td>\n<td class='TableData'>\nType 2 diabetes\n</td>", grid);
            Assert.DoesNotContain("Principal Diagnosis", grid);
            Assert.DoesNotContain("Vital Signs", grid);
            Assert.DoesNotContain("Slept well", grid);

            // The list labels level 1 as Principal rather than Primary, and prints the code, a
            // dash and the description.
            Assert.Contains("<div class='SubText'> Principal Diagnosis </div><br />\n<div class='divArticle' >\n? \nJ18.9 - Lobar pneumonia </div>", list);
            Assert.Contains("<div class='SubText'> Secondary Diagnosis </div><br />\n<div class='divArticle' >\nE11 - Type 2 diabetes </div>", list);
            Assert.DoesNotContain("<td class='TableHead'>Level</td>", list);
            Assert.Contains("<h4>Vital Signs</h4>", list);
            Assert.Contains("Slept well", list);
        }

        /// <summary>
        /// A pain score of 11 prints as NA in the care plan table, while 7 prints as it is. The
        /// round with a NULL care plan still gets a row for its score.
        /// </summary>
        [Fact]
        public void CarePlanPainScoreElevenIsNotApplicable()
        {
            InsertRound(3021, "IP321", "IPN321", "VS321", "ID33", "Latha Pillai");
            PageFixture.Execute("INSERT INTO iprounds (opn_key, ip_no, pt_no, do_code, ird_roundsdate, irc_notetype, irn_painscore, irc_careplan) VALUES" +
                " (3021, 'IPN321', 'IP321', 'ID33', '2024-05-10 10:00', 'C', 11, 'Mobilise')," +
                " (3021, 'IPN321', 'IP321', 'ID33', '2024-05-10 16:00', 'P', 7, NULL);");

            string html = PageFixture.Get("IpNo=IPN321&pt_no=IP321&DoCode=ID33&OpnKey=3021");

            Assert.Contains("<h4>Care Plan</h4>", html);
            // The cells are care plan, an empty middle cell and pain score, so the first round
            // gives Mobilise, empty, NA.
            Assert.Contains("<td class='TableData'>\nMobilise\n</td>\n<td class='TableData'>\n</td>\n<td class='TableData'>\nNA\n</td>", html);
            // The second round prints an empty care plan cell and an empty middle cell, with 7 in
            // the score cell.
            Assert.Contains("<td class='TableData'>\n</td>\n<td class='TableData'>\n</td>\n<td class='TableData'>\n7\n</td>", html);
            // Confirms that the raw number 11 never appears on a line of its own anywhere in the
            // page.
            Assert.DoesNotContain("\n11\n", html);
        }

        /// <summary>
        /// Both approvals come from a second doctor. On OpnKey 3031 items were added, edited or
        /// refused, so the page lists them in colour. On 3032 the only item is an unchanged P, so
        /// the page shows a plain approval caption and no item list.
        /// </summary>
        [Fact]
        public void ApprovedPrescriptionMarksNewAndCancelledItems()
        {
            InsertRound(3031, "IP331", "IPN331", "VS331", "ID34", "Joseph Mathew");
            // The neworedit_item values used are P, N and E, each combined with approve Y or N.
            // The extra consultation gives OpnKey 3032 its own round a day later.
            PageFixture.Execute("INSERT INTO doctor VALUES ('ID35', 'Sunil Das', 'Dr');" +
                "INSERT INTO ipconsultation (opn_key, ip_no, pt_no, do_code, vsd_date, vsd_slno) VALUES (3032, 'IPN331', 'IP331', 'ID34', '2024-05-11 09:30', 'VS332');" +
                "INSERT INTO ipprescriptionapproval (opn_key, do_code, edt_date, neworedit_item, approve, apr_itemcode, apr_medicinename, apr_genericname, adv_status) VALUES" +
                " (3031, 'ID35', '2024-05-10 11:30', 'P', 'Y', 'M331', 'crocin', 'paracetamol', 2)," +
                " (3031, 'ID35', '2024-05-10 11:30', 'N', 'Y', 'M332', 'monocef', 'ceftriaxone', 2)," +
                " (3031, 'ID35', '2024-05-10 11:30', 'E', 'N', 'M333', 'pan', 'pantoprazole', 1)," +
                " (3031, 'ID35', '2024-05-10 11:30', 'E', 'Y', 'M334', 'emeset', 'ondansetron', 0)," +
                " (3032, 'ID35', '2024-05-11 12:15', 'P', 'Y', 'M331', 'crocin', 'paracetamol', 2);");

            string changed = PageFixture.Get("IpNo=IPN331&pt_no=IP331&DoCode=ID34&OpnKey=3031");
            string approved = PageFixture.Get("IpNo=IPN331&pt_no=IP331&DoCode=ID34&OpnKey=3032");

            // The 3031 approval holds N and E items and its caption reads "with Changes"; the 3032
            // approval, with only an unchanged P item, does not.
            Assert.Contains(">Prescription Approved with Changes</caption>", changed);
            // The caption names the approving doctor, not the round's doctor, followed by the
            // approval date day-first and the time with seconds and AM or PM.
            Assert.Contains("> Approved By Dr. Sunil Das - 10/05/2024 11:30:00 AM</caption>", changed);
            // The unchanged P item carries no style, which leaves a double space in the tag. An
            // approved N item prints green, and an E item that was not approved prints brown.
            Assert.Contains("<td  class='TableData'>Paracetamol (Crocin)</td>", changed);
            Assert.Contains("<td style='color: rgb(28, 182, 71);' class='TableData'>Ceftriaxone (Monocef)</td>", changed);
            Assert.Contains("<td style='color: rgb(156, 93, 35);' class='TableData'>Pantoprazole (Pan)</td>", changed);
            // The approved E item with adv_status 0 ends with a cell holding 0 and then exactly
            // five empty cells before the row closes.
            Assert.Contains("Ondansetron (Emeset)</td>\n<td  class='TableData'>0</td>" + string.Concat(System.Linq.Enumerable.Repeat("\n<td  class='TableData'></td>", 5)) + "\n</tr>", changed);
            // The legend shows [Cancelled] in the brown and [New] in the green used on the items.
            Assert.Contains("<td style='color: rgb(156, 93, 35);' >[Cancelled]</td>\n<td style='color: rgb(28, 182, 71);' >[New]</td>", changed);
            Assert.DoesNotContain(">Prescription Approved.</caption>", changed);

            Assert.Contains(">Prescription Approved.</caption>", approved);
            Assert.Contains("> Approved By Dr. Sunil Das - 11/05/2024 12:15:00 PM</caption>", approved);
            Assert.DoesNotContain("with Changes", approved);
            // When nothing changed, the items and the legend are both left off the page.
            Assert.DoesNotContain("Paracetamol (Crocin)", approved);
            Assert.DoesNotContain("[New]", approved);
        }

        /// <summary>
        /// Priority codes H, S and R print as Urgent, Stat and Routine. Procedure names are renamed
        /// in the group captions, and rows of one group share a single caption.
        /// </summary>
        [Fact]
        public void InvestigationPriorityWordsAndGroupCaptions()
        {
            InsertRound(3041, "IP341", "IPN341", "VS341", "ID36", "Rekha Iyer");
            PageFixture.Execute("INSERT INTO ipprocedurerequest (pt_no, ip_no, opn_key, do_code, procname, description, procd_priority, procd_reqdate) VALUES" +
                " ('IP341', 'IPN341', 3041, 'ID36', 'PROCEDURE', 'electrocardiogram', 'H', '2024-05-10 10:00')," +
                " ('IP341', 'IPN341', 3041, 'ID36', 'TREATMENT', 'nebulisation', 'S', '2024-05-10 10:00')," +
                " ('IP341', 'IPN341', 3041, 'ID36', 'LABORATORY', 'serum sodium', 'R', '2024-05-10 10:00')," +
                " ('IP341', 'IPN341', 3041, 'ID36', 'LABORATORY', 'serum potassium', 'R', '2024-05-10 10:00');");

            string html = PageFixture.Get("IpNo=IPN341&pt_no=IP341&DoCode=ID36&OpnKey=3041");

            // This is the fragment between description and priority: an empty cell, then the
            // opening of the priority cell.
            string priority = "</td>\n<td class='TableData' style='word-break:break-word;'></td>\n<td class='TableData' style='word-break:break-word;'>";
            Assert.Contains("Electrocardiogram" + priority + "Urgent</td>", html);
            Assert.Contains("Nebulisation" + priority + "Stat</td>", html);
            Assert.Contains("Serum Sodium" + priority + "Routine</td>", html);
            // PROCEDURE is captioned as INVESTIGATIVE PROCEDURE and TREATMENT as TREATMENT
            // PROCEDURE, and the bare name PROCEDURE never appears as a caption.
            Assert.Contains("colspan='6' >INVESTIGATIVE PROCEDURE</td>", html);
            Assert.Contains("colspan='6' >TREATMENT PROCEDURE</td>", html);
            Assert.DoesNotContain("colspan='6' >PROCEDURE</td>", html);
            // Splitting on the LABORATORY caption gives two parts only when the caption occurs
            // exactly once, which proves both laboratory rows sit under one caption.
            Assert.Equal(2, html.Split(new string[] { "colspan='6' >LABORATORY</td>" }, StringSplitOptions.None).Length);
        }

        /// <summary>
        /// Covers adv_status 0 to 5 with imc_status N and C. Each status word must print, exactly
        /// one checked row is struck through, and PrescCapital=Y keeps the stored upper-case names
        /// instead of title-casing them.
        /// </summary>
        [Fact]
        public void MedicineRequestStatusWordsAndStrikeThrough()
        {
            InsertRound(3051, "IP351", "IPN351", "VS351", "ID37", "Farah Khan");
            // All seven requests share one request time, and the serial numbers checked below
            // match insertion order, with azithromycin at 6.
            PageFixture.Execute("INSERT INTO ipmedicinerequest (opn_key, do_code, imc_reqdate, imc_itemcode, imc_medicinename, imc_genericname, imc_status, adv_status) VALUES" +
                " (3051, 'ID37', '2024-05-10 10:00', 'M351', 'MOXBRAND', 'AMOXICILLIN', 'N', 1)," +
                " (3051, 'ID37', '2024-05-10 10:00', 'M352', 'TAXIM', 'CEFIXIME', 'N', 2)," +
                " (3051, 'ID37', '2024-05-10 10:00', 'M353', 'DOLO', 'PARACETAMOL', 'N', 3)," +
                " (3051, 'ID37', '2024-05-10 10:00', 'M354', 'LASIX', 'FUROSEMIDE', 'N', 4)," +
                " (3051, 'ID37', '2024-05-10 10:00', 'M355', 'EMESET', 'ONDANSETRON', 'N', 5)," +
                " (3051, 'ID37', '2024-05-10 10:00', 'M356', 'AZEE', 'AZITHROMYCIN', 'C', 2)," +
                " (3051, 'ID37', '2024-05-10 10:00', 'M357', 'ZINCOVIT', 'ZINC', 'C', 0);");

            string html = PageFixture.Get("IpNo=IPN351&pt_no=IP351&DoCode=ID37&OpnKey=3051");
            string capital = PageFixture.Get("IpNo=IPN351&pt_no=IP351&DoCode=ID37&OpnKey=3051&PrescCapital=Y");

            Assert.Contains("<tr >\n<td class='TableData'>1</td>\n<td class='TableData'>Amoxicillin (Moxbrand)</td>", html);
            // Cefixime (status N, adv_status 2) gets the strike-through class, while amoxicillin
            // (N, 1) and azithromycin (C, 2) do not. The strike therefore depends on both columns
            // together.
            Assert.Contains("<tr class='DataRow ClsItemStrike'>\n<td class='TableData'>2</td>\n<td class='TableData'>Cefixime (Taxim)</td>", html);
            Assert.Contains("<tr >\n<td class='TableData'>6</td>\n<td class='TableData'>Azithromycin (Azee)</td>", html);
            // These five words cover adv_status 1 to 5, but each is only checked to be present,
            // not tied to a particular row.
            Assert.Contains("<td class='TableData'>Stop</td>", html);
            Assert.Contains("<td class='TableData'>Continue</td>", html);
            Assert.Contains("<td class='TableData'>Stop After Course</td>", html);
            Assert.Contains("<td class='TableData'>Stat & Continue</td>", html);
            Assert.Contains("<td class='TableData'>Stat</td>", html);
            // adv_status 0 gets no status word: the zinc row's last cells stay empty, and its
            // centred cell shows "0 ".
            Assert.Contains("<td class='TableData'>Zinc (Zincovit)</td>\n<td class='TableData' style='text-align:center'>0 </td>\n<td class='TableData'></td>\n<td class='TableData'></td>\n" +
                "<td class='TableData' style='text-align:left'> </td>\n<td class='TableData'></td>\n<td class='TableData'></td>\n</tr>", html);
            // Without PrescCapital, the stored upper-case names are title-cased.
            Assert.DoesNotContain("AMOXICILLIN (MOXBRAND)", html);
            Assert.Contains("<td class='TableData'>AMOXICILLIN (MOXBRAND)</td>", capital);
        }

        /// <summary>
        /// Dynamic forms with action Consultation print by default, and Mode=Nursing adds Nursing
        /// forms too. The Nursing form dated the day before the round stays out of both requests.
        /// </summary>
        [Fact]
        public void DynamicPagesPrintConsultationFormsAndThoseOfMode()
        {
            InsertRound(3061, "IP361", "IPN361", "VS361", "ID38", "Vinod Rao");
            // Each row holds one label and value. Rows sharing an icn_slno and repkey make up one
            // form, and that form's repkey is printed upper-case as its heading.
            PageFixture.Execute("INSERT INTO emripdynamicpagedata (pt_no, ip_no, opn_key, do_code, icn_slno, edn_type, edc_repkey, edc_formaction, edd_date, edc_label, edc_value, edn_order) VALUES" +
                " ('IP361', 'IPN361', 3061, 'ID38', 1, 1, 'Pain Assessment', 'Consultation', '2024-05-10 10:00', 'Site', 'Left knee', 1)," +
                " ('IP361', 'IPN361', 3061, 'ID38', 1, 1, 'Pain Assessment', 'Consultation', '2024-05-10 10:00', 'Severity', 'Moderate', 2)," +
                " ('IP361', 'IPN361', 3061, 'ID38', 2, 2, 'Fall Risk', 'Nursing', '2024-05-10 11:00', 'Score', 'High', 1)," +
                " ('IP361', 'IPN361', 3061, 'ID38', 3, 3, 'Braden Scale', 'Nursing', '2024-05-09 11:00', 'Total', 'Low', 1);");

            string html = PageFixture.Get("IpNo=IPN361&pt_no=IP361&DoCode=ID38&OpnKey=3061");
            string mode = PageFixture.Get("IpNo=IPN361&pt_no=IP361&DoCode=ID38&OpnKey=3061&Mode=Nursing");

            Assert.Contains("<h4>PAIN ASSESSMENT</h4>", html);
            Assert.Contains(Label + "Site" + Value + "Left knee</td>", html);
            Assert.Contains(Label + "Severity" + Value + "Moderate</td>", html);
            Assert.DoesNotContain("FALL RISK", html);

            Assert.Contains("<h4>PAIN ASSESSMENT</h4>", mode);
            Assert.Contains("<h4>FALL RISK</h4>", mode);
            Assert.Contains(Label + "Score" + Value + "High</td>", mode);
            Assert.DoesNotContain("BRADEN SCALE", mode);
        }

        /// <summary>
        /// SelDate filters dynamic forms by a day-first date. A value that fails to parse is
        /// treated as no date at all, so the form prints even though its own date matches neither
        /// the round nor the given day.
        /// </summary>
        [Fact]
        public void UnparsableSelDateMeansNoDate()
        {
            InsertRound(3071, "IP371", "IPN371", "VS371", "ID39", "Geetha Bose");
            PageFixture.Execute("INSERT INTO emripdynamicpagedata (pt_no, ip_no, opn_key, do_code, icn_slno, edn_type, edc_repkey, edc_formaction, edd_date, edc_label, edc_value) VALUES" +
                " ('IP371', 'IPN371', 3071, 'ID39', 1, 1, 'Diet Chart', 'Consultation', '2024-03-01 10:00', 'Diet', 'Soft diet');");

            // The day-first SelDate falls one day after the form's date, so the form is filtered
            // out.
            string otherDay = PageFixture.Get("IpNo=IPN371&pt_no=IP371&DoCode=ID39&OpnKey=3071&SelDate=02/03/2024");
            string unparsable = PageFixture.Get("IpNo=IPN371&pt_no=IP371&DoCode=ID39&OpnKey=3071&SelDate=2024-03-02x");

            Assert.DoesNotContain("DIET CHART", otherDay);
            Assert.Contains("<h4>DIET CHART</h4>", unparsable);
            Assert.Contains(Label + "Diet" + Value + "Soft diet</td>", unparsable);
        }

        /// <summary>
        /// With AllData=Y and an admission date, investigations of the IP number from every OpnKey
        /// since admission print, up to today. Without AllData, only the round's own OpnKey counts.
        /// </summary>
        [Fact]
        public void AllDataPrintsInvestigationsOfIpNumberSinceAdmission()
        {
            InsertRound(3081, "IP381", "IPN381", "VS381", "ID30", "Kavya Shetty");
            // One request falls before the admission date, and one sits at current_date + 30,
            // which stays in the future whenever the test runs. Together they mark both ends of
            // the window.
            PageFixture.Execute("INSERT INTO ipprocedurerequest (pt_no, ip_no, opn_key, do_code, procname, description, procd_reqdate) VALUES" +
                " ('IP381', 'IPN381', 3081, 'ID30', 'RADIOLOGY', 'chest radiograph', '2024-02-10 10:00')," +
                " ('IP381', 'IPN381', 3082, 'ID30', 'LABORATORY', 'serum creatinine', '2024-03-15 10:00')," +
                " ('IP381', 'IPN381', 3082, 'ID30', 'LABORATORY', 'blood culture', '2023-12-20 10:00')," +
                " ('IP381', 'IPN381', 3082, 'ID30', 'LABORATORY', 'lipid profile', current_date + 30);");

            string all = PageFixture.Get("IpNo=IPN381&pt_no=IP381&DoCode=ID30&OpnKey=3081&AllData=Y&AdmitDate=01/01/2024");
            string round = PageFixture.Get("IpNo=IPN381&pt_no=IP381&DoCode=ID30&OpnKey=3081");

            Assert.Contains(">Chest Radiograph</td>", all);
            Assert.Contains(">Serum Creatinine</td>", all);
            Assert.DoesNotContain("Blood Culture", all);
            Assert.DoesNotContain("Lipid Profile", all);

            Assert.Contains(">Chest Radiograph</td>", round);
            Assert.DoesNotContain("Serum Creatinine", round);
        }
    }
}
