using System;
using System.Configuration;
using System.Data;
using Npgsql;

namespace Cylaza.Mediware.CAS.Core
{
    // The one data-access helper: opens the connection named in Web.config and fills a DataTable.
    public class ClassDbFunctions
    {
        // parameters are name/value pairs: GetDataTable(sql, "ptno", patientNo, "opnkey", opnKey).
        // A null value is sent as an empty string, which the SELECTs read as "no filter".
        public DataTable GetDataTable(string sql, params object[] parameters)
        {
            DataTable dt = new DataTable();
            using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["CAS"].ConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                for (int i = 0; i + 1 < parameters.Length; i += 2)
                {
                    command.Parameters.AddWithValue(Convert.ToString(parameters[i]), parameters[i + 1] ?? "");
                }
                using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
                {
                    adapter.Fill(dt);
                }
            }
            return dt;
        }

        public string GetDateString(DateTime value, string format)
        {
            return new GenFunction().GetDateString(value, format);
        }
    }
}
