namespace VO3.Windows
{    
    #region Using Directives
    using System.Collections.ObjectModel;
    using VALRENO.Common;
    using VALRENO.Interface;
    using VO3.BusinessObjects;
    using VO3.BusinessObjects.GIS.Geometry.CoordinateSystem;
    #endregion

    /// <summary>
    /// The options view model.
    /// </summary>
    public class OptionsViewModel : ViewModelBase
    {
       
        #region Fields
        
        /// <summary>
        /// The _settings.
        /// </summary>
        private Settings _settings;
                
        /// <summary>
        /// The precision at the time the dialog opened, compared on save to decide whether labels
        /// must be redrawn.
        /// </summary>
        private int _previousPrecision;

        private Project _project;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the setting.
        /// </summary>
        /// <value> The setting. </value>
        public Settings Setting
        {
            get { return this._settings; }
            set { this._settings = value; }
        }

        /// <summary>
        /// Gets or sets unit.
        /// </summary>
        /// <value> The unit. </value>
        public Unit Unit
        {
            get
            {
                return this._settings.Unit;  
            }

            set
            {                
                this._settings.Unit = value;
            }
        }

        /// <summary>
        /// Gets or sets the precision.
        /// </summary>
        /// <value> The precision. </value>
        public int Precision
        {
            get { return this._settings.Precision; }
            set { this._settings.Precision = value; }
            
        }

        public bool AutosaveEnabled
        {
            get { return this._settings.AutosaveEnabled; }
            set { this._settings.AutosaveEnabled = value; }
        }

        public int AutosaveInterval
        {
            get { return this._settings.AutosaveInterval; }
            set { this._settings.AutosaveInterval = value; }
        }

        /// <summary>
        /// Gets or sets the theme.
        /// </summary>
        /// <value> The theme. </value>
        public string Theme
        {
            get { return this._settings.Theme; }
            set
            {
                this._settings.Theme = value;                
                OnPropertyChanged("Theme");                
            }
        }

        public ProjectType ProjectType
        {
            get { return this._settings.ProjectType; }
            set { this._settings.ProjectType = value; }
            
        }

        public bool HasOtthymo
        {
            get { return VHPermission.Singleton.HasPermission(VHPermission.ObjectsOtthymo); }
        }

        public bool HasQualhymo
        {
            get { return VHPermission.Singleton.HasPermission(VHPermission.ObjectsQualhymo); }
        }

        public bool HasSWMM
        {
            get { return VHPermission.Singleton.HasPermission(VHPermission.ObjectsSWMM); }
        }

        public bool HasGIS
        {
            get { return VHPermission.Singleton.LicenseService.HasPermission(VHPermission.ArcLicensed); }
        }

        public bool GISTabVisible
        {
            // The GIS tab appears only when GIS is both licensed and switched on. No change is
            // raised, so the tab's visibility does not update while the dialog is open.
            get { return this.UseGIS && this.HasGIS; }
        }

        /// <summary>
        /// Gets a collection of project references that are allowed to be used for vo3.
        /// </summary>
        public ObservableCollection<ProjectedCS> AvailableProjectReference
        {
            get
            {
                ObservableCollection<ProjectedCS> availableProjectReferences = new ObservableCollection<ProjectedCS>();
                // A new collection of the thirteen codes 26910 through 26922 inclusive is built on
                // every read.
                for (int i = 26910; i <= 26922; i++)
                {

                    availableProjectReferences.Add(new ProjectedCS(i));
                }

                return availableProjectReferences;
            }
        }

        public ProjectedCS SpatialReference
        {
            get { return this._settings.SpatialReference; }
            set
            {
                // Null is ignored so that a combo box clearing its selection never wipes out the
                // stored reference.
                if (value != null)
                {
                    this._settings.SpatialReference = value;
                    OnPropertyChanged("SpatialReference");
                }
            }

        }


        public int PolygonOverlapAction
        {
            get { return this._settings.PolygonOverlapAction; }
            set { this._settings.PolygonOverlapAction = value; }
            
        }

        public bool SyncMapSchematic
        {
            get { return this._settings.SyncMapSchematic; }
            set { this._settings.SyncMapSchematic = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether UseGIS.
        /// </summary>
        /// <value> Flag to use GIS. </value>
        public bool UseGIS
        {
            get
            {
                return this._settings.UseGIS;
            }

            set
            {
                this._settings.UseGIS = value;
            }
        }

        public bool IsSWMM
        {
            get
            {
                return this._project.Type == ProjectType.SWMM;
            }
        }
        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// Returns a validation error message associated with this edited object.
        /// </summary>
        public string Error
        {
            // Validation is delegated to Settings, so the error text reflects the values currently
            // being edited.
            get { return this._settings.Error; }
        }
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OptionsViewModel"/> class.
        /// </summary>
        /// <param name="settings">
        /// The settings.
        /// </param>
        public OptionsViewModel(Settings settings, Project currentProject)
        {
            this._settings = settings;
            // The precision is captured before BeginEdit so the comparison after saving uses the
            // value as it was when the dialog opened.
            this._previousPrecision = this._settings.Precision;
            this._project = currentProject;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Begin editing.
        /// </summary>
        public void BeginEdit()
        {            
            this._settings.BeginEdit();
        }

        /// <summary>
        /// End editing and keep changes.
        /// </summary>
        public void EndEditAndSave()
        {
            // The edit is committed before saving so that Save persists the new values.
            this._settings.EndEdit();

            this._settings.Save();


            // Autosave reads the stored settings, so it is reapplied only after saving.
            Autosave.Singleton.ApplySettings();

            // Glyph labels are refreshed only when the precision changed and a scenario is open.
            if (this._settings.Precision != this._previousPrecision && VO3MainViewModel.Singleton.CurrentScenario != null)
            {

                foreach (Glyph item in VO3MainViewModel.Singleton.CurrentScenario.Glyphs)
                {
                    item.UpdateLabel();
                }
            }
        }

        /// <summary>
        /// Cancels open edit and restores original values.
        /// </summary>
        public void CancelEdit()
        {
            this._settings.CancelEdit();
        }
        #endregion
    }
}
