/*
 * Stores a named comparison of runs across scenarios: a command string, the selected result
 * variable and a list of scenario and run entries, each with a colour. Name editing state is kept
 * only in memory.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using VALRENO;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using System.Windows.Media;
using System.Runtime.Serialization;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.COtthymo;

namespace VO3.BusinessObjects
{
    /// <summary>
    /// The selected variable is typed as Enum, so the serializer needs the concrete result-type
    /// enums listed here to read and write it.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ContinuousOtthymoNasHydResultType))]
    [KnownType(typeof(ContinuousOtthymoStandHydResultType))]
    [KnownType(typeof(ContinuousOtthymoAddHydResultType))]
    [KnownType(typeof(ContinuousOtthymoRouteChannelResultType))]
    [KnownType(typeof(ContinuousOtthymoRouteReservoirResultType))]
    [KnownType(typeof(ContinuousOtthymoRouteWetlandResultType))]
    public class ScenarioComparisons : VALRENOObject, IEditableItem
    {
        [DataMember]
        private string _name;
        /// <summary>
        /// Not a DataMember, so editing mode is never persisted.
        /// </summary>
        private bool _isEditingName;
        [DataMember]
        private Enum _selectedVariable;

        public string Name {
            get {
                return _name;
            }
            set {
                // Raises a change on every set, even when the value is unchanged.
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public bool IsEditingName {
            get { return _isEditingName; }
            set {
                _isEditingName = value;
                OnPropertyChanged("IsEditingName");
            }
        }

        [DataMember]
        public string Command { get; set; }

        public Enum SelectVariable {
            get { return _selectedVariable; }
            set {
                _selectedVariable = value;
                OnPropertyChanged("SelectVariable");
            }
        }

        /// <summary>
        /// Null unless assigned; the property has no default.
        /// </summary>
        [DataMember]
        public List<ScenarioRun> ScenarioRun { get; set; }
    }
    
    /// <summary>
    /// One compared run, identified by scenario and run name rather than by id, with the colour
    /// used to draw it.
    /// </summary>
    [DataContract]
    public class ScenarioRun
    {
        [DataMember]
        public string ScenarioName { get; set; }
        [DataMember]
        public string RunName { get; set; }
        [DataMember]
        public Color Color { get; set; }
    }
}
