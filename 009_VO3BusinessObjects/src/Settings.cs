/*
 * Holds application-wide user options in one shared instance that reads the registry "Options"
 * subkey when first accessed and writes it back on Save. Every settable property raises a change
 * notification, so bound views follow edits. Several read-only properties derive unit-dependent
 * values from Unit, and the ProjectType getter corrects the stored type against current
 * permissions. GIS values are loaded only when the setting and the permissions allow GIS, and the
 * recent-path list is capped at twenty entries, most recent first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALRENO;
using VO3.BusinessObjects.GIS.Geometry.CoordinateSystem;

namespace VO3.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class Settings : VALRENOObject
    {
        public const string DEFAULT_OTTHYMO_TEMPLATE_FILENAME = "otthymo.vo2";
        public const string DEFAULT_QUALHYMO_TEMPLATE_FILENAME = "qualhymo.vo2";
        public const string DEFAULT_SWMM_TEMPLATE_FILENAME = "swmm.vo2";

        Unit _unit;
        int _precision;

        int _autosaveInterval;
        bool _autosaveEnabled;
        ProjectType _projectType;

        /// <summary>
        /// Created on first access of Singleton; the private constructor keeps it the only
        /// instance.
        /// </summary>
        static Settings _singleton;
        string _theme = "None";
        bool _showRainGaugeHydrograph;
        bool _showRainGaugeTimeIntensity;
        bool _showDesignStormHydrograph;
        bool _showDesignStormTimeIntensity;

        /// <summary>
        /// Created lazily by RecentCollection, so Load and InsertRecentPath can use it without a
        /// separate setup step.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<string> _recentCollection;
        /// <summary>
        /// Cap shared by Load, Save and InsertRecentPath; the registry values are named RecentPath0
        /// to RecentPath19.
        /// </summary>
        int _recentLimit = 20;

        /// <summary>
        /// Stays null unless Load's GIS branch or the SpatialReference setter sets it. Save writes
        /// the GIS values only when it is non-null.
        /// </summary>
        ProjectedCS _projectInfo;
        /// <summary>
        /// Load limits this to 0 or 1.
        /// </summary>
        int _polygonOverlapAction;
        bool _syncMapSchematic;
        bool _useGIS = true;

        /// <summary>
        /// Loading here means the first Singleton access reads the registry, and the setters Load
        /// uses raise change notifications during construction.
        /// </summary>
        private Settings()
        {
            Load();
        }

        public static Settings Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new Settings();
                }
                return _singleton;
            }
        }

        public ProjectedCS SpatialReference
        {
            get { return _projectInfo; }
            set
            {
                _projectInfo = value;
                OnPropertyChanged("SpatialReference");
            }
        }

        public int PolygonOverlapAction
        {
            get { return _polygonOverlapAction; }
            set
            {
                _polygonOverlapAction = value;
                OnPropertyChanged("PolygonOverlapAction");
            }
        }

        public bool SyncMapSchematic
        {
            get { return _syncMapSchematic; }
            set
            {
                _syncMapSchematic = value;
                OnPropertyChanged("SyncMapSchematic");
            }
        }

        public bool UseGIS
        {
            get { return _useGIS; }
            set
            {
                _useGIS = value;
                OnPropertyChanged("UseGIS");
            }
        }

        public Unit Unit
        {
            get { return _unit; }
            set
            {
                _unit = value;
                OnPropertyChanged("Unit");
            }
        }

        public int Precision
        {
            get { return _precision; }
            set
            {
                _precision = value;
                OnPropertyChanged("Precision");
            }
        }

        /// <summary>
        /// Builds a fixed-point format string from Precision; e.g. Precision 3 gives "F3", which
        /// formats 2.5 as "2.500".
        /// </summary>
        public string StringFormat
        {
            get { return string.Format("F{0}", Precision); }
        }

        public ProjectType ProjectType
        {
            // Builds the permitted project types in the order SWMM, Qualhymo, Otthymo,
            // ContinuousOtthymo. If the stored type is not among them, it is replaced with the
            // first one, e.g. a stored SWMM with only Otthymo permission yields Otthymo. The field
            // changes here without a change notification. If no type is permitted, types[0]
            // throws, the exception is swallowed and the stored value is returned unchanged.
            get
            {
                try
                {
                    List<ProjectType> types = new List<ProjectType>();
                    if (VHPermission.Singleton.HasPermission(VHPermission.ObjectsSWMM))
                    {
                        types.Add(ProjectType.SWMM);
                    }
                    if (VHPermission.Singleton.HasPermission(VHPermission.ObjectsQualhymo))
                    {
                        types.Add(ProjectType.Qualhymo);
                    }
                    if (VHPermission.Singleton.HasPermission(VHPermission.ObjectsOtthymo))
                    {
                        types.Add(ProjectType.Otthymo);
                        types.Add(ProjectType.ContinuousOtthymo);
                    }

                    if (types.IndexOf(_projectType) == -1)
                    {
                        _projectType = types[0];
                    }

                    return _projectType;
                }
                catch (Exception)
                {

                }

                return _projectType;
            }
            set
            {
                _projectType = value;
                OnPropertyChanged("ProjectType");
            }
        }

        public int AutosaveInterval
        {
            get { return _autosaveInterval; }
            set
            {
                _autosaveInterval = value;
                OnPropertyChanged("AutosaveInterval");
            }
        }

        public bool AutosaveEnabled
        {
            get { return _autosaveEnabled; }
            set
            {
                _autosaveEnabled = value;
                OnPropertyChanged("AutosaveEnabled");
            }
        }

        public string Theme
        {
            get { return _theme;}
            set 
            { 
                _theme = value;
                OnPropertyChanged("Theme");
            }
        }

        public bool ShowRainGaugeHydrograph
        {
            get { return _showRainGaugeHydrograph; }
            set
            {
                _showRainGaugeHydrograph = value;
                OnPropertyChanged("ShowRainGaugeHydrograph");
            }
        }

        public bool ShowRainGaugeTimeIntensity
        {
            get { return _showRainGaugeTimeIntensity; }
            set
            {
                _showRainGaugeTimeIntensity = value;
                OnPropertyChanged("ShowRainGaugeTimeIntensity");
            }
        }

        public bool ShowDesignStormHydrograph
        {
            get { return _showDesignStormHydrograph; }
            set
            {
                _showDesignStormHydrograph = value;
                OnPropertyChanged("ShowDesignStormHydrograph");
            }
        }

        public bool ShowDesignStormTimeIntensity
        {
            get { return _showDesignStormTimeIntensity; }
            set
            {
                _showDesignStormTimeIntensity = value;
                OnPropertyChanged("ShowDesignStormTimeIntensity");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> RecentCollection
        {
            get 
            {
                if (_recentCollection == null)
                {

                    _recentCollection = new System.Collections.ObjectModel.ObservableCollection<string>();
                }
                return _recentCollection; 
            }
        }

        /// <summary>
        /// These unit-dependent properties read Singleton.Unit, which is this same instance because
        /// the constructor is private. Each returns one fixed value for Imperial and another for
        /// any other Unit.
        /// </summary>
        public double Radius
        {
            get
            {
                if (Singleton.Unit == Unit.Imperial)
                {
                    return 24;
                }
                else
                {
                    return 2000;
                }
            }
        }

        /// <summary>
        /// Imperial gives a factor of 1, so multiplying by it leaves a value unchanged; any other
        /// unit gets a fixed factor.
        /// </summary>
        public double LengthConversion
        {
            get
            {
                if (Singleton.Unit == Unit.Imperial)
                {
                    return 1;
                }
                else
                {
                    return 3.28;
                }
            }
        }

        public double AreaConversion
        {
            get
            {
                if (Singleton.Unit == Unit.Imperial)
                {
                    return 1;
                }
                else
                {
                    return 10.76;
                }
            }
        }

        public double VolumeConversion
        {
            get
            {
                if (Singleton.Unit == Unit.Imperial)
                {
                    return 1;
                }
                else
                {
                    return 35.31;
                }
            }
        }

        public double MMIConversion
        {
            get
            {
                if (Singleton.Unit == Unit.Imperial)
                {
                    return 1;
                }
                else
                {
                    return 25.4;
                }
            }
        }

        public double Gravity
        {
            get
            {
                if (Singleton.Unit == Unit.Imperial)
                {
                    return 32.2;
                }
                else
                {
                    return 9.8;
                }
            }
        }

        public void Save()
        {
            {
                // CreateSubKey opens the Options subkey, or creates it if missing. Unlike Load,
                // this method catches nothing, so a registry failure reaches the caller.
                var key = Functions.GetRegistry();
                key = key.CreateSubKey("Options");

                // RegistryKey.SetValue stores ints as DWORD and other objects as their ToString
                // text, so booleans become "True" or "False" and enums their names. Load reads
                // these back with Convert.ToBoolean and Enum.Parse.
                key.SetValue("AutosaveEnabled", AutosaveEnabled);
                key.SetValue("AutosaveInterval", AutosaveInterval);
                key.SetValue("Precision", Precision);
                key.SetValue("Unit", Unit);
                // Reads through the getter, so the saved project type is the permission-corrected
                // one.
                key.SetValue("ProjectType", ProjectType);
                key.SetValue("ShowRainGaugeHydrograph", ShowRainGaugeHydrograph);
                key.SetValue("ShowRainGaugeTimeIntensity", ShowRainGaugeTimeIntensity);
                key.SetValue("ShowDesignStormHydrograph", ShowDesignStormHydrograph);
                key.SetValue("ShowDesignStormTimeIntensity", ShowDesignStormTimeIntensity);
                key.SetValue("UseGIS", UseGIS);
                // Using GIS Settings

                if (_projectInfo != null)
                {
                    // Only the factory code is stored; Load rebuilds the ProjectedCS from it.
                    key.SetValue("SpatialReference", _projectInfo.FactoryCode);
                    key.SetValue("PolygonOverlapAction", _polygonOverlapAction);
                    key.SetValue("SyncMapSchematic", SyncMapSchematic);
                }
                // Paths are written as RecentPath0, RecentPath1 and so on in list order, at most
                // _recentLimit of them.
                for (int i = 0; i < _recentLimit && i < RecentCollection.Count; i++)
                {
                    key.SetValue("RecentPath" + i, RecentCollection[i]);
                }

                // Flush commits the values to the registry now rather than when the key is closed.
                key.Flush();
            }
        }

        public void Load()
        {
            try
            {
                var key = Functions.GetRegistry();
                key = key.CreateSubKey("Options");

                // Defaults apply when a value is absent: autosave enabled, interval 10, precision
                // 3, Metric units and Otthymo.
                AutosaveEnabled = Functions.ReadBoolFromRegistry(key, "AutosaveEnabled", true);
                // The int cast expects a DWORD value, which is what Save writes for ints. A value
                // of another kind throws here, and the catch below stops loading at that point.
                AutosaveInterval = (int)key.GetValue("AutosaveInterval", 10);
                Precision = (int)key.GetValue("Precision", 3);
                // Unit is stored as its name, so the default Unit.Metric is also turned into text
                // with ToString and both cases go through Enum.Parse.
                Unit = (Unit)Enum.Parse(typeof(Unit), key.GetValue("Unit", Unit.Metric).ToString());
                // The setter stores the raw value; the getter corrects it against permissions when
                // it is read.
                ProjectType = (ProjectType)Enum.Parse(typeof(ProjectType), key.GetValue("ProjectType", ProjectType.Otthymo).ToString());
                ShowRainGaugeHydrograph = Convert.ToBoolean(key.GetValue("ShowRainGaugeHydrograph", false));
                ShowRainGaugeTimeIntensity = Convert.ToBoolean(key.GetValue("ShowRainGaugeTimeIntensity", false));
                ShowDesignStormHydrograph = Convert.ToBoolean(key.GetValue("ShowDesignStormHydrograph", false));
                ShowDesignStormTimeIntensity = Convert.ToBoolean(key.GetValue("ShowDesignStormTimeIntensity", false));

                // Empty or missing slots are skipped, so gaps in the numbering leave no blank
                // entries.
                for (int i = 0; i < _recentLimit; i++)
                {
                    string value = key.GetValue("RecentPath" + i, string.Empty).ToString();
                    if (!string.IsNullOrEmpty(value))
                    {
                        RecentCollection.Add(value);
                    }
                }

                // GIS Settings
                _useGIS = Convert.ToBoolean(key.GetValue("UseGIS", true));
                // _useGIS is assigned to the field directly, so no change notification is raised
                // for it. GIS values load only when it is true, the ArcLicensed permission is
                // held, and at least one model has both its GIS and its objects permission;
                // otherwise _projectInfo stays null.
                if (_useGIS && VHPermission.Singleton.HasPermission(VHPermission.ArcLicensed))
                {
                    if ((VHPermission.Singleton.HasPermission(VHPermission.EnabledGISOtthymo) && VHPermission.Singleton.HasPermission(VHPermission.ObjectsOtthymo)) ||
                        (VHPermission.Singleton.HasPermission(VHPermission.EnableGISQualhymo) && VHPermission.Singleton.HasPermission(VHPermission.ObjectsQualhymo)) ||
                        (VHPermission.Singleton.HasPermission(VHPermission.EnableGISSWMM) && VHPermission.Singleton.HasPermission(VHPermission.ObjectsSWMM)))
                    {
                        // Without a stored value, the spatial reference factory code defaults to
                        // 26917.
                        int spatialref = (int)key.GetValue("SpatialReference", 26917);
                        _projectInfo = new ProjectedCS(spatialref);
                        _polygonOverlapAction = (int)key.GetValue("PolygonOverlapAction", 1);
                        // Any stored value other than 0 or 1 is reset to 1; e.g. 5 becomes 1.
                        if (_polygonOverlapAction != 0 && _polygonOverlapAction != 1)
                        {
                            _polygonOverlapAction = 1;
                        }
                        _syncMapSchematic = Convert.ToBoolean(key.GetValue("SyncMapSchematic", true));
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Moves a known path to the front. For a new path it first drops the last entry when the
        /// list is full, so this method never grows the list past twenty: with twenty entries, a
        /// new path removes index 19 and is inserted at index 0, leaving twenty. It then saves all
        /// settings, not just the list.
        /// </summary>
        public void InsertRecentPath(string path)
        {
            if (RecentCollection.Contains(path))
            {
                RecentCollection.Remove(path);
            }
            else if (RecentCollection.Count >= _recentLimit)
            {
                RecentCollection.RemoveAt(_recentLimit - 1);
            }
            RecentCollection.Insert(0, path);
            this.Save();
            // The collection already reports its own changes; this also notifies listeners bound
            // to the RecentCollection property.
            OnPropertyChanged("RecentCollection");
        }
    }
}
