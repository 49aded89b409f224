/*
 * Builds the design storm tree from folders under the application directory and tracks the
 * selected storm's values for plotting. Each subfolder of DesignStorms becomes one group named
 * after the folder, holding one storm per file. Setting SelectedStorm loads that storm's values
 * into TimeSeriesCollection, and the window redraws when it is notified of that change. PointList
 * turns those values into graph points each time it is read.
 */
namespace VO3.Windows.RainGaugeManagement
{
    public class DesignStormSelectViewModel : VALRENO.Common.ViewModelBase
    {
        BusinessObjects.Data.Storm _selectedStorm;
        System.Collections.Generic.List<BusinessObjects.Interfaces.IDateTimeValue> _timeSeriesCollection;
        VO3.Converters.StormDateTimeStringConverter _converter = new VO3.Converters.StormDateTimeStringConverter();

        public System.Collections.Generic.List<HierarchicalStormData> Storms { get; set; }

        public BusinessObjects.Data.Storm SelectedStorm
        {
            get { return _selectedStorm; }
            set 
            {
                // Setting the same reference returns early, so choosing the same storm again
                // neither reloads values nor raises notices.
                if (_selectedStorm == value) return;
                _selectedStorm = value;
                OnPropertyChanged("SelectedStorm");
                // Clearing the selection sets the collection to null.
                TimeSeriesCollection = _selectedStorm == null ? null : _selectedStorm.GetDataValuesList();
            }
        }

        public System.Collections.Generic.List<BusinessObjects.Interfaces.IDateTimeValue> TimeSeriesCollection
        {
            get { return _timeSeriesCollection; }
            set 
            {
                // Equality is by reference, so a new list with the same contents still raises a
                // notice.
                if (_timeSeriesCollection == value) return;
                _timeSeriesCollection = value;
                OnPropertyChanged("TimeSeriesCollection");
            }
        }

        public ZedGraph.IPointList PointList
        {
            get
            {
                ZedGraph.IPointList pointList = new ZedGraph.PointPairList();
                // Each point's X is the storm time converted to a double by the converter. Its Y
                // is the value narrowed to float and widened back, so it keeps only single
                // precision. The collection must not be null here; the window only reads this
                // property after checking that.
                TimeSeriesCollection.ForEach(delegate(BusinessObjects.Interfaces.IDateTimeValue dataValue)
                {
                    (pointList as ZedGraph.PointPairList).Add(_converter.ConvertToDouble(dataValue.DateTime),
                                    (double)System.Convert.ToSingle(dataValue.Value));
                });
                return pointList;
            }
        }

        public DesignStormSelectViewModel()
        {
            Storms = new System.Collections.Generic.List<HierarchicalStormData>();
            // The folder is read synchronously during construction, and Directory.GetDirectories
            // throws if the DesignStorms folder is missing.
            string[] regionDirs = System.IO.Directory.GetDirectories(System.AppDomain.CurrentDomain.BaseDirectory + "\\DesignStorms\\");
            foreach (var rd in regionDirs)
            {
                HierarchicalStormData hsd = new HierarchicalStormData(System.IO.Path.GetFileName(rd));
                string[] files = System.IO.Directory.GetFiles(rd);
                foreach (var fn in files)
                {
                    BusinessObjects.Data.StormOtthymo storm = new BusinessObjects.Data.StormOtthymo();
                    string ext = System.IO.Path.GetExtension(fn);
                    // Every file defaults to Read; only a .mst extension, compared without regard
                    // to case, makes it Mass. For example, a.MST is Mass and a.txt is Read.
                    storm.Type = BusinessObjects.StormFileType.Read;
                    if (ext.Equals(".mst", System.StringComparison.CurrentCultureIgnoreCase))
                        storm.Type = BusinessObjects.StormFileType.Mass;
                    // Only the path is stored here; the file's contents are not read in this
                    // constructor.
                    storm.FileName = fn;
                    hsd.Collection.Add(storm);
                }
                Storms.Add(hsd);
            }
        }
    }

    /// <summary>
    /// A named group of storms for the tree, made from one folder name and the storms built from
    /// its files.
    /// </summary>
    public class HierarchicalStormData
    {
        public string Name { get; private set; }
        public System.Collections.Generic.List<BusinessObjects.Data.StormOtthymo> Collection { get; private set; }

        public HierarchicalStormData(string name) 
        {
            Name = name;
            Collection = new System.Collections.Generic.List<VO3.BusinessObjects.Data.StormOtthymo>();
        }
    }
}
