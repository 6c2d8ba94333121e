/*
 * Checks two parts of MainViewModel: the unit switch that rescales tension rows in place, and the
 * private loader that reads VIST_RESULT_TABLE through Firebird. The database test creates a
 * throwaway embedded database, fills the table, calls the loader by reflection inside a
 * transaction and drops the database afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BraviVex.Models;
using FirebirdSql.Data.FirebirdClient;
using Xunit;

namespace BraviVex.Tests
{
    public class MainViewModelTests
    {
        [Fact]
        public void UnitSwitchesTheTensionRowsBetweenMPaAndKgS()
        {
            var viewModel = new MainViewModel();
            var row = new InkData { PROJ_EFFORT = 40, MSR_EFFORT = 25 };
            viewModel.InkData.Add(row);
            var changed = new List<string>();
            row.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // Switching to 1 multiplies both values by 10.2 (40 to 408, 25 to 255) and must raise
            // PropertyChanged for each of them.
            viewModel.Unit = 1;
            Assert.Equal(408, row.PROJ_EFFORT);
            Assert.Equal(255, row.MSR_EFFORT);
            Assert.Contains("PROJ_EFFORT", changed);
            Assert.Contains("MSR_EFFORT", changed);

            // Switching back divides by the same factor and restores the exact originals.
            viewModel.Unit = 0;
            Assert.Equal(40, row.PROJ_EFFORT);
            Assert.Equal(25, row.MSR_EFFORT);

            // Assert.Throws matches the exact type, so an unknown unit must raise a plain
            // Exception, yet the value 2 is still expected to be stored.
            Assert.Throws<Exception>(() => viewModel.Unit = 2);
            Assert.Equal(2, viewModel.Unit);
        }

        [Fact]
        public void LoadVistDataReadsARowWithoutParameter()
        {
            // Debian's embedded engine (libfbclient2 and firebird3.0-server-core) stands in for
            // the instrument's fbclient.dll.
            var connectionString = new FbConnectionStringBuilder
            {
                Database = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".fdb"),
                ServerType = FbServerType.Embedded,
                UserID = "SYSDBA",
                Password = "masterkey",
                ClientLibrary = "libfbclient.so.2",
                Pooling = false
            }.ToString();
            // A unique temp file name keeps runs apart; pooling is off so that no connection stays
            // attached when the database is dropped.
            FbConnection.CreateDatabase(connectionString);
            try
            {
                using (var connection = new FbConnection(connectionString))
                {
                    connection.Open();
                    new FbCommand("CREATE TABLE VIST_RESULT_TABLE (MSR_TIME TIMESTAMP, MSR_NUMBER INTEGER, " +
                        "MSR_MODE CHAR(10), FREQUENCY FLOAT, NOISE INTEGER, MSR_PARAM VARCHAR(20), COMMENT VARCHAR(50))",
                        connection).ExecuteNonQuery();
                    // MSR_PARAM is inserted as NULL to check that the loader turns a database null
                    // into a null string.
                    new FbCommand("INSERT INTO VIST_RESULT_TABLE VALUES ('2024-01-01 10:00:00', 7, 'A', 1.5, 2, NULL, NULL)",
                        connection).ExecuteNonQuery();

                    using (var transaction = connection.BeginTransaction())
                    {
                        // LoadVistData is private and static, so it is found by name; if it is
                        // renamed, GetMethod returns null and the Invoke call fails.
                        var loadVistData = typeof(MainViewModel).GetMethod("LoadVistData", BindingFlags.NonPublic | BindingFlags.Static);
                        var row = ((IEnumerable<VistData>)loadVistData.Invoke(null, new object[] { connection, transaction })).Single();

                        Assert.Equal(7, row.Num);
                        Assert.Null(row.MSR_PARAM);
                    }
                }
            }
            finally
            {
                // Runs even when an assertion fails, so no database file is left behind in the
                // temp folder.
                FbConnection.DropDatabase(connectionString);
            }
        }
    }
}
