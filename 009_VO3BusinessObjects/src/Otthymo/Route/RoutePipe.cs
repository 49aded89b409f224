/*
 * Models a pipe routing element drawn as a polyline, holding its identifier, shape and hydraulic
 * sizes, checking them for errors and warnings, and converting them to and from a flat numeric
 * record. Each property setter passes the old and new value to SetModified before storing the
 * value, then raises a change notification. PopulateProperties parses a record string into the
 * properties and registers the pipe in the shared block map. GenerateParameters writes the
 * properties back out as floats. Length is tied to the drawing: while GeometryLink is set, each
 * Length change is followed by UpdateGeometryData, which re-reads the polyline length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.Interfaces;
using System.ComponentModel;
using VALRENO;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using GIS.BusinessObjects.Attributes;
using System.Linq.Expressions;
using ThirdParty.Logger;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects.COtthymo.Route;

namespace VO3.BusinessObjects.Otthymo.Route
{
    /// <summary>
    /// Only the private fields carry DataMember, so they, not the public properties, define what is
    /// serialized under the contract name Pipe.
    /// </summary>
    [DataContract(Name = "Pipe")]
    [ShapeType(global::GIS.BusinessObjects.ShapeTypes.Polylines)]
    public class RoutePipe : Route
    {
        #region Private Variables

        [DataMember]
        RoutePipeType _type = RoutePipeType.Circular;

        [DataMember]
        int _pipeId = 1;
        [DataMember]
        decimal _length = 500.0M;
        [DataMember]
        decimal _slope = 0.005M;
        [DataMember]
        decimal _rough = 0.013M;

        /// <summary>
        /// The circular and rectangular sizes are stored side by side, and the Type setter does not
        /// touch them, so switching shape back and forth keeps the sizes already entered.
        /// </summary>
        [DataMember]
        decimal _diameter = 1650M;
        [DataMember]
        decimal _width = 2400M;
        [DataMember]
        decimal _height = 1200M;

        #endregion

        #region Public Properties

        [Category("Parameter")]
        [DisplayName("PIPE")]
        [Description("Pipe Identifer.")]
        [PropertyOrder(20)]
        [NumberRange(0, 10000, 0)]
        [ShowInAttributeTable]
        public int PipeId
        {
            get
            {
                return _pipeId;
            }
            set
            {
                // SetModified receives the previous field value, so it has to run before the field
                // is overwritten; every setter in this class follows that order.
                SetModified(this, "PipeId", _pipeId, value);
                _pipeId = value;
                OnPropertyChanged("PipeId");
            }
        }

        [Category("Parameter")]
        [DisplayName("PLENGTH")]
        [Description("Length of Pipe.")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [PropertyOrder(21)]
        [NumberRange(0.0001, 100000000, 1)]
        [ShowInAttributeTable]
        public decimal Length
        {
            get
            {                

                return _length;
            }
            set
            {
                
                SetModified(this, "Length", _length, value); 
                _length = value;
                OnPropertyChanged("Length");

                // With a linked geometry the value just set is replaced by the polyline length,
                // e.g. setting 450 on a polyline 512.3456 long with Precision 2 leaves Length at
                // 512.35.
                if (GeometryLink)
                    UpdateGeometryData();
            }
        }

        [Category("Parameter")]
        [DisplayName("ROUGH")]
        [Description("Manning's roughness.")]
        [PropertyOrder(22)]
        [NumberRange(0, 2, 3)]
        [ShowInAttributeTable]
        public decimal Rough
        {
            get
            {
                return _rough;
            }
            set
            {
                SetModified(this, "Rough", _rough, value);
                _rough = value;
                OnPropertyChanged("Rough");
            }
        }

        [Category("Parameter")]
        [DisplayName("PSLOPE [m/m]")]
        [Description("Average pipe Slope.")]
        [PropertyOrder(23)]
        [NumberRange(0, 100, 3)]
        [ShowInAttributeTable]
        public decimal Slope
        {
            get
            {
                return _slope;
            }
            set
            {
                SetModified(this, "Slope", _slope, value);
                _slope = value;
                OnPropertyChanged("Slope");
            }
        }

        [Category("Parameter")]
        [DisplayName("TYPE")]
        [Description("Pipe Shape.")]
        [PropertyOrder(24)]
        public RoutePipeType Type
        {
            get
            {
                return _type;
            }
            set
            {
                SetModified(this, "Type", _type, value);
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        [Category("Parameter (Circular)")]
        [DisplayName("DIAM")]
        [Description("Pipe Diameter.")]
        [PropertyOrder(25)]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [NumberRange(0, 10000, 1)]
        [ShowInAttributeTable]
        public decimal Diameter
        {
            get
            {
                return _diameter;
            }
            set
            {
                SetModified(this, "Diameter", _diameter, value);
                _diameter = value;
                OnPropertyChanged("Diameter");
            }
        }

        [Category("Parameter (Rectangular)")]
        [DisplayName("WIDTH")]
        [Description("Pipe Width.")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrder(26)]
        [NumberRange(0, 10000, 1)]
        [ShowInAttributeTable]
        public decimal Width
        {
            get
            {
                return _width;
            }
            set
            {
                SetModified(this, "Width", _width, value);
                _width = value;
                OnPropertyChanged("Width");
            }
        }

        [Category("Parameter (Rectangular)")]
        [DisplayName("HEIGHT")]
        [Description("Pipe Height.")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrder(27)]
        [NumberRange(0, 10000, 1)]
        [ShowInAttributeTable]
        public decimal Height
        {
            get
            {
                return _height;
            }
            set
            {
                SetModified(this, "Height", _height, value);
                _height = value;
                OnPropertyChanged("Height");
            }
        }

        #endregion

        #region Constructor / Overrides

        public RoutePipe() : base() { }

        /// <summary>
        /// An empty columnName runs every check, while a named column runs only its own checks;
        /// base errors come first, and each message ends with a newline that TrimEnd strips at the
        /// end.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string error = string.Empty;
                error += base[columnName];

                if (string.IsNullOrEmpty(columnName) || columnName == "Slope")
                {
                    if (Slope < 0)
                        error += Properties.Resources.ROUTE_E_SLOPE + Environment.NewLine;
                }

                // Validate Downstream Delta Time, should not exceed the upstream one.
                // There should always be a DT value upstream. If no Upstream link, do not validate.
                if (string.IsNullOrEmpty(columnName) || columnName == "DT")
                {
                    // The delta-time rule applies only when an upstream link exists; if
                    // getUpstreamDT returns null, the lifted comparison is false and no error is
                    // added.
                    if (ParentGlyphs.Count > 0)
                    {
                        int currentDeltaTime = DT;
                        int? parentDeltaTime = this.getUpstreamDT();

                        if (currentDeltaTime > parentDeltaTime)
                            error += Properties.Resources.ROUTE_E_DT + Environment.NewLine;
                    }
                }
            
                error = error.TrimEnd();
                // Reading the indexer also updates ErrorFlag, so the flag follows whichever column
                // was validated last.
                ErrorFlag = !String.IsNullOrEmpty(error) ? true : false;
                return error;
            }
        }

        public override string GetWarnings(string propertyName)
        {
            string errors = base.GetWarnings(propertyName);

            // Metric thresholds apply when there is no scenario; otherwise an Imperial unit
            // switches the length limit from 100 to 328.
            bool metricUnits = this.Scenario == null || (this.Scenario as ScenarioOtthymo).Unit != Unit.Imperial;

            if (string.IsNullOrEmpty(propertyName) || propertyName == "Slope")
            {
                if (Slope < 0.005M)
                    errors += Properties.Resources.ROUTE_W_SLOPE + Environment.NewLine;
            }

            // The length warning runs for an empty name or for the name ChLgth.
            if (string.IsNullOrEmpty(propertyName) || propertyName == "ChLgth")
            {
                if (metricUnits && Length < 100)
                    errors += Properties.Resources.ROUTE_W_LENGTHMETER + Environment.NewLine;
                else if (!metricUnits && Length < 328)
                    errors += Properties.Resources.ROUTE_W_LENGTHFEET + Environment.NewLine;
            }

            return errors;
        }

        /// <summary>
        /// Record layout: type code, a literal 1 as record count, NHYD, PipeId, then the diameter
        /// or the width and height, then length, roughness, slope, a literal 2 and DT; a circular
        /// pipe gives 10 values, a rectangular one 11.
        /// </summary>
        public override float[] GenerateParameters()
        {
            List<float> parameters = new List<float>();

            parameters.Add((float)Convert.ToInt32(Type));
            parameters.Add(1); //Number of records
            parameters.Add((float)Convert.ToInt32(NHYD));
            parameters.Add(PipeId);

            if (_type == RoutePipeType.Circular)
            {
                parameters.Add((float)Diameter);
            }
            else
            {
                parameters.Add((float)Width);
                parameters.Add((float)Height);
            }

            parameters.Add((float)Length);
            parameters.Add((float)Rough);
            parameters.Add((float)Slope);
            parameters.Add(2);
            parameters.Add(DT);

            return parameters.ToArray();
        }

        /// <summary>
        /// Only the size fields of the current shape are marked browsable: Circular shows Diameter,
        /// and Rectangular shows Width and Height.
        /// </summary>
        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            Dictionary<string, bool> properties = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();

            bool isCircular = Type == RoutePipeType.Circular;
            bool isRectangular = Type == RoutePipeType.Rectangular;

            properties.Add(GetPropertyName(() => Diameter), isCircular);
            properties.Add(GetPropertyName(() => Width), isRectangular);
            properties.Add(GetPropertyName(() => Height), isRectangular);

            return properties;
        }

        /// <summary>
        /// A geometry that is not a polyline leaves Length unchanged; otherwise the absolute length
        /// is rounded to the precision in Settings.
        /// </summary>
        public override void UpdateGeometryData()
        {
            ESRI.ArcGIS.Geometry.IPolyline line = this.Geometry as ESRI.ArcGIS.Geometry.IPolyline;

            if (line != null)
            {
                decimal newLength = Convert.ToDecimal(Math.Round(Math.Abs(line.Length), Settings.Singleton.Precision));

                // Assigning only on a difference stops the cycle of the Length setter calling this
                // method and this method calling the setter: the second pass finds equal values
                // and ends.
                if (newLength != this.Length)
                    this.Length = newLength;
            }
        }

        public override void PopulateProperties(string parameter, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks)
        {
            try
            {
                // Each match is one unsigned integer or decimal; a single digit is caught by the
                // second alternative, so '2 7 101 3 2400' gives five tokens.
                Regex re = new Regex("[0-9]+\\.?[0-9]+|\\.?[0-9]+");
                MatchCollection m = re.Matches(parameter);
                
                // Token order: shape category, this glyph's block number, NHYD, PipeId, then the
                // size values.
                int pipeTypeCategory = ParseInt32(m[0].Value);
                int currentBlock = ParseInt32(m[1].Value);
                
                NHYD = m[2].Value;
                PipeId = ParseInt32(m[3].Value);
                
                // i marks the first value after the sizes: 5 after one diameter, 6 after width and
                // height; a category other than 1 or 2 leaves Type and the sizes unchanged and
                // continues at 5, skipping m[4].
                int i = 5;

                if (pipeTypeCategory == 1)
                {
                    Type = RoutePipeType.Circular;
                    Diameter = Convert.ToDecimal(m[4].Value);
                }
                else if (pipeTypeCategory == 2)
                {
                    Type = RoutePipeType.Rectangular;
                    Width = Convert.ToDecimal(m[4].Value);
                    Height = Convert.ToDecimal(m[5].Value);
                    i = 6;
                }

                // For example, '2 7 101 3 2400 1200 500 0.013 0.005 4 5' gives Length 500, Rough
                // 0.013, Slope 0.005, connecting block 4 and DT 5.
                Length = Convert.ToDecimal(m[i++].Value);
                Rough = Convert.ToDecimal(m[i++].Value);
                Slope = Convert.ToDecimal(m[i++].Value);

                int connectingBlock = ParseInt32(m[i++].Value);
                DT = ParseInt32(m[i++].Value);

                ConnectGlyphBlocks(glyphIdBlocks, connectingBlock);
                
                // The pipe is recorded under its own block number in the shared map, with -1 as
                // the second item.
                glyphIdBlocks[currentBlock] = new Tuple<Glyph, int>(this, -1);
            }
            catch (Exception e)
            {
                // The exception is logged and rethrown, so a record with too few numbers reaches
                // the caller as an out-of-range index error.
                Logger.Log.Debug(e);
                throw;
            }
        }

        #endregion
    }
}
