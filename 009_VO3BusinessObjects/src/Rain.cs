/*
 * Represents a rain gauge attached to a project, with its name, description, input files and a
 * DRMT flag, all persisted through data-contract serialization. Selection and expansion state are
 * not serialized. The string indexer reports validation messages, and GetOrCreate looks a gauge up
 * by name in the scenario's project, adding a new one when none matches.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using VALRENO;
using VO3.BusinessObjects.Interfaces;
using System.Runtime.Serialization;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.SWMM;

namespace VO3.BusinessObjects
{
    [DataContract]
    public class Rain : VALRENOObject
    {
        /// <summary>
        /// Assigned a fresh value by the constructor; the public setter replaces it without raising
        /// a change notification.
        /// </summary>
        [DataMember]
        private Guid _id;
        [DataMember]
        private string _name;
        [DataMember]
        private string _description;
        /// <summary>
        /// May be null after construction or when missing from stored data; InputFiles creates it
        /// on first read.
        /// </summary>
        [DataMember]
        private ObservableCollection<InputFile> _inputFiles;
        [DataMember]
        private bool _isDRMT = false;

        /// <summary>
        /// Not a DataMember, so it starts false again after deserialization.
        /// </summary>
        private bool _isSelected;
        private bool _isExpanded;

        [Browsable(false)]
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [Category("General")]
        [DisplayName("Name")]
        [Description("Name of Rain Gauge")]
        public string Name {
            get { return _name; }
            set {
                // Old and new values reach SetModified before the field changes; the notification
                // is raised on every set, even when the value is equal.
                SetModified(_name, value);
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        [Category("General")]
        [DisplayName("Description")]
        [Description("Description of component")]
        public string Description {
            get { return _description; }
            set {
                SetModified(_description, value);
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [Category("General")]
        [DisplayName("Is DRMT")]
        [Description("If this Rain generated through DRMT")]
        public bool IsDRMT
        {
            get
            {
                return _isDRMT;
            }
            set
            {
                // Raises IsDRMT only on a real change; this setter does not call SetModified.
                if (value != _isDRMT) {
                    _isDRMT = value;
                    OnPropertyChanged("IsDRMT");
                }
            }
        }


        [Browsable(false)]
        public bool IsSelected {
            get { return _isSelected; }
            set {
                if (value != _isSelected) {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        [Browsable(false)]
        public bool IsExpanded {
            get { return _isExpanded; }
            set {
                if (value != _isExpanded) {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        [Browsable(false)]
        public ObservableCollection<InputFile> InputFiles {
            get {
                // Lazy creation means callers never see null, also after deserialization, which
                // bypasses the constructor.
                if (_inputFiles == null) {
                    _inputFiles = new ObservableCollection<InputFile>();
                }
                return _inputFiles;
            }
        }

        [Browsable(false)]
        public Scenario Scenario { get; set; }

        public Rain(string name, string description)
        {
            _id = Guid.NewGuid();
            _name = name;
            _description = description;
        }

        public override string this[string columnName]
        {
            get
            {
                // Validation text keyed by property name; a null or empty name checks the whole
                // object, and an empty result means no error.
                string error = string.Empty;

                //---------------------------------------------
                // Rain gauge Name
                //---------------------------------------------

                if (string.IsNullOrEmpty(columnName) || columnName == "Name") {
                    if (string.IsNullOrEmpty(Name)) {
                        error += Properties.Resources.SCENARIO_E_NAME + Environment.NewLine;
                    }
                }

                // Trimming drops the trailing newline, so a single error comes back as just the
                // resource message.
                return error.TrimEnd();
            }
        }

        /// <summary>
        /// Gets a rain gauge with the specified name on the project. If it doesn't exist creates it and adds to the project.
        /// </summary>
        public static Rain GetOrCreate(string name, Scenario scenario)
        {
            Rain rain;
            try {
                // With duplicate names the gauge added last wins; an exception such as a missing
                // Project is logged and yields null.
                rain = scenario.Project.Rains.Where(item => item.Name == name).LastOrDefault();
                if (rain == null) {
                    // A created gauge has no description and is added to the project immediately,
                    // so the next call with the same name finds it.
                    rain = new Rain(name, null);
                    scenario.Project.Rains.Add(rain);
                }
            }
            catch (Exception error) {
                rain = null;
                ThirdParty.Logger.Logger.Log.Debug(error);
            }
            return rain;
        }

        /// <summary>
        /// Gets the rain gauge name.
        /// </summary>
        /// <returns>Rain gauge name.</returns>
        public override string ToString()
        {
            // Returns null when the gauge has no name.
            return Name;
        }
    }
}
