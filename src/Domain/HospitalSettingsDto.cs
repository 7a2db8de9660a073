/*
 * Holds the hospital's default temperature unit, which stays empty until SettingsBLL fills it.
 */
namespace Cylaza.Mediware.CAS.Domain
{
    public class HospitalSettingsDto
    {
        public string DefaultUnitOfTemp { get; set; } = "";
    }
}
