/*
 * Reads all IDs from the entities table into memory, then sends one HTTP GET per ID, in ID order,
 * to a server handler with that ID as the entityid query value. The base URL is the first
 * command-line argument if given, else a built-in default. Each database helper opens and disposes
 * its own connection per call.
 */
using System;
using System.Data;
using System.Net;
using System.Data.SqlClient;

namespace UnResearched
{
    class Program
    {
        private static string connectionString = "Data Source=.\\Prod1;Initial Catalog=GCrawlerProduction;user=sa;password=<password>";
        static void Main(string[] args)
        {
            string _server = args.Length > 0 ? args[0] : "http://203.0.113.10";
            DataTable _dt = GetDataTable("select ID from entities order by id");
            foreach (DataRow _dr in _dt.Rows)
            {
                // A failure for one ID is printed with that ID and the loop continues with the
                // next.
                try
                {
                    Console.WriteLine(_dr["ID"].ToString());
                    using WebClient _wc = new WebClient();
                    // The response body is discarded; only whether the call throws is observed.
                    _wc.DownloadString(_server + "/gcserverproduction/Fuser.ashx?action=enqueue_researcgjob&entityid=" + _dr["ID"].ToString());
                }
                catch (Exception _e)
                {
                    Console.WriteLine(_dr["ID"].ToString() + " err: " + _e.Message);
                }
            }
            
        }



        private static void ExecuteSQL(string sql)
        {
            using (var _cn = new SqlConnection(connectionString))
            using (var _cmd = new SqlCommand(sql, _cn))
            {
                _cn.Open();
                _cmd.ExecuteNonQuery();
            }
        }

        public static DataTable GetDataTable(string sql)
        {
            using (SqlConnection _conn = new SqlConnection(connectionString))
            using (SqlCommand _comm = new SqlCommand(sql, _conn))
            {
                _conn.Open();

                using (SqlDataReader _sqldr = _comm.ExecuteReader())
                {
                    DataTable _dt = new DataTable();
                    // Load copies all rows before the connection closes, so the returned table
                    // stays usable afterwards.
                    _dt.Load(_sqldr);
                    _conn.Close();
                    return _dt;
                }
            }
        }
    }
}
