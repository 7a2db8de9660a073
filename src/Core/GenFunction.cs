using System;
using System.Globalization;
using System.IO;
using System.Web;

namespace Cylaza.Mediware.CAS.Core
{
    public class GenFunction
    {
        public string GetDateString(DateTime value, string format)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        // Parses the input in exactly that format; on null, empty or bad input it returns false and leaves the date as it was.
        public bool ConvertToDate(string input, ref DateTime result, string format)
        {
            DateTime parsed;
            if (!DateTime.TryParseExact(input, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
            {
                return false;
            }
            result = parsed;
            return true;
        }

        public void AddToLogFile(string message, Exception ex, string sModule, string sUser)
        {
            string folder = Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data");
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, "ErrorLog.txt"), GetDateString(DateTime.Now, "dd/MM/yyyy hh:mm:ss tt") + " " + message + Environment.NewLine + ex + Environment.NewLine);
        }
    }
}
