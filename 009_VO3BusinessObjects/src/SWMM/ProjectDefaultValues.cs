namespace VO3.BusinessObjects.SWMM
{
    using System.Runtime.Serialization;

    using VALRENO;

    using VO3.BusinessObjects.SWMM.Infiltration;

    /// <summary>
    /// The project defaults property values that are used when creating a new scenario
    /// </summary>
    [KnownType(typeof(GreenAmpt))]
    [KnownType(typeof(Horton))]
    [KnownType(typeof(CurveNumber))]
    [DataContract]
    public class ProjectDefaultValues : VALRENOObject
    {
        /// <summary>
        /// The three groups of defaults are stored separately. Any that is missing after
        /// deserialization is created on first read.
        /// </summary>
        [DataMember]
        private DefaultIDPrefix _defaultIDPrefix;

        [DataMember]
        private DefaultSubcatchmentValues _defaultSubcatchmentValues;

        [DataMember]
        private DefaultNodesLinksValues _defaultNodesLinksValues;

        /// <summary>
        /// Gets or sets the default id prefix.
        /// </summary>
        /// <value>The default ID prefix values.</value>
        public DefaultIDPrefix DefaultIDPrefix
        {
            get
            {
                // Creates the group lazily, so callers never receive null, even from data that
                // lacks this member.
                if (_defaultIDPrefix == null)
                {
                    _defaultIDPrefix = new DefaultIDPrefix();
                }

                return _defaultIDPrefix;
            }
            set
            {
                // This is the two-argument form of SetModified, which is passed the old and new
                // groups rather than a property name.
                SetModified(_defaultIDPrefix, value);
                _defaultIDPrefix = value;
                OnPropertyChanged("DefaultIDPrefix");
            }
        }

        /// <summary>
        /// Gets or sets the default subcatchment values.
        /// </summary>
        /// <value>The default subcatchment values.</value>
        public DefaultSubcatchmentValues DefaultSubcatchmentValues
        {
            get
            {
                if (_defaultSubcatchmentValues == null)
                {
                    _defaultSubcatchmentValues = new DefaultSubcatchmentValues();
                }

                return _defaultSubcatchmentValues;
            }
            set
            {
                SetModified(_defaultSubcatchmentValues, value);
                _defaultSubcatchmentValues = value;
                OnPropertyChanged("DefaultSubcatchmentValues");
            }
        }

        /// <summary>
        /// Gets or sets the default nodes and links values.
        /// </summary>
        /// <value>The default nodes and links values.</value>
        public DefaultNodesLinksValues DefaultNodesLinksValues
        {
            get
            {
                if (_defaultNodesLinksValues == null)
                {
                    _defaultNodesLinksValues = new DefaultNodesLinksValues();
                }

                return _defaultNodesLinksValues;
            }
            set
            {
                // Assigning null is allowed. The next read then replaces it with a new default
                // instance.
                SetModified(_defaultNodesLinksValues, value);
                _defaultNodesLinksValues = value;
                OnPropertyChanged("DefaultNodesLinksValues");
            }
        }
    }
}
