/*
 * Reads hospital-wide and per-doctor settings into freshly created DTOs. When the query finds no
 * row, the DTO comes back holding its defaults (an empty temperature unit, or all three flags
 * false), so both methods always return an object.
 */
using System;
using System.Data;
using Cylaza.Mediware.CAS.Domain;

namespace Cylaza.Mediware.CAS.Core
{
    public class SettingsBLL
    {
        public HospitalSettingsDto GetHospitalSettings()
        {
            HospitalSettingsDto hospitalSettings = new HospitalSettingsDto();
            ClassDbFunctions db = new ClassDbFunctions();
            // Only the row with the lowest HS_ID is read, so any extra HOSPITALSETTINGS rows have
            // no effect here.
            DataTable dt = db.GetDataTable("SELECT DEFAULTUNITOFTEMP FROM HOSPITALSETTINGS ORDER BY HS_ID LIMIT 1");
            if (dt.Rows.Count > 0)
            {
                hospitalSettings.DefaultUnitOfTemp = dt.Rows[0]["DEFAULTUNITOFTEMP"].ToString();
            }
            return hospitalSettings;
        }

        public DoctorSettingsDto GetDoctorSettings(string doctorCode)
        {
            DoctorSettingsDto doctorSettings = new DoctorSettingsDto();
            ClassDbFunctions db = new ClassDbFunctions();
            // A doctor code with no DOCTORSETTINGS row is not an error; it simply yields all three
            // flags false.
            DataTable dt = db.GetDataTable("SELECT ENABLEDUPLICATEPRESCRIPTION, HIDEPRESCRIPTIONCOLUMNS, ENABLETEXTSELECTION FROM DOCTORSETTINGS WHERE DO_CODE = @docode", "docode", doctorCode);
            if (dt.Rows.Count > 0)
            {
                doctorSettings.EnableDuplicatePrescription = Convert.ToBoolean(dt.Rows[0]["ENABLEDUPLICATEPRESCRIPTION"]);
                doctorSettings.HidePrescriptionColumns = Convert.ToBoolean(dt.Rows[0]["HIDEPRESCRIPTIONCOLUMNS"]);
                doctorSettings.EnableTextSelection = Convert.ToBoolean(dt.Rows[0]["ENABLETEXTSELECTION"]);
            }
            return doctorSettings;
        }
    }
}
