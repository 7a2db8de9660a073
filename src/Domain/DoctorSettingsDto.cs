/*
 * Holds three per-doctor boolean flags, which stay false until SettingsBLL.GetDoctorSettings finds
 * a row.
 */
namespace Cylaza.Mediware.CAS.Domain
{
    public class DoctorSettingsDto
    {
        public bool EnableDuplicatePrescription { get; set; }
        public bool HidePrescriptionColumns { get; set; }
        public bool EnableTextSelection { get; set; }
    }
}
