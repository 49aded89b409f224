/*
 * Holds the land-use rows shown by the water quality editor and keeps their summed percentage and
 * area ready for binding. Given no existing rows, the constructor seeds one zero row per land use
 * of the project's first water quality entry. Given existing rows, it exposes that same collection
 * as both LandUseGroup and ModifiedCollection. Assigning LandUseGroup refreshes both totals.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;

using VALRENO.Common;
using VALRENO.Common.Metadata;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Schema;

namespace VO3.Windows.PropertyEditor
{
    /// <summary>
    /// Water quality editor view model holding the land use collection
    /// </summary>
    public class WaterQualityEditorViewModel : ViewModelBase
    {
        public ObservableCollection<LandUseGroup> _landusegroup = new ObservableCollection<LandUseGroup>();
        public ObservableCollection<LandUseGroup> _modifiedgroup = new ObservableCollection<LandUseGroup>();


        public string LandCoverEMCName { get; set; }

        public ObservableCollection<LandUseGroup> LandUseGroup
        {
            get { return _landusegroup; }
            set
            {
                if (_landusegroup == value) return;
                _landusegroup = value;
                // The totals' setters recompute from _landusegroup, so the values passed here only
                // trigger that recomputation.
                TotalPercentage = Convert.ToInt32(_landusegroup.Sum(x => x.Percentage));
                TotalArea = _landusegroup.Sum(a => a.Area);
                OnPropertyChanged("LandUseGroup");
                OnPropertyChanged("TotalPercentage");
                OnPropertyChanged("TotalArea");
            }
        }

        public ObservableCollection<LandUseGroup> ModifiedCollection
        {
            get { return _modifiedgroup; }
            set
            {
                if (_modifiedgroup == value) return;
                _modifiedgroup = value;
                OnPropertyChanged("ModifiedCollection");
            }
        }

        public int _totalPercentage;
        [NumberRange(0, 100, 3)]
        public int TotalPercentage
        {
            get { return _totalPercentage; }
            set
            {
                // Sums the rows' percentages and rounds to two places, then Convert.ToInt32 rounds
                // to the nearest whole number with ties to even: 99.6 gives 100 and 50.5 gives 50.
                _totalPercentage = Convert.ToInt32(Math.Round(_landusegroup.Sum(x => x.Percentage), 2));
                OnPropertyChanged("TotalPercentage");
            }
        }

        public decimal _totalArea;
        public decimal TotalArea
        {
            get { return _totalArea; }
            set
            {
                // The stored total always comes from the rows, rounded to two places: areas 1.234
                // and 2.2 give 3.43.
                _totalArea = Math.Round(_landusegroup.Sum(a => a.Area), 2);
                OnPropertyChanged("TotalArea");
            }
        }

        

        /// <summary>
        /// Construct the WaterQuality Editor view modal
        /// </summary>
        public WaterQualityEditorViewModel(ObservableCollection<LandUseGroup> _existing)
        {
            try
            {
                // LandUseGroup still holds the empty field initializer at this point, so this test
                // depends only on whether _existing is empty.
                if (_existing.Count() == 0 && LandUseGroup.Count() == 0)
                {
                    ObservableCollection<LandUseGroup> landuse = new ObservableCollection<LandUseGroup>();
                    if (Project.ActiveProject.WaterQualitys.Count() > 0) 
                    {
                        // Only the first water quality entry supplies land covers and the EMC
                        // name; when there are no entries, an empty collection is assigned.
                        ObservableCollection<WaterQualityLandUse> watergrp = Project.ActiveProject.WaterQualitys.FirstOrDefault().WaterQualityLandUse;
                        LandCoverEMCName = ((ClimateDatabaseItem)Project.ActiveProject.WaterQualitys.FirstOrDefault()).Name;
                        foreach (WaterQualityLandUse wlgrp in watergrp)
                        {
                            landuse.Add(new LandUseGroup {LandCover = wlgrp.Name, Percentage = 0.00, Area = 0.0M});
                        } 
                    }
                    LandUseGroup = landuse;
                }
                else if (_existing != null)
                {
                    // Both properties then reference the same collection, so a change to a row is
                    // seen through either one.
                    this.ModifiedCollection = this.LandUseGroup = _existing; 
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and leave whichever collections were set before the failure.
                Logger.Log.Debug(exc);
            }
            
        }
    }
}
