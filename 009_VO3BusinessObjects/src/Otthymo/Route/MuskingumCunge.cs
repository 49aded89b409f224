/*
 * Models a Muskingum-Cunge routing channel. It adds a Beta coefficient, hides the flood-plain
 * length, and writes its own fixed-layout parameter array. That array has header values, up to six
 * roughness segments, and exactly twenty distance/elevation pairs that are cut off or padded with
 * zeros. PopulateProperties reads the same kind of data back from imported text. It fills the
 * header first, then the segment table, and then takes every remaining pair of numbers as a
 * cross-section point. At the end it links the glyph into the shared id table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using System.Xml.Serialization;
using ESRI.ArcGIS.Geometry;
using VALRENO;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Schema;
using System.Xml.Schema;
using System.Text.RegularExpressions;
using VO3.BusinessObjects.Properties;


namespace VO3.BusinessObjects.Otthymo.Route
{
    /// <summary>
    /// Serialized as "Channel2" and drawn as a polyline.
    /// </summary>
    [DataContract(Name = "Channel2")]
    [ShapeType(ShapeTypes.Polylines)]
    public class MuskingumCunge : RouteChannel
    {
      #region Fields
        /// <summary>
        /// Beta starts at 1.67, which is the upper end of its allowed range.
        /// </summary>
        [DataMember]
        private decimal _beta = (decimal)1.67;
        #endregion

        #region Properties

        [Category("Parameter")]
        [DisplayName("BETA")]
        [Description("Beta for MC Channel.")]
        [PropertyOrder(15)]
        [NumberRange(1, 1.67, 2)]
        [ShowInAttributeTable]
        public decimal Beta
        {
            get { return _beta; }
            set
            {
                // Uses the two-argument SetModified overload, which is passed no property name.
                SetModified(_beta, value);
                _beta = value;
                OnPropertyChanged("Beta");
            }
        }

        /// <summary>
        /// Hidden from the grid, but the value is still held by the base class.
        /// </summary>
        [Browsable(false)]
        public override decimal FpLgth
        {
            get { return base.FpLgth; }
            set { base.FpLgth = value; }
        }

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Adds no checks of its own; it only trims the base errors and sets ErrorFlag from them.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                var result = string.Empty;
                result += base[columnName];

                result = result.TrimEnd();
                ErrorFlag = !string.IsNullOrEmpty(result);
                return result;
            }
        }

        #endregion

        /// <summary>
        /// Layout: 1, NHYD, 2, DT, ChLgth, ChSlope, FpSlope, Vsn, Beta, segment count, the segment
        /// pairs, then 40 cross-section values. For example, 2 segments and 3 points give 10 + 4 +
        /// 40 = 54 floats.
        /// </summary>
        public override float[] GenerateParameters()
        {
            var paraList=new List<float>();
            paraList.Add(1);
            paraList.Add(Convert.ToInt32(NHYD));
            paraList.Add(2);
            paraList.Add(DT);

            paraList.Add( (float)ChLgth);
            paraList.Add( (float)ChSlope);
            paraList.Add( (float)FpSlope);
            paraList.Add((float)Vsn);
            paraList.Add((float)Beta);

            // At most six roughness segments are written, and any extra rows in the table are
            // dropped.
            var segmentCount = Math.Min(6, RoughnessSegmentTable.Count);

            paraList.Add(segmentCount);

            for (int i = 0; i < segmentCount; i++)
            {
                var seg = RoughnessSegmentTable[i];
                paraList.Add(Convert.ToSingle(seg.Rough));
                paraList.Add(Convert.ToSingle(seg.SegmentDistance));
            }

            // Writes up to the first 20 cross-section points as distance then elevation.
            for(int i=0;i < Math.Min(20, DistanceElevationTable.Count);i++)
            {
                var dis = DistanceElevationTable[i];
                paraList.Add(Convert.ToSingle(dis.Distance));
                paraList.Add(Convert.ToSingle(dis.Elevation));

            }

            // Pads with zero pairs up to 20 points, so the cross-section block is always 40 floats
            // long.
            for (int i = Math.Min(20, DistanceElevationTable.Count); i < 20; i++)
            {
                paraList.Add(0);
                paraList.Add(0);
            }

            return paraList.ToArray();
        }

        #region Migration-Import

        /// <summary>
        /// The segment count from the text is used as it stands, with no cap of 6 on import.
        /// </summary>
        public override void PopulateProperties(string parameter, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks)
        {
            int inputId, outputId,segmentCount;
            // Start of the data after the header. It stays at 10 if there are no segments.
            int index = 10; // parameter index
            var count = 0;
            try
            {
                // Signed values, so the negative roughness that marks the main channel is kept.
                var r = new Regex(@"-?[0-9]+\.?[0-9]+|-?\.?[0-9]+");
                // Tokens 0 to 9 are input id, NHYD, output id, DT, ChLgth, ChSlope, FpSlope, Vsn,
                // Beta and segment count.
                var matches = r.Matches(parameter);
                inputId = ParseInt32(matches[0].Value);
                NHYD = matches[1].Value;
                outputId = ParseInt32(matches[2].Value);
                DT = ParseInt32(matches[3].Value);

                ChLgth = Convert.ToDecimal(matches[4].Value);
                ChSlope = Convert.ToDecimal(matches[5].Value);
                FpSlope = Convert.ToDecimal(matches[6].Value);
                Vsn = Convert.ToDecimal(matches[7].Value);

                Beta = Convert.ToDecimal(matches[8].Value);
                segmentCount = ParseInt32(matches[9].Value);

                // Both tables are cleared first, so importing replaces the old rows instead of
                // adding to them.
                RoughnessSegmentTable.Clear();
                DistanceElevationTable.Clear();

                // Segment i takes tokens 10+2i and 11+2i. For example, a count of 2 reads tokens
                // 10 to 13.
                for (int i = 0; i < segmentCount; i++)
                {
                    var se = new RoughnessSegment();
                    se.Rough = Convert.ToDecimal(matches[i * 2 + 10].Value);
                    se.SegmentDistance = Convert.ToDecimal(matches[i * 2 + 11].Value);
                    RoughnessSegmentTable.Add(se);
                    // Moves the start of the cross-section data past the last segment pair. With 2
                    // segments it becomes 14.
                    index = i * 2 + 12;
                }

                // Reads every remaining pair as a cross-section point with no cap of 20; an odd
                // leftover token throws when the elevation is read and is passed on to the importer.
                while (count * 2 + index < matches.Count)
                {
                    var dis = new DistanceElevation();
                    dis.Distance = Convert.ToDecimal(matches[count * 2 + index].Value);
                    dis.Elevation = Convert.ToDecimal(matches[count * 2 + index + 1].Value);
                    DistanceElevationTable.Add(dis);
                    count++;
                }
                // Links this glyph downstream to the output id, then registers it under the input
                // id for the block upstream of it.
                ConnectGlyphBlocks(glyphIdBlocks, outputId);
                glyphIdBlocks[inputId] = new Tuple<Glyph, int>(this, -1);
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
                // Unlike ShiftHyd, the error is logged and then rethrown, so the caller sees the
                // failed import.
                throw;
            }
        }


        #endregion

    }
}
