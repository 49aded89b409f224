/*
 * Stores nine string prefixes, one for each kind of network element from rain gages to regulators.
 * Each is shown in a property grid under "Parameter" in PropertyOrder 0 to 8. Every setter takes
 * the same three steps: it passes the old and new value to SetModified, stores the new value, then
 * calls OnPropertyChanged with the property's name. No field has an initializer, so each prefix is
 * null until it is set or filled by deserialization.
 */
using VALRENO;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;

namespace VO3.BusinessObjects.SWMM
{
    /// <summary>
    /// SetModified and OnPropertyChanged are not declared here, so every setter relies on what
    /// VALRENOObject provides.
    /// </summary>
    public class DefaultIDPrefix:VALRENOObject
    {
        #region [Properties]
         /// <summary>
         /// [DataMember] is on the private backing field, not on the property. A serializer that
         /// honours it writes the field directly and skips the setter, so SetModified and
         /// OnPropertyChanged do not run.
         /// </summary>
         [DataMember]
        private string _rainGagesPrefix;
        /// <summary>
        /// The nine properties use PropertyOrder 0 through 8 in declaration order. A property added
        /// between two of them needs the later numbers shifted to keep each position unique.
        /// </summary>
        [DisplayName("Rain Gages")]
        [Description("Rain Gage Id Prefix")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(0)]
        public string RainGagesPrefix 
        {
            get { return _rainGagesPrefix; }
            set 
            {
                // SetModified is called before the assignment so it receives the previous prefix
                // next to the new one. If it were called after the next line, it would get the new
                // value twice.
                SetModified(_rainGagesPrefix, value);
                _rainGagesPrefix = value;
                // The literal must equal the property name exactly, so renaming the property means
                // updating this string too.
                OnPropertyChanged("RainGagesPrefix");
            }
        }

        [DataMember]
        private string _subcatchmentsPrefix;
        [DisplayName("Subcatchment")]
        [Description("Subcatchment Id Prefix")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(1)]
        public string SubcatchmentsPrefix
        {
            get { return _subcatchmentsPrefix; }
            set
            {
                // This follows the same order as RainGagesPrefix. No equality check skips
                // SetModified or the notification when the same string is assigned again.
                SetModified(_subcatchmentsPrefix, value);
                _subcatchmentsPrefix = value;
                OnPropertyChanged("SubcatchmentsPrefix");
            }
        }

        [DataMember]
        private string _junctionsPrefix;
        [DisplayName("Junctions")]
        [Description("Junction Id Prefix")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(2)]
        public string JunctionsPrefix
        {
            get { return _junctionsPrefix; }
            set
            {
                SetModified(_junctionsPrefix, value);
                _junctionsPrefix = value;
                OnPropertyChanged("JunctionsPrefix");
            }
        }

        [DataMember]
        private string _outfallsPrefix;
        [DisplayName("Outfalls")]
        [Description("Outfall Id Prefix")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(3)]
        public string OutfallsPrefix
        {
            get { return _outfallsPrefix; }
            set
            {
                SetModified(_outfallsPrefix, value);
                _outfallsPrefix = value;
                OnPropertyChanged("OutfallsPrefix");
            }
        }


        [DataMember]
        private string _dividersPrefix;
        [DisplayName("Dividers")]
        [Description("Divider Id Prefix")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(4)]
        public string DividersPrefix
        {
            get { return _dividersPrefix; }
            set
            {
                SetModified(_dividersPrefix, value);
                _dividersPrefix = value;
                OnPropertyChanged("DividersPrefix");
            }
        }

        [DataMember]
        private string _storageUnitsPrefix;
        [DisplayName("Storage Units")]
        [Description("Storage Units Id Prefix")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(5)]
        public string StorageUnitsPrefix
        {
            get { return _storageUnitsPrefix; }
            set
            {
                SetModified(_storageUnitsPrefix, value);
                _storageUnitsPrefix = value;
                OnPropertyChanged("StorageUnitsPrefix");
            }
        }

        [DataMember]
        private string _conduitsPrefix;
        [DisplayName("Conduits")]
        [Description("Conduits Id Prefix")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(6)]
        public string ConduitsPrefix
        {
            get { return _conduitsPrefix; }
            set
            {
                SetModified(_conduitsPrefix, value);
                _conduitsPrefix = value;
                OnPropertyChanged("ConduitsPrefix");
            }
        }
 
        [DataMember]
        private string _pumpsPrefix;
        [DisplayName("Pumps")]
        [Description("Pumps Id Prefix")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(7)]
        public string PumpsPrefix
        {
            get { return _pumpsPrefix; }
            set
            {
                SetModified(_pumpsPrefix, value);
                _pumpsPrefix = value;
                OnPropertyChanged("PumpsPrefix");
            }
        }

        /// <summary>
        /// Regulators come last in the grid at order 8. Like the other prefixes, this one accepts
        /// null or empty text without any check here.
        /// </summary>
        [DataMember]
        private string _regulatorsPrefix;
        [DisplayName("Regulators")]
        [Description("Regulators Id Prefix")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(8)]
        public string RegulatorsPrefix
        {
            get { return _regulatorsPrefix; }
            set
            {
                SetModified(_regulatorsPrefix, value);
                _regulatorsPrefix = value;
                OnPropertyChanged("RegulatorsPrefix");
            }
        }
        #endregion
    }
}
