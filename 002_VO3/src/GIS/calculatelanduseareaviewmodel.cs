/*
 * Lets the user name a water-quality entry built from GIS land-use data and add it to the active
 * project. The constructor exposes the entry's land-use rows as a collection view. The command is
 * built lazily on first read and runs the add step. That step makes the name unique, checks the
 * entry against the project's existing entries, and only then appends it to the project list.
 */
using System;
using System.Linq;
using VALRENO.Common;
using System.Windows.Data;
using System.Windows.Input;
using VO3.BusinessObjects.Data;
using ThirdParty.Logger;
using VO3.BusinessObjects;

namespace VO3.GIS
{
    public class CalculateLandUseAreaViewModel : ViewModelBase
    {
        #region Variables
        private ListCollectionView _gisLandUseGroup;
        private string _landuseName;

        private RelayCommand _addlanduse2WaterQualityCommand;
        #endregion

        public ListCollectionView GISLandUseGroup
        {
            get { return _gisLandUseGroup; }
            set
            {
                if (_gisLandUseGroup == value) return;
                _gisLandUseGroup = value;
                OnPropertyChanged("GISLandUseGroup");
            }
        }

        public WaterQuality WaterQuality { get; set; }

        public string LandUseName
        {
            get { return _landuseName; }
            set
            {
                if (_landuseName == value) return;
                _landuseName = value;
                OnPropertyChanged("LandUseName");
            }
        }

        public CalculateLandUseAreaViewModel(WaterQuality wq)
        {
            WaterQuality = wq;

            // When the entry has no land-use rows, GISLandUseGroup stays null, so bindings to it
            // show no items.
            if (wq.WaterQualityLandUse != null && wq.WaterQualityLandUse.Count > 0)
            {
                // ToList copies the rows, so the view shows a snapshot, and rows added to the
                // entry later do not appear in it.
                GISLandUseGroup = new ListCollectionView(wq.WaterQualityLandUse.ToList());
            }
        }

        #region Commands
        public ICommand AddLandUse2WaterQualityCommand
        {
            get
            {
                if (_addlanduse2WaterQualityCommand == null)
                {
                    // The command is built once, on first read, and its parameter is ignored.
                    _addlanduse2WaterQualityCommand = new RelayCommand(param =>
                        this.ExecuteAddLandUse2WaterQualityCommand());
                }
                return _addlanduse2WaterQualityCommand;
            }
        }

        public void ExecuteAddLandUse2WaterQualityCommand()
        {
            try
            {
                if (string.IsNullOrEmpty(LandUseName))
                {
                    System.Windows.Forms.MessageBox.Show(VO3.Properties.Resources.GIS_LANDUSE_NAME,
                        VO3.Properties.Resources.GIS_LANDUSE_TITLE, System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }

                WaterQuality.Name = LandUseName;
                int i = 0;
                // Each clash appends " - n" to the current name, so suffixes stack: if "Urban" and
                // "Urban - 0" both exist, the name becomes "Urban - 0 - 1". The new name stays on
                // the entry even if the checks below reject it.
                while (Project.ActiveProject.WaterQualitys.Count(item => item.Name.Equals(WaterQuality.Name)) > 0)
                {
                    WaterQuality.Name = String.Format("{0} - {1}", WaterQuality.Name, i++);
                }

                // The first existing entry is the reference. A new entry with a different land-use
                // count, or one that fails ValidateLandUse, is dropped without any message.
                if (Project.ActiveProject.WaterQualitys.Count > 0)
                {
                    if (Project.ActiveProject.WaterQualitys[0].WaterQualityLandUse.Count != WaterQuality.WaterQualityLandUse.Count
                        || !WaterQuality.ValidateLandUse(Project.ActiveProject, WaterQuality))
                        return;
                }

                Project.ActiveProject.WaterQualitys.Add(WaterQuality);
            }
            catch (Exception exp)
            {
                Logger.Log.Debug(exp);
            }
        }
        #endregion
    }
}
