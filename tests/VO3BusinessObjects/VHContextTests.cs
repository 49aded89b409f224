/*
 * Creates a new project SQLite database through VHContext's create and upgrade steps without
 * running its constructor. It then checks that user_version is 4 and that every table in the list
 * exists. Dispose clears SQLite's connection pools first, so pooled connections no longer hold the
 * database file open when the folder is deleted.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using VO3.BusinessObjects.Data;
using Xunit;

namespace VO3.Tests.VO3BusinessObjects
{
    public class VHContextTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own instance, so each gets a fresh, unique folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            // The check lets Dispose also run after a test that never created the folder.
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void NewProjectDatabase_IsCreatedAtTheLastVersionWithTheTablesTheCodeUses()
        {
            string path = Path.Combine(_folder, "data", "project.db");

            // The constructor runs these two steps before the EF part of the context starts, and that
            // part cannot load under Mono (the entity types hold WPF types).
            var context = (VHContext)FormatterServices.GetUninitializedObject(typeof(VHContext));
            // GetUninitializedObject skips the constructor and the field initializers, so the
            // database path is set by hand.
            typeof(VHContext).GetField("_filePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(context, path);
            context.CreateUpradeDB();
            context.UpgradeToV2();

            using (var connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "PRAGMA user_version";
                Assert.Equal(4L, (long)command.ExecuteScalar());

                var tables = new List<string>();
                command.CommandText = "select name from sqlite_master where type = 'table'";
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        tables.Add(reader.GetString(0));
                // Contains only asks that each named table be present; any other tables in the
                // database do not fail the test.
                foreach (var table in new[] { "RainGroup", "Storm", "StormOtthymo", "StormSWMM", "StormContinuousOtthymo",
                    "StormOtthymoIntensitySeries", "StormTimeSeries", "RunGroup", "RunGroupOtthymo", "RunGroupSWMM",
                    "RunGroupContinuousOtthymo", "FlowGroup", "Flow", "FlowTimeSeries", "TemperatureGroup", "Temperature",
                    "TemperatureTimeSeries", "EvaporationGroup", "Evaporation", "EvaporationTimeSeries", "GroundwaterGroup",
                    "Groundwater", "GroundwaterTimeSeries", "WaterQuality", "WaterQualityLandUse" })
                    Assert.Contains(table, tables);
            }
        }
    }
}
