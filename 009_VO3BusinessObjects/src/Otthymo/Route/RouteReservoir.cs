/*
 * Models a reservoir routing element driven by a discharge-storage rating curve, which can feed an
 * outflow glyph and, when overflow is simulated, a second overflow glyph. MajorFirst decides which
 * position in ChildGlyphs counts as outflow. The add, delete and MinorFlow overrides reset
 * MajorFirst or refresh the outflow and overflow labels as children are added, removed or
 * relinked. Validation requires a non-empty curve whose discharge never falls as storage rises.
 * GenerateParameters and PopulateProperties write and read the curve as a flat number record, and
 * two converters copy the element into a continuous-model reservoir and a QUALHYMO pond.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.Interfaces;
using System.ComponentModel;
using System.Collections.ObjectModel;
using VO3.BusinessObjects.Schema;
using VALRENO;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Text.RegularExpressions;
using VO3.BusinessObjects.CustomEditors;
using GIS.BusinessObjects.Attributes;
using System.Linq.Expressions;
using System.Windows;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.Otthymo.Route
{
    [DataContract(Name = "Reservoir")]
    public class RouteReservoir : Route, IRemovalEfficiency
    {
        /// <summary>
        /// Filled lazily with a default curve by the DischargeStorage getter, so reads through the
        /// property never return null.
        /// </summary>
        [DataMember]
        ObservableCollection<DischargeStorage> _dischargeStorage;

        [DataMember]
        bool _overflow = false;

        /// <summary>
        /// Exposed in inverted form as MajorFirst; the default false means the first child is the
        /// outflow.
        /// </summary>
        [DataMember]
        bool _overflowFirst;

        [DataMember]
        double _tssEfficiency = 75;

        [DataMember]
        double _phosphorousEfficiency = 60;

        [Category("Parameter")]
        [DisplayName("Overflow ?")]
        [Description("If overflow will be simulated when rating curve is exceeded. ")]
        [PropertyOrder(21)]
        public bool SimulateOverflow
        {
            get
            {
                return _overflow;
            }
            set
            {
                SetModified(this, "SimulateOverflow", _overflow, value);
                _overflow = value;

                // The check runs after the flag is stored: turning overflow off while two children
                // are linked shows a message and sets the flag back on through this same setter,
                // where the check no longer fires.
                ValidateRouteReservoirConnections();

                OnPropertyChanged("MinorFlow");
                OnPropertyChanged("MajorFlow");
            }
        }

        public void ValidateRouteReservoirConnections()
        {
            // More than one child is accepted only while overflow is on, which matches the limit
            // applied in ValidateChildLink.
            if (ChildGlyphs.Count > 1 && !_overflow)
            {
                MessageBox.Show(Properties.Resources.ROUTERESERVOIR_SIMULATEDOVERFLOW_ERROR, Properties.Resources.ROUTERESERVOIR, MessageBoxButton.OK, MessageBoxImage.Hand);
                
                SimulateOverflow = true;
            }
        }

        [Category("Parameter")]
        [DisplayName("Rating Curve")]
        [Description("Discharge-Storage Table")]
        [MergableProperty(true)]
        [PropertyOrder(20)]
        [VO3.BusinessObjects.CustomEditors.CollectionEditor("Discharge Storage Editor",
            MaxRows = 20,
        DisplayChart =  true, ChartTitle="Route Reservoir", ChartXAxis = "Storage", ChartYAxis = "Discharge",
        SortedColumnName = "Storage")]
        public virtual ObservableCollection<DischargeStorage> DischargeStorage
        {
            get
            {
                // A missing curve becomes four rows, with discharge rising from 0 to 1.54 as
                // storage rises from 0 to 3.
                if (_dischargeStorage == null)
                {
                    _dischargeStorage = new ObservableCollection<DischargeStorage>();

                    _dischargeStorage.Add(new DischargeStorage() { Discharge = 0.000M, Storage = 0.0000M });
                    _dischargeStorage.Add(new DischargeStorage() { Discharge = 0.500M, Storage = 0.0050M });
                    _dischargeStorage.Add(new DischargeStorage() { Discharge = 1.530M, Storage = 0.0100M });
                    _dischargeStorage.Add(new DischargeStorage() { Discharge = 1.540M, Storage = 3.0000M });
                }

                return _dischargeStorage;
            }
            set
            {
                SetModified(_dischargeStorage, value);
                _dischargeStorage = value;
                OnPropertyChanged("DischargeStorage");
            }
        }

        [Category("Parameter")]
        [Description("Outflow and Overflow")]
        [DisplayName("FLOW")]
        [SwitchFlowEditor]
        [PropertyOrder(20)]
        [Browsable(false)]
        public bool Flow
        {
            get
            {
                return false;
            }
            set
            {

            }
        }
        [Browsable(false)]
        public bool MajorFirst
        {
            get
            {
                return !this._overflowFirst;
            }
            set
            {
                this._overflowFirst = !value;
                OnPropertyChanged("MajorFlow");
                OnPropertyChanged("MinorFlow");
            }
        }

        [Browsable(false)]
        [IgnoreDataMember]
        public virtual string MajorFlow
        {
            get
            {
                if (MajorFlowGlyph == null)
                    return null;
                else
                    return MajorFlowGlyph.NHYD;
            }
            set
            {                
                ConnectGlyphChildViaProperty<Glyph>(MajorFlowGlyph, value, "MajorFlow");               
            }
        }

        [Browsable(false)]
        public Glyph MajorFlowGlyph
        {
            get
            {
                Glyph glyph = null;

                if (this.MajorFirst && ChildGlyphs.Count > 0)
                {
                    glyph = ChildGlyphs[0];
                }
                else if (!this.MajorFirst && ChildGlyphs.Count > 1)
                {
                    glyph = ChildGlyphs[1];
                }

                return glyph;
            }
        }

        [Browsable(false)]
        [IgnoreDataMember]
        public virtual string MinorFlow
        {
            get
            {
                if (MinorFlowGlyph == null)
                    return null;
                else
                    return MinorFlowGlyph.NHYD;
            }
            set
            {
                // The outflow glyph is captured before relinking so that MajorFirst can then be
                // set to keep that same glyph as outflow, wherever it now sits in ChildGlyphs.
                var oldMajorGlyph = MajorFlowGlyph;
                ConnectGlyphChildViaProperty<Glyph>(MinorFlowGlyph, value, "MinorFlow");
                MajorFirst = (oldMajorGlyph == ChildGlyphs.FirstOrDefault());
            }
        }

        [Browsable(false)]
        public Glyph MinorFlowGlyph
        {
            get
            {
                Glyph glyph = null;

                if (this.MajorFirst && ChildGlyphs.Count > 1)
                {
                    glyph = ChildGlyphs[1];
                }
                else if (!this.MajorFirst && ChildGlyphs.Count > 0)
                {
                    glyph = ChildGlyphs[0];
                }

                return glyph;
            }
        }

        [Browsable(false)]
        public List<Glyph> ChildGlyphOrder { get; set; }


        [Browsable(false)]
        public string EditorSwitchToolTip { get { return "Switch outflow and overflow"; } }

        [Browsable(false)]
        public string EditorMajorLabel { get { return "Outflow:"; } }

        [Browsable(false)]
        public string EditorMajorToolTip { get { return "HydroGraph Number of Outflow"; } }

        [Browsable(false)]
        public string EditorMinorLabel { get { return "Overflow:"; } }

        [Browsable(false)]
        public string EditorMinorToolTip { get { return "HydroGraph Number of Overflow"; } }



        [Category("Water Quality Removal Efficiency")]
        [DisplayName("TSS (%)")]
        [Description("IF TSS Removal Efficiency value zero then TSS Removal Efficiency not calculated")]
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [PropertyOrder(22)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public virtual double TSSRemovalEfficiency
        {
            get
            {
                return _tssEfficiency;
            }
            set
            {
                if (_tssEfficiency == value)
                    return;

                SetModified(this, "TSSRemovalEfficiency", _tssEfficiency, value);
                _tssEfficiency = value;
                OnPropertyChanged("TSSRemovalEfficiency");
            }
        }

        [Category("Water Quality Removal Efficiency")]
        [DisplayName("TP (%)")]
        [Description("IF Phosphorous Removal Efficiency value zero then Phosphorous Removal Efficiency not calculated")]
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [PropertyOrder(23)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public virtual double TPRemovalEfficiency
        {
            get
            {
                return _phosphorousEfficiency;
            }
            set
            {
                if (_phosphorousEfficiency == value)
                    return;

                SetModified(this, "TPRemovalEfficiency", _phosphorousEfficiency, value);
                _phosphorousEfficiency = value;
                OnPropertyChanged("TPRemovalEfficiency");
            }
        }

        public RouteReservoir()
            : base()
        {

        }

        /// <summary>
        /// Both labels are refreshed after the base adds the link, because the new child may fill
        /// the outflow or the overflow position.
        /// </summary>
        protected override void AddChildGlyph(Glyph childGlyph, Glyph originalGlyph)
        {
            base.AddChildGlyph(childGlyph, originalGlyph);

            OnPropertyChanged("MajorFlow");
            OnPropertyChanged("MinorFlow");
        }

        protected override void DeleteChildGlyph(Glyph childGlyph)
        {
            // Example: with [A, B] and MajorFirst true, deleting A leaves the old overflow B
            // first, so MajorFirst becomes false and B stays the overflow while the outflow is
            // empty.
            var oldMinorFlowGlynh = MinorFlowGlyph;

            base.DeleteChildGlyph(childGlyph);

            // update property if major glyph is set to a glyph other than the first one in the child list
            MajorFirst = !(oldMinorFlowGlynh != null && oldMinorFlowGlynh == ChildGlyphs.FirstOrDefault());
        }

        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            // Links are capped at two children with overflow and one without; the childGlyph
            // argument itself is not inspected.
            if (this.SimulateOverflow && ChildGlyphs.Count < 2)   //1 child for Flow 1 Child for Overflow
                return true;
            else if (ChildGlyphs.Count < 1)
                return true;
            else
                return false;

        }

        public override Color GetLinkColor(VALRENO.Common.IVisualObject childGlyph)
        {
            // Only the link to the overflow glyph is drawn red; every other link is black.
            if (childGlyph == this.MinorFlowGlyph)
                return Colors.Red;
            else
                return Colors.Black;
        }

        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            Dictionary<string, bool> properties = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();
            // The plain outlet field is shown without overflow, and the Flow switch editor is
            // shown with overflow.
            properties.Add(GetPropertyName(() => Outlet), !SimulateOverflow);
            properties.Add(GetPropertyName(() => Flow), SimulateOverflow);

            return properties;
        }

        public override string this[string columnName]
        {
            get
            {
                string error = string.Empty;
                error += base[columnName];

                // The curve must have rows, and sorted by storage its discharge must not decrease;
                // only the first drop is reported.
                if (string.IsNullOrEmpty(columnName) || columnName == "DischargeStorage")
                {
                    if (DischargeStorage.Count == 0)
                        error += Properties.Resources.ROUTERESERVOIR_E_DISCHARGESTORAGE + Environment.NewLine;

                    if (DischargeStorage.Count > 0)
                    {
                        // E.g. rows (0, 0), (0.5, 0.005) and (0.4, 0.01) report discharge 0.4 at
                        // storage 0.01.
                        var sortedDischargeStorage = DischargeStorage.OrderBy(ds => ds.Storage);

                        decimal previousDischarge = sortedDischargeStorage.First().Discharge;
                        foreach (DischargeStorage ds in sortedDischargeStorage)
                        {
                            if (ds.Discharge < previousDischarge)
                            {
                                error += String.Format(Properties.Resources.ROUTERESERVOIR_E_DISCHARGESTORAGE_DISCHARGE, ds.Discharge, ds.Storage) + Environment.NewLine;
                                break;
                            }

                            previousDischarge = ds.Discharge;
                        }
                    }
                }

                error = error.TrimEnd();
                ErrorFlag = !String.IsNullOrEmpty(error) ? true : false;
                return error;
            }
        }

        public override float[] GenerateParameters()
        {
            List<float> parameters = new List<float>();

            // Layout: literal 1, NHYD, literal 2, DT, TSS and TP percentages, then discharge and
            // storage pairs sorted by storage; the default curve gives 6 + 8 + 1 = 15 values.
            parameters.Add(1);
            parameters.Add(Convert.ToInt32(NHYD));
            parameters.Add(2);
            parameters.Add(DT);

            parameters.Add((float)TSSRemovalEfficiency);
            parameters.Add((float)TPRemovalEfficiency);

            foreach (DischargeStorage ds in DischargeStorage.OrderBy(ds => ds.Storage))
            {
                parameters.Add(Convert.ToSingle(ds.Discharge));
                parameters.Add(Convert.ToSingle(ds.Storage));
            }

            // A -1 closes the variable-length pair list; PopulateProperties strips it before
            // parsing.
            parameters.Add(-1);

            return parameters.ToArray();
        }

        public override Glyph ToContinuousOTTHYMO()
        {
            COtthymo.Route.RouteReservoir cRouteReservoir = new VO3.BusinessObjects.COtthymo.Route.RouteReservoir();

            this.CopyBasicInformation(cRouteReservoir);

            cRouteReservoir.DischargeStorage = new ObservableCollection<DischargeStorage>();

            // New row objects are built, so the continuous reservoir does not share
            // DischargeStorage entries with this one.
            foreach (DischargeStorage discharge in DischargeStorage)
            {
                cRouteReservoir.DischargeStorage.Add(new DischargeStorage { Storage = discharge.Storage, Discharge = discharge.Discharge });
            }

            return cRouteReservoir;
        }

        public override Glyph ToQUALHYMO()
        {
            VO3.BusinessObjects.Qualhymo.Commands.Pond q2Pond = new VO3.BusinessObjects.Qualhymo.Commands.Pond();

            this.CopyBasicInformation(q2Pond);

            // DT is divided by 60 and rounded to three places, so DT 5 gives 0.083.
            q2Pond.RTINC = Math.Round(Convert.ToDecimal(DT) / 60M, 3);
            q2Pond.IFQBY = PondDryWeatherFlow.ThroughPond;
            q2Pond.OperatedFlowISIG = VO3.BusinessObjects.Qualhymo.CalulcationType.UserDefined;

            q2Pond.OperatedFlowSQ2 = new ObservableCollection<StageFlow>();
            // Uses synthetic stages 100, 101, … assigned in ascending storage order.
            List<DischargeStorage> sortedDischargeStorage = this.DischargeStorage.OrderBy(ds => ds.Storage).ToList();
            for (int i = 0; i < this.DischargeStorage.Count; i++)
            {
                q2Pond.OperatedFlowSQ2.Add(new StageFlow() { Stage = (100 + i), Flow = sortedDischargeStorage[i].Discharge });
            }

            q2Pond.OverFlowISIG = VO3.BusinessObjects.Qualhymo.CalulcationType.UserDefined;
            q2Pond.PondRatingType = VO3.BusinessObjects.Qualhymo.CalulcationType.UserDefined;

            q2Pond.PondRatingSV = new ObservableCollection<StageVolume>();
            for (int i = 0; i < this.DischargeStorage.Count; i++)
            {
                // Volumes are the storages scaled by 10000, e.g. storage 0.005 at stage 101
                // becomes 50, and each stage lines up with the flow row of the same index.
                q2Pond.PondRatingSV.Add(new StageVolume() { Stage = (100 + i), Volume = sortedDischargeStorage[i].Storage * 10000 });
            }

            q2Pond.SBEGIN = 100;
            // The spill stage is the last synthetic stage, which is 103 for the four-row default
            // curve.
            q2Pond.SPILL = 100 + q2Pond.OperatedFlowSQ2.Count - 1;

            return q2Pond;
        }

        public override void PopulateProperties(string parameter, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks)
        {
            int currentBlock;
            int connectingBlock;

            int i = 0;
            int j = 3;

            try
            {
                //Remove the trailing '-1'
                parameter = parameter.TrimEnd().TrimEnd("-1".ToCharArray());

                Regex re = new Regex("[0-9]+\\.?[0-9]+|\\.?[0-9]+");
                MatchCollection m = re.Matches(parameter);

                // The first three tokens are this glyph's block number, NHYD and the connecting
                // block number.
                currentBlock = ParseInt32(m[0].Value);
                NHYD = m[1].Value;
                connectingBlock = ParseInt32(m[2].Value);

                // An even token count means DT is present: '5 101 4 10 0 0 0.5 0.005' has 8
                // tokens, so DT is 10 and the pairs start at index 4; an odd count starts the
                // pairs at 3.
                if (m.Count % 2 == 0)
                    DT = ParseInt32(m[j++].Value);

                DischargeStorage.Clear();
                // The remaining token count is even in both cases, so each pass reads a complete
                // discharge and storage pair.
                while ((((i * 2) + j) < m.Count))
                {
                    DischargeStorage.Add(new DischargeStorage()
                    {
                        Discharge = Convert.ToDecimal(m[j + (i * 2)].Value),
                        Storage = Convert.ToDecimal(m[(j + 1) + (i * 2)].Value)
                    });
                    i++;
                }

                ConnectGlyphBlocks(glyphIdBlocks, connectingBlock);

                glyphIdBlocks[currentBlock] = new Tuple<Glyph, int>(this, -1);
            }
            catch (Exception e)
            {
                // Errors are only logged, not rethrown, so a malformed record leaves whatever
                // properties were set before the failure.
                Logger.Log.Debug(e);
            }
        }
    }
}
