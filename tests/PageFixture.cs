/*
 * Reads the CAS connection string from the web project's config on each call, runs any SQL against
 * that database, and fetches the page with a caller-built query string.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Xml.Linq;
using System.Linq;
using Npgsql;

namespace TreatmentSummary.Tests
{
    // Puts a test's rows into the page's database (the connection string of src/Web.config) and requests the served page.
    public static class PageFixture
    {
        private static readonly HttpClient Client = new HttpClient();

        private static string ConnectionString()
        {
            // Climbs four directories from the test output folder, so this only resolves while the
            // build output stays that deep below the repository root.
            string webConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "src", "Web.config");
            // First throws if no add element is named CAS.
            return XDocument.Load(webConfig).Descendants("add").First(a => (string)a.Attribute("name") == "CAS").Attribute("connectionString").Value;
        }

        public static void Execute(string sql)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(ConnectionString()))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        public static string Get(string query)
        {
            string url = Environment.GetEnvironmentVariable("PAGE_URL") ?? "http://127.0.0.1:8080/EMR/TeatmentSummaryPrint.aspx";
            // The query is appended unencoded, and a failing status surfaces as an
            // AggregateException through Result.
            return Client.GetStringAsync(url + "?" + query).Result;
        }
    }
}
