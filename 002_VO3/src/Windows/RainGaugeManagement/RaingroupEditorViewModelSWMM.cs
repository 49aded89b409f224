/*
 * Editor variant for SWMM rain: it plots the selected file's data values on a date axis, and it
 * creates new and replacement files as fresh SWMMStorm objects.
 */
using ZedGraph;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM.Hydrology;

using System.Windows;
namespace VO3.Windows.RainGaugeManagement
{
    public class RaingroupEditorViewModelSWMM : RaingroupEditorViewModel
    {
        public override IPointList PointList
        {
            get
            {
                // The list is rebuilt on every get and is empty when nothing is selected.
                PointPairList list = new PointPairList();
                var time = System.DateTime.Now;

                if (this.TimeSeriesCollection != null)
                    foreach (var i in TimeSeriesCollection)
                    {
                        time = i.DateTime;
                        // Values dated in or before year 1900 are shifted forward by the current
                        // year's number. For example, a value in year 1 plots one year after the
                        // current year.
                        if (time.Year <= 1900)
                            list.Add(new XDate(i.DateTime.AddYears(System.DateTime.Now.Year).ToOADate()), i.Value);
                        else
                            list.Add(new XDate(i.DateTime.ToOADate()), i.Value);

                    }
                return list;

            }
        }

        public override AxisType AxisType
        {
            get { return ZedGraph.AxisType.Date; }
        }

        public override string XAxisLabel
        {
            get { return "Time"; }
        }

        public override string YAxisLabel
        {
            get { return ""; }
        }

        public override string Title
        {
            get { return "Time Series Viewer"; }
        }

        #region Constructor

        public RaingroupEditorViewModelSWMM(Rain rain)
            : base(rain) { }

        #endregion

        public override void AddInputFileExecute(InputFile inputfile = null)
        {
            // The argument is ignored; each call adds a new default storm.
            base.AddInputFileExecute(SWMMStorm.Create());
        }

        /// <summary>
        /// Does nothing for a file that is not in the list. Otherwise a new storm takes the old
        /// file's position and Index, so no renumbering is needed.
        /// </summary>
        public override void ReplaceInputFileExecute(InputFile inputfile)
        {
            var idx = Rain.InputFiles.IndexOf(inputfile);
            if (idx > -1)
            {
                Rain.InputFiles.RemoveAt(idx);
                var storm = SWMMStorm.Create() as InputFile;
                storm.Index = inputfile.Index;
                Rain.InputFiles.Insert(idx, storm);
            }
        }
    }
}
