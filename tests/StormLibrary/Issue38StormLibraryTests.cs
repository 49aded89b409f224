using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using StormLibrary.BusinessObjects;
using Xunit;
using Library = StormLibrary.BusinessObjects.StormLibrary;

namespace VO3.Tests.StormLibraryBusinessObjects
{
    public class Issue38StormLibraryTests : IDisposable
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
        public void EvaporationGauge_RecordsAddedBeforeItsListIsRead_AreListedOnce()
        {
            // A record read from a file, and a new one, on gauges whose Items were never read. The
            // add ends by refreshing the item view (ListCollectionView is WPF's), which throws under
            // Mono after both collections are updated.
            Directory.CreateDirectory(_folder);
            var ctor = typeof(Library).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(string), typeof(bool) }, null);
            var library = (Library)ctor.Invoke(new object[] { Path.Combine(_folder, "stormlibary.sqlite"), false });
            typeof(Library).GetField("_singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, library);
            typeof(StormLibraryContext).GetField("_topGroups", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(library.DBContext, new ObservableCollection<Group>());
            var read = new EvaporationGauge();
            var created = new EvaporationGauge();

            Record.Exception(() => read.AddNewMoniteredEvaporation(new MonitoredEvaporation()));
            Record.Exception(() => created.AddNewMoniteredEvaporation());

            Assert.Single(read.Items);
            Assert.Single(created.Items);
        }
    }
}
