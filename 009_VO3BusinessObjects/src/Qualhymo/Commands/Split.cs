/*
 * Models a flow split in which one parent feeds up to two child outflows, a major and a minor,
 * with a curve that pairs arriving flow with diverted flow. The two outflows sit in the first two
 * entries of ChildGlyphs, and MajorFirst records which of them is the major one. MajorFlowGlyph
 * and MinorFlowGlyph pick their child by that flag, and the add, delete and MinorFlow setter paths
 * reset it so each outflow keeps its role. GenerateParameters writes NHYD, both outflow ids and
 * the curve as one flat list, and PopulateProperties reads the same layout back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using VALRENO.Common;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Schema;

namespace VO3.BusinessObjects.Qualhymo.Commands
{
    [DataContract]
    [GlyphGroup(GlyphGroupType.Operations)]
    public class Split : Glyph
    {
        [DataMember]
        private ObservableCollection<SplitFlow> _flow;
        [DataMember]
        private bool _majorFirst = true;

        [Browsable(false)]
        public bool MajorFirst
        {
            get
            {
                return _majorFirst;
            }
            set
            {
                // Changing the flag changes which child each flow property reports, so both are
                // announced even though neither string is set here.
                _majorFirst = value;
                OnPropertyChanged("MajorFlow");
                OnPropertyChanged("MinorFlow");
            }
        }

        [Browsable(false)]
        [IgnoreDataMember]
        public virtual string MajorFlow
        {
            get { return MajorFlowGlyph == null ? null : MajorFlowGlyph.NHYD; }
            set { this.ConnectGlyphChildViaProperty<Glyph>(MajorFlowGlyph, value, "MajorFlow"); }
        }

        [Browsable(false)]
        public Glyph MajorFlowGlyph
        {
            get
            {
                Glyph g = null;
                // Returns null when the chosen index doesn't exist yet. For example, with
                // MajorFirst false and one child, there is no major flow and that child is the
                // minor one.
                if (MajorFirst && ChildGlyphs.Count > 0)
                {
                    g = ChildGlyphs[0];
                }
                else if (!MajorFirst && ChildGlyphs.Count > 1)
                {
                    g = ChildGlyphs[1];
                }
                return g;
            }
        }

        [Browsable(false)]
        [IgnoreDataMember]
        public virtual string MinorFlow
        {
            get { return MinorFlowGlyph == null ? null : MinorFlowGlyph.NHYD; }
            set
            {
                // The major child is captured before reconnecting, so that afterwards MajorFirst
                // is true exactly when that child sits at index 0 and the major keeps its role
                // whatever order the connection leaves.
                var oldMajorFlow = MajorFlowGlyph;
                this.ConnectGlyphChildViaProperty<Glyph>(MinorFlowGlyph, value, "MinorFlow");
                MajorFirst = oldMajorFlow == ChildGlyphs.FirstOrDefault();
            }
        }

        [Browsable(false)]
        public Glyph MinorFlowGlyph
        {
            get
            {
                Glyph g = null;
                // This is the mirror of MajorFlowGlyph: index 1 when MajorFirst is true and index
                // 0 otherwise, or null when that index is missing.
                if (MajorFirst && ChildGlyphs.Count > 1)
                {
                    g = ChildGlyphs[1];
                }
                else if (!MajorFirst && ChildGlyphs.Count > 0)
                {
                    g = ChildGlyphs[0];
                }
                return g;
            }
        }

        [Category("Parameter")]
        [Description("Major and Minor Flows")]
        [DisplayName("FLOW")]
        [RefreshProperties(RefreshProperties.All)]
        [SwitchFlowEditor]
        public bool Flows
        {
            // The property holds no state; the getter always returns false and the setter discards
            // the value, so only its attributes give it a role.
            get { return false; }
            set { }
        }

        [Category("Parameter")]
        [DisplayName("QQ")]
        [Description("Flow split curve")]
        [CollectionEditor("Flow Arriving vs Diverted Editor")]
        public ObservableCollection<SplitFlow> Flow
        {
            get
            {
                // A new split gets a two-point default curve, (0, 0) and (100, 25).
                if (_flow == null)
                {
                    _flow = new ObservableCollection<SplitFlow>();
                    _flow.Add(new SplitFlow()
                    {
                        Arriving = 0,
                        Diverted = 0
                    });
                    _flow.Add(new SplitFlow()
                    {
                        Arriving = 100m,
                        Diverted = 25m
                    });
                }
                return _flow;
            }
            set
            {
                SetModified(_flow, value);
                _flow = value;
            }
        }

        public Split()
        {
            
        }

        protected override void AddChildGlyph(Glyph childGlyph, Glyph originalGlyph)
        {
            // The originalGlyph argument is not passed on; the base method gets null. A new child
            // can fill an index that was empty, so both flow names are announced.
            base.AddChildGlyph(childGlyph, null);
            OnPropertyChanged("MajorFlow");
            OnPropertyChanged("MinorFlow");
        }

        protected override void DeleteChildGlyph(Glyph childGlyph)
        {
            // Example: children [A, B] with A major. Deleting A leaves [B], the old minor B is now
            // first, so MajorFirst becomes false and B stays minor with no major. Deleting B
            // instead leaves [A], and MajorFirst becomes true, so A stays major.
            var oldMinorFlow = MinorFlowGlyph;
            base.DeleteChildGlyph(childGlyph);
            MajorFirst = oldMinorFlow == null || (oldMinorFlow != ChildGlyphs.FirstOrDefault());
        }

        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            // Links are accepted only while fewer than two children exist, which caps the split at
            // one major and one minor outflow.
            return ChildGlyphs.Count < 2;
        }

        public override Color GetLinkColor(IVisualObject childGlyph)
        {
            if (childGlyph == MinorFlowGlyph)
            {
                return Colors.Red;
            }
            else
            {
                return Colors.Black;
            }
        }

        public override float[] GenerateParameters()
        {
            // Both buffers are cleared first so repeated calls don't pile up values.
            Parameters.Clear();
            Builder.Clear();
            ProcessProperty(GetPropertyName(() => NHYD));
            // A missing outflow is written as 0, and each id is written twice, first under IDOUT
            // and then under NAMED; PopulateProperties skips the second copy. NHYD must parse as
            // an integer, or Convert.ToInt32 throws.
            ProcessProperty("IDOUT A", MajorFlowGlyph == null ? 0 : Convert.ToInt32(MajorFlowGlyph.NHYD));
            ProcessProperty("NAMED", MajorFlowGlyph == null ? 0 : Convert.ToInt32(MajorFlowGlyph.NHYD));
            ProcessProperty("IDOUT B", MinorFlowGlyph == null ? 0 : Convert.ToInt32(MinorFlowGlyph.NHYD));
            ProcessProperty("NAMED", MinorFlowGlyph == null ? 0 : Convert.ToInt32(MinorFlowGlyph.NHYD));
            ProcessProperty("POINTS ON FLOW SPLIT CURVE", Flow.Count);
            ProcessProperty(GetPropertyName(() => Flow));
            return Parameters.ToArray();
        }

        public override void PopulateProperties(List<decimal> parameters, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks, bool hasRainfall, bool hasTemperature)
        {
            // Example layout: [12, 15, 15, 16, 16, 2, 0, 0, 100, 25] gives NHYD 12, major id 15,
            // minor id 16 and two points, (0, 0) and (100, 25).
            int idx = 0;
            try
            {
                int id;

                // NHYD
                id = Convert.ToInt32(parameters[idx++]);
                ConnectGlyphBlocks(glyphIdBlocks, id);
                // If the id is already taken, the lowest number that makes it unique is appended.
                // For example, id 12 with "12" present becomes "121", and with no match it stays "12".
                NHYD = UniqueImportedNHYD(id.ToString());

                // Major Flow
                id = Convert.ToInt32(parameters[idx++]);
                // The slots 0 and 1 match the child indexes that MajorFlowGlyph and MinorFlowGlyph
                // read while MajorFirst is true.
                InsertIntoGlyphIdBlocks(glyphIdBlocks, id, 0);

                //IDOUT ? 
                idx++;

                // Minor Flow
                id = Convert.ToInt32(parameters[idx++]);
                InsertIntoGlyphIdBlocks(glyphIdBlocks, id, 1);

                //DRAINS ?
                idx++;

                // Points of Flow
                Flow.Clear();
                // Flow is emptied before the count is read, so a failure below leaves it empty or
                // partly filled. Each point takes two values, arriving then diverted.
                int pointCount = Convert.ToInt32(parameters[idx++]);
                for (int ix = 0; ix < pointCount; ix++)
                {
                    Flow.Add(new SplitFlow()
                    {
                        Arriving = parameters[idx++],
                        Diverted = parameters[idx++]
                    });
                }
            }
            catch (Exception ex)
            {
                // The exception is logged at debug level and rethrown with its stack trace
                // unchanged.
                ThirdParty.Logger.Logger.Log.Debug(ex);
                throw;
            }
        }

        public override string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                result += base[columnName];

                #region Validate user inputs here:
                // The parent check runs for a whole-object query (null or empty name) or for
                // ParentGlyphs alone.
                if (String.IsNullOrEmpty(columnName) || columnName == "ParentGlyphs")
                {
                    // Madatory inputs
                    if (ParentGlyphs.Count < 1)
                        result += BusinessObjects.Properties.Resources.HYDROGRAPH_E_SOURCEREQURIED + Environment.NewLine;
                }
                #endregion

                // Trimming removes the trailing newline, so the error flag is set only when some
                // message text remains.
                result = result.TrimEnd();
                ErrorFlag = !String.IsNullOrEmpty(result);
                return result;
            }
        }
    }
}
