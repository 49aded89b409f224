/*
 * Extends the base ReadHyd with a flow index for continuous runs, validates that index, and
 * converts back to a plain base ReadHyd. The index reads as at least 1. The error indexer adds a
 * message for FlowIndex when the active project has no flow groups.
 */
using System;
using System.Runtime.Serialization;
using VALRENO;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.Metadata;

namespace VO3.BusinessObjects.COtthymo.Utility
{
    /// <summary>
    /// Read is the serialized contract name. Renaming the class leaves stored data unaffected, but
    /// changing this Name does not.
    /// </summary>
    [DataContract(Name = "Read")]
    [GlyphGroup(GlyphGroupType.Utility)]
    public class ReadHyd : VO3.BusinessObjects.Otthymo.Utility.ReadHyd
    {
        [DataMember]
        private int _flowIndex = 0;

        /// <summary>
        /// the index of the selected flow of the Flow that would be associated to this ReadHyd
        /// </summary>
        [System.ComponentModel.Category("Parameter")]
        [System.ComponentModel.DisplayName("Flow INDEX")]
        [System.ComponentModel.Description("The flow data index of the Flow to use with the flowgauge group")]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(50)]
        [ShowInAttributeTable("", "")]
        [VALRENO.Common.Metadata.NumberRangeAttribute(1, 1000000, 0d)]
        public virtual int FlowIndex
        {
            get
            {
                // Zero means unset, which is also the value left by deserialization without this
                // member. It is turned into 1 and stored, matching the 1 to 1000000 range declared
                // above.
                if (_flowIndex == 0)
                {
                    _flowIndex = 1;
                }
                return _flowIndex;
            }
            set
            {
                // Equal values return early, so no modification is recorded and no notification is
                // raised.
                if (_flowIndex == value)
                {
                    return;
                }
                SetModified(this, "FlowIndex", _flowIndex, value);
                _flowIndex = value;
                this.OnPropertyChanged("FlowIndex");
            }
        }


        #region implemented abstract member

        /// <summary>
        /// Gets and sets file path and file name. File Handling
        /// </summary>
        /// <value>The FilePN.</value>
        [System.ComponentModel.Browsable(false)]
        public override string FilePN
        {
            // The property only forwards to the base; Browsable(false) keeps the path out of the
            // property grid.
            get
            {
                return base.FilePN;
            }
            set
            {
                base.FilePN = value;
            }
        }

        #endregion


        #region implemented abstract member

        public override string this[string columnName]
        {
            get
            {
                // The base errors for the column come first. The combined text is trimmed of
                // trailing whitespace, and ErrorFlag is set on every lookup, so reading any column
                // updates it.
                var error = String.Empty;
                error += base[columnName];
                if (String.IsNullOrEmpty("FlowIndex"))
                {
                    error += "Requires Index of Flow\n";
                }
                // Only the FlowIndex column checks that the active project has at least one flow
                // group.
                if (columnName == "FlowIndex" && Project.ActiveProject.FlowGroups.Count == 0)
                {
                    error += "Please assign Flow Data to ReadHyd command\n";
                }
                error = error.TrimEnd();
                ErrorFlag = !String.IsNullOrEmpty(error);
                return error;
            }
        }


        #endregion
    

        public override Glyph ToOTTHYMO()
        {
            // Builds a plain base ReadHyd and fills it through CopyBasicInformation; what carries
            // over depends on that method.
            var itemREAD = new VO3.BusinessObjects.Otthymo.Utility.ReadHyd();
            this.CopyBasicInformation(itemREAD);
            return itemREAD;
        }
    }
}
