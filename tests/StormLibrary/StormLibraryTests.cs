using System;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using StormLibrary.BusinessObjects;
using Xunit;
using Library = StormLibrary.BusinessObjects.StormLibrary;

namespace VO3.Tests.StormLibraryBusinessObjects
{
    public class StormLibraryTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public void Dispose()
        {
            Library.ClearSingleton();
            SQLiteConnection.ClearAllPools();
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void IDFCurveABC_IntensitiesAtTheStandardDurations_FollowAOverTPlusBToTheC()
        {
            var curve = new IDFCurveABC(647.361, 4.125, 0.799);

            Assert.Equal(new[] { 5, 10, 15, 30, 60, 120, 360, 720, 1440 }, curve.IDFDurationIntensities.Select(i => i.Duration_Int));
            foreach (var item in curve.IDFDurationIntensities)
                Assert.Equal(647.361 / Math.Pow(item.Duration_Int + 4.125, 0.799), item.Intensity, 9);
            Assert.Equal(647.361 / Math.Pow(34.125, 0.799) * 30 / 60, curve.getTotalVolumeForDuration(30), 9);
        }

        [Fact]
        public void IDFCurveAB_ConvertedToABC_GivesTheSameIntensities()
        {
            var ab = new IDFCurveAB(21.8, -0.78) { ReturnPeriod = 2 };

            IDFCurveABC abc = ab.toIDFCurveABC();

            Assert.Equal(2, abc.ReturnPeriod);
            Assert.Equal(0, abc.B);
            Assert.Equal(0.78, abc.C, 9);
            var expected = ab.IDFDurationIntensities.Select(i => i.Intensity).ToList();
            var actual = abc.IDFDurationIntensities.Select(i => i.Intensity).ToList();
            for (int i = 0; i < expected.Count; i++)
                Assert.Equal(expected[i], actual[i], expected[i] * 1e-5);
        }

        [Fact]
        public void IDFCurveDataPair_FitFromDurationIntensityPairs_ReproducesThePairs()
        {
            var source = new IDFCurveABC(950.647, 4.5, 0.816);
            var pairs = new IDFCurveDataPair();
            foreach (var item in source.IDFDurationIntensities)
                pairs.IDFDurationIntensities.Add(new IDFDurationIntensity { Duration = item.Duration, Intensity = item.Intensity });

            var fitted = new IDFCurveABC(pairs.A, pairs.B, pairs.C);

            for (int i = 0; i < 9; i++)
                Assert.Equal(source.IDFDurationIntensities[i].Intensity, fitted.IDFDurationIntensities[i].Intensity, source.IDFDurationIntensities[i].Intensity * 0.005);
            Assert.True(pairs.Fitted_R2 > 0.9999);
        }

        [Fact]
        public void MonitoredRainfall_ReadFromACsvWithAGap_FillsTheGapWithZeroAndListsTheDay()
        {
            Directory.CreateDirectory(_folder);
            string file = Path.Combine(_folder, "rain.csv");
            File.WriteAllLines(file, new[] { "Date,Rain", "2020-06-01 10:00,1.5", "2020-06-01 10:05,2", "2020-06-01 10:20,0.5", "2020-06-01 10:25,1" });
            // The constructor asks the library's EF context for a new id and name, which cannot
            // load under Mono (see below); reading the file does not use it.
            var storm = (MonitoredStorm)FormatterServices.GetUninitializedObject(typeof(MonitoredStorm));

            storm.ReadFile(file);

            var series = storm.MonitoredStormTimeSeries.ToList();
            var start = new DateTime(2020, 6, 1, 10, 0, 0);
            Assert.Equal(new[] { 0.0, 5, 10, 15, 20, 25 }, series.Select(s => (s.DateTime_DateTime - start).TotalMinutes));
            Assert.Equal(new[] { 1.5, 2, 0, 0, 0.5, 1 }, series.Select(s => s.Value1));
            Assert.Equal(new[] { new DateTime(2020, 6, 1) }, storm.DaysWithMissingData);
        }

        private static Library OpenLibrary(string path)
        {
            var ctor = typeof(Library).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(string), typeof(bool) }, null);
            return (Library)ctor.Invoke(new object[] { path, false });
        }

        // The shared library, on a new file here. Its tree, which EF would read, is the empty one of
        // a new file (the items' constructors ask it for names and ids).
        private Library OpenSharedLibrary()
        {
            Directory.CreateDirectory(_folder);
            var library = OpenLibrary(Path.Combine(_folder, "stormlibary.sqlite"));
            typeof(Library).GetField("_singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, library);
            typeof(StormLibraryContext).GetField("_topGroups", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(library.DBContext, new ObservableCollection<Group>());
            return library;
        }

        [Fact]
        public void SaveAs_CopyOfARainGaugeWithAnIDFGroupAndAMonitoredStorm_HasOneIDFGroupAndTheStormsRows()
        {
            // Save As adds a copy of each top group to the new library and saves it with its time
            // series; saving needs the EF model, which Mono cannot build (see below). The copy is
            // made here as Save As makes it. tests/App.config names EF's default DbConfiguration,
            // so that EF does not search the library's assembly for one while the context is created.
            OpenSharedLibrary();
            string file = Path.Combine(_folder, "rain.csv");
            File.WriteAllLines(file, new[] { "Date,Rain", "2020-06-01 10:00,1.5", "2020-06-01 10:05,2", "2020-06-01 10:10,0.5" });
            var group = new Group();
            var gauge = new RainGauge { Group = group };
            group.RainGauges.Add(gauge);
            gauge.IDFGroups.Add(new IDFGroup { RainGauge = gauge });
            var storm = new MonitoredStorm { RainGauge = gauge };
            gauge.MonitoredStorms.Add(storm);
            storm.ReadFile(file);

            RainGauge copy = new Group(group, true).RainGauges.Single();

            Assert.Single(copy.IDFGroups);
            Assert.Equal(new[] { 1.5, 2, 0.5 }, copy.MonitoredStorms.Single().DataCollection.Select(s => s.Value1));
        }

        [Fact]
        public void EvaporationGauge_RecordsAddedBeforeItsListIsRead_AreListedOnce()
        {
            // A record read from a file, and a new one, on gauges whose Items were never read. The
            // add ends by refreshing the item view (ListCollectionView is WPF's), which throws under
            // Mono after both collections are updated.
            OpenSharedLibrary();
            var read = new EvaporationGauge();
            var created = new EvaporationGauge();

            Record.Exception(() => read.AddNewMoniteredEvaporation(new MonitoredEvaporation()));
            Record.Exception(() => created.AddNewMoniteredEvaporation());

            Assert.Single(read.Items);
            Assert.Single(created.Items);
        }

        [Fact]
        public void NewLibrary_IsCreatedByTheSchemaScript_AndOpensAsValid()
        {
            string path = Path.Combine(_folder, "stormlibary.sqlite");

            // The constructor Export, Import and SaveAs use: it creates the file from the
            // STORM_LIBRARY_DB_V4 script and upgrades it. The shared library uses the same steps
            // under the common application data folder. Its EF model cannot be built under Mono:
            // EF6's TypeMapper lists the types of the entities' assembly through Assembly.DefinedTypes
            // and catches ReflectionTypeLoadException only around the call, but Mono's DefinedTypes
            // is lazy, so the exception (three converters there implement WPF's IValueConverter)
            // comes out of the enumeration, past the catch. Mono also refuses WPF's reference assembly.
            using (var library = OpenLibrary(path))
            {
                Assert.True(library.IsValid);
                Assert.True(Library.CheckIfColumnExists(path));
            }

            using (var connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "PRAGMA user_version";
                Assert.Equal(10L, (long)command.ExecuteScalar());
                foreach (var table in new[] { "Group", "DesignStormChicago", "DesignStormTimeSeries", "MonitoredStorm", "MonitoredStormTimeSeries",
                    "MonitoredTemperatureTimeSeries", "MonitoredFlowTimeSeries", "MonitoredEvaporationTimeSeries", "MonitoredGroundwaterTimeSeries", "WaterQualityLandUse" })
                {
                    command.CommandText = "select count(*) from sqlite_master where type = 'table' and name = @name";
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@name", table);
                    Assert.Equal(1L, (long)command.ExecuteScalar());
                }
            }
        }

        [Fact]
        public void Duplicate_OfAManualDesignStorm_WritesNoRowsOfItsOwn_ItsMappedRowsAreSavedOnce()
        {
            // OnDuplicate's call. The copy carries its source's mapped rows, which EF inserts on Save
            // (EF's model cannot be built under Mono, see above), so the library's connection must
            // hold no rows written for it. Under Mono the call then throws where it refreshes the
            // group's view (ListCollectionView is WPF's), after the copy is in the group.
            var library = OpenSharedLibrary();
            var group = new Group();
            var storm = new DesignStormManualInput { Group = group };
            double[] amounts = { 0, 3.5, 1.25 };
            for (int i = 0; i < 3; i++)
                storm.MappedDesignStormTimeSeries.Add(new DesignStormTimeSeries { DateTime = 10 * i, Amount = amounts[i], DesignStormManualInput = storm });

            Record.Exception(() => group.AddDesignStorm(storm, true));

            var rows = group.DesignStormManualInputs.Single().DesignStormTimeSeries.Cast<DesignStormTimeSeries>().ToList();
            Assert.Equal(new[] { 0, 10, 20 }, rows.Select(r => r.DateTime));
            Assert.Equal(amounts, rows.Select(r => r.Amount));
            var command = library.DBContext.GetSQLiteConnection().CreateCommand();
            command.CommandText = "select count(*) from DesignStormTimeSeries";
            Assert.Equal(0L, (long)command.ExecuteScalar());
        }

        [Fact]
        public void Import_OfAGroupHoldingAWaterQualityItem_AddsACopyOwnedByTheLibrarysGroup()
        {
            // OnImport's call for each top group read from the other library. Under Mono it throws
            // where the group's view is refreshed (ListCollectionView is WPF's), after the item is added.
            var library = OpenSharedLibrary();
            var target = new Group { Name = "Region" };
            library.DBContext.TopGroups.Add(target);
            var source = new Group { Name = "Region" };
            var wq = new WaterQuality { Group = source };
            wq.WaterQualityLandUse.Add(new WaterQualityLandUse { Name = "Roof", TSS = 8.5, TP = 0.09 });
            source.WaterQuality.Add(wq);

            Record.Exception(() => library.DBContext.AddGroup(source));

            var copy = target.WaterQuality.Single();
            Assert.NotSame(wq, copy);
            Assert.Same(target, copy.Group);
            Assert.Equal(new[] { "Roof" }, copy.WaterQualityLandUse.Select(l => l.Name));
        }

        [Fact]
        public void Import_OfARainGaugeWithAnIDFGroup_ListsTheIDFGroupOnceInTheNewGauge()
        {
            // The new gauge's list has not been read when the IDF group is added. Under Mono the add
            // throws where the gauge's view is refreshed (ListCollectionView is WPF's), after the adds.
            var library = OpenSharedLibrary();
            var target = new Group { Name = "Region" };
            library.DBContext.TopGroups.Add(target);
            var source = new Group { Name = "Region" };
            var gauge = new RainGauge { Group = source };
            source.RainGauges.Add(gauge);
            gauge.IDFGroups.Add(new IDFGroup { RainGauge = gauge });

            Record.Exception(() => library.DBContext.AddGroup(source));

            RainGauge copy = target.RainGauges.Single();
            Assert.Equal(copy.IDFGroups, copy.Items);
        }

        private class AddedGroups : DbSet<Group>
        {
            public Group Added;
            public override Group Add(Group entity) { Added = entity; return entity; }
        }

        [Fact]
        public void Export_OfAMonitoredGroundwaterSet_AddsItWithCopiesOfItsGaugeAndGroup()
        {
            // Export copies the item, builds copies of its parents (addParents), adds the top group
            // copy to the new library's context and saves it; saving needs the EF model, which Mono
            // cannot build (see above). The top copy is taken here where addParents adds it.
            var library = OpenSharedLibrary();
            var groups = new AddedGroups();
            library.DBContext.Groups = groups;
            string file = Path.Combine(_folder, "gw.csv");
            File.WriteAllLines(file, new[] { "Date,Level", "2020-04-01,101.5", "2020-04-02,101.25", "2020-04-03,100.75" });
            var group = new Group();
            var gauge = new GroundwaterGauge { Group = group };
            group.GroundwaterGauges.Add(gauge);
            var gw = new MonitoredGroundwater { GroundwaterGauge = gauge };
            gauge.MonitoredGroundwaters.Add(gw);
            gw.ReadCSV(file);

            typeof(Library).GetMethod("addParents", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { library, gw, new MonitoredGroundwater(gw) });

            var copy = groups.Added.GroundwaterGauges.Single().MonitoredGroundwaters.Single();
            Assert.Equal(new[] { 101.5, 101.25, 100.75 }, copy.DataCollection.Select(s => s.Value1));
        }

        [Fact]
        public void DesignStormSCS_WithAStepThatSplitsATableInterval_KeepsTheWholeDepthInConsecutiveSteps()
        {
            // CreateSCSs builds storms with the step typed in NewSCSWindow; 10 minutes splits the
            // 12-hour table's 15-minute intervals. The calculation ends by refreshing the series'
            // view (ListCollectionView is WPF's), which throws under Mono after the rows are made.
            OpenSharedLibrary();
            var scs = new DesignStormSCS();

            Record.Exception(() => scs.TimeStepMinute = 10);

            var rows = scs.DesignStormTimeSeries.Cast<DesignStormTimeSeries>().ToList();
            Assert.Equal(Enumerable.Range(0, 73).Select(i => 10 * i), rows.Select(r => r.DateTime));
            Assert.Equal(65, rows.Sum(r => r.Amount * 10 / 60), 9);
        }

        [Fact]
        public void DesignStormManualInput_EditingARowsTime_SetsStepAndDurationFromTheRows()
        {
            // A row's time edited in the grid. A copy (Duplicate's) gets its own rows, and a storm
            // of one row has no gap to measure a step from.
            OpenSharedLibrary();
            var storm = new DesignStormManualInput();
            foreach (int minute in new[] { 0, 30, 60 })
                storm.MappedDesignStormTimeSeries.Add(new DesignStormTimeSeries { DateTime = minute, Amount = 1, DesignStormManualInput = storm });
            var copy = new DesignStormManualInput(storm);
            var single = new DesignStormManualInput();
            var row = new DesignStormTimeSeries { DateTime = 0, Amount = 1, DesignStormManualInput = single };
            single.MappedDesignStormTimeSeries.Add(row);

            copy.MappedDesignStormTimeSeries[2].DateTime = 90;
            row.DateTime = 60;

            Assert.Equal(30, copy.TimeStepMinute);
            Assert.Equal(2, copy.TotalDurationHour);
            Assert.Equal(10, single.TimeStepMinute);
            Assert.Equal(1, single.TotalDurationHour);
        }

        [Fact]
        public void DesignStorm_ExportedToCsvInImperialUnits_LabelsTheIntensityInInchesPerHour()
        {
            OpenSharedLibrary();
            var storm = new DesignStormManualInput { Unit = VO3.BusinessObjects.Unit.Imperial };
            storm.MappedDesignStormTimeSeries.Add(new DesignStormTimeSeries { DateTime = 0, Amount = 1.5, DesignStormManualInput = storm });
            string file = Path.Combine(_folder, "storm.csv");

            storm.Export2CSV(file);

            Assert.Equal("time(minute),rainfall intensity(in/hr)", File.ReadLines(file).First());
        }

        [Fact]
        public void DesignStormChicago_WithThePeakRatio0_PutsThePeakInTheFirstStep()
        {
            // The peak ratio's range (0 to 1) allows 0. The calculation ends by refreshing the
            // series' view (ListCollectionView is WPF's), which throws under Mono after the rows are made.
            OpenSharedLibrary();
            var chicago = new DesignStormChicago();

            Record.Exception(() => chicago.PeakRatio = 0);

            var amounts = chicago.DesignStormTimeSeries.Select(r => r.Value1).ToList();
            Assert.Equal(24, amounts.Count);
            Assert.Equal(1770 / Math.Pow(10 + 4, 0.82), amounts[0], 1e-3);
            Assert.Equal(amounts.OrderByDescending(a => a), amounts);
        }

        [Fact]
        public void MassCurve_LastPoint_IsAcceptedBackAt1()
        {
            // An edit in the mass curve grid. Each accepted value recomputes the storm through the
            // engine's storm (TimeSeriesData holds WPF types), which throws under Mono after the value is kept.
            OpenSharedLibrary();
            var mass = new DesignStormMass();
            foreach (double value in new[] { 0, 0.5, 1 })
                mass.MassCurveSeries.Add(new MassCurveSeries { Order = mass.MassCurveSeries.Count + 1, Value = value, DesignStormMass = mass });
            var last = mass.MassCurveSeries[2];

            Record.Exception(() => last.Value = 0.9);
            Record.Exception(() => last.Value = 1);

            Assert.Equal(1, last.Value);
        }
    }
}
