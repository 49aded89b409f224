using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using VALRENO.Common.Metadata;
using System.Linq;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Metadata;
using ThirdParty.Logger;
using VO3.BusinessObjects.Properties;
using System.Collections.Generic;
using System.Windows.Controls.WpfPropertyGrid;
using System;
using System.Xml.Serialization;

namespace VO3.BusinessObjects.Qualhymo.Commands
{
    /// <summary>
    /// Glyph representing a Qualhymo storage.
    /// </summary>
    [DataContract]
    [GlyphGroup(GlyphGroupType.Utility)]
    public class Store : Glyph
    {
        /// <summary>
        /// Path to flow file.
        /// </summary>
        [DataMember]
        private string _flowFile;

        /// <summary>
        /// Unit of input flow.
        /// </summary>
        [DataMember]
        private Unit _ifeng = Unit.Metric;

        /// <summary>
        /// Time step of flow.
        /// </summary>
        [DataMember]
        private int _dt = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="Store"/> class.
        /// </summary>
        public Store()
        {

        }
        /// <summary>
        /// Gets or sets path to flow file.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("Flow File")]
        [Description("Flow file path")]
        [FilePathEdit("Flow Files (*.dat)|*.dat")]
        [MergableProperty(true)]
        public string FlowFile
        {
            get { return _flowFile; }
            set
            {
                SetModified(_flowFile, value);
                _flowFile = value;
                this.OnPropertyChanged("FlowFile");
            }
        }

        /// <summary>
        /// Gets or sets unit of input flow.
        /// </summary>        
        [Category("Parameter")]
        [DisplayName("IFENG")]
        [Description("Unit of input flow.")]
        public Unit IFENG
        {
            get { return _ifeng; }
            set
            {
                SetModified(this, "Unit", _ifeng, value);
                _ifeng = value;
                this.OnPropertyChanged("Unit");
            }
        }

        /// <summary>
        /// Gets or sets time step of flow.
        /// </summary>        
        [Category("Parameter")]
        [PropertyOrder(10)]
        [DisplayName("DT [Hr]")]
        [Description("Time step of flow records")]
        [NumberRange(1, 24, 0)]
        public int DT
        {
            get { return _dt; }
            set
            {
                SetModified(this, GetPropertyName(() => this.DT), this._dt, value);
                _dt = value;
                OnPropertyChanged("DT");
            }
        }

        /// <summary>
        /// Not applicable for this type.
        /// </summary>
        /// <param name="childGlyph">Child glyph</param>
        /// <returns>False for all cases.</returns>
        protected override bool ValidateParentLink(Glyph childGlyph)
        {
            return false;
        }

        /// <summary>
        /// Performs error validation.
        /// </summary>
        /// <param name="columnName">Name of the property where validation is performed.</param>
        /// <returns>Error message.</returns>
        public override string this[string columnName]
        {
            get
            {
                var result = string.Empty;
                result += base[columnName];

                // Checked on every property query, whatever columnName is, so a missing or
                // unreadable flow file marks the whole glyph as in error.
                if (string.IsNullOrEmpty(_flowFile))
                {
                    result += Resources.READ_E_FILEREQUIRED + "\n";
                }
                else if (!File.Exists(_flowFile))
                {
                    result += Resources.READ_E_READFILE + "\n";
                }
                // Drops the trailing newline left by the last message; an empty result stays
                // empty.
                result = result.TrimEnd();

                // The indexer also sets ErrorFlag as a side effect, so reading any column
                // refreshes the glyph's error state.
                ErrorFlag = !(string.IsNullOrEmpty(result));
                return result;
            }
        }

        /// <summary>
        /// Generate array of parameters from glyph properties.
        /// </summary>
        /// <returns>Array of parameters from the glyph.</returns>
        public override float[] GenerateParameters()
        {
            Parameters.Clear();
            Builder.Clear();

            // Parameter order is ID, ISER, DT, IFENG; PopulateProperties reads values back in this
            // same order.
            ProcessProperty("ID", NHYD);
            ProcessProperty("ISER", NHYD);

            ProcessProperty(GetPropertyName(() => DT));
            // Metric is written as 0 and any other unit as -1, matching the import rule that a
            // value of zero or more means Metric.
            ProcessProperty("IFENG", _ifeng == Unit.Metric ? 0 : -1);

            return Parameters.ToArray();
        }

        /// <summary>
        /// Populate properties from parameters.
        /// </summary>
        /// <param name="parameters">List of parameters to populate properties from</param>
        /// <param name="glyphIdBlocks">Collection of glyph ids to lookup.</param>
        /// <param name="hasRainfall">Rainfall data structure.</param>
        /// <param name="hasTemperature">Temperature data structure.</param>
        public override void PopulateProperties(List<decimal> parameters, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks, bool hasRainfall, bool hasTemperature)
        {
            var index = 0;
            try
            {
                // The first value is this glyph's id in the input, recorded in glyphIdBlocks so
                // that later commands can connect to it.
                InsertIntoGlyphIdBlocks(glyphIdBlocks, Convert.ToInt32(parameters[index++]), -1);

                var nhyd = parameters[index++].ToString();
                // Appends the smallest count that gives a name no other glyph uses, e.g. "5" with
                // "5" and "51" present becomes "52"; when "5" is free it stays "5".
                NHYD = UniqueImportedNHYD(nhyd);

                DT = Convert.ToInt32(parameters[index++]);

                // Any negative value imports as English, zero or positive as Metric.
                IFENG = (parameters[index++] >= 0 ? Unit.Metric : Unit.Imperial);
            }
            catch (Exception e)
            {
                // A short or malformed list stops the import here and is passed on to the
                // importer, which reports the import as failed.
                Logger.Log.Debug(e);
                throw;
            }
        }

        /// <summary>
        /// Not applicable for this type.
        /// </summary>
        /// <param name="childGlyph">Child glyph</param>
        /// <returns>Always true.</returns>
        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            return true;
        }
    }
}
