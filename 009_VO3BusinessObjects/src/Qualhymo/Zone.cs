/*
 * Represents a polygon zone that refers to one rain gauge of its scenario by id and carries a
 * storm index. Only the gauge's id is serialized, and the RainGauge getter resolves it against
 * Scenario.RainGauges when read. A zone accepts only one parent, and that parent must be a
 * PollutantRates.
 */
using VO3.BusinessObjects.Interfaces;
using VALRENO.Common.Metadata;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Xml.Serialization;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.Qualhymo.Commands;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.CustomEditors;
using System.Windows.Shapes;
using System.Windows;

namespace VO3.BusinessObjects.Qualhymo
{
    [XmlRoot("VO3.BusinessObject.Glyph.Qualhymo.Zone")]
    [DataContract]
    [ShapeType(ShapeTypes.Polygons)]
    public class Zone : Glyph, IRainGauge
    {
        #region Private

        /// <summary>
        /// The persisted id, used to find the gauge again after loading.
        /// </summary>
        [DataMember]
        private Guid _rainGaugeId;
        /// <summary>
        /// Cache of the resolved gauge. It is not a DataMember, so it is null after deserialization
        /// until RainGauge is read.
        /// </summary>
        private RainGauge _rainGauge;
        [DataMember]
        private Int32 _stormIndex;

        #endregion

        #region Public

        [Category("Parameter")]
        [DisplayName("RAINGAUGE")]
        [Description("RainGauge")]
        [ComboBoxEdit("RainGauges", false, false, "", "")]
        [PropertyOrder(50)]
        [PropertyUnits(false)]
        public RainGauge RainGauge
        {
            get
            {
                if (Scenario != null)
                {
                    // Resolves again when the cache is empty, points at another id, or holds a
                    // gauge no longer in the scenario.
                    if (_rainGauge == null || _rainGauge.Id != _rainGaugeId || Scenario.RainGauges.IndexOf(_rainGauge) == -1)
                    {
                        _rainGauge = null;

                        foreach (var value in Scenario.RainGauges)
                        {
                            if (value.Id == _rainGaugeId)
                            {
                                // Assigning through the setter calls SetModified and
                                // OnPropertyChanged during a read. If several gauges share the id,
                                // the last one wins.
                                this.RainGauge = value;
                            }
                        }

                        if (_rainGauge == null && Scenario.RainGauges.Count > 0)
                        {
                            // If the stored id is not found, the first gauge is used. When the
                            // scenario has no rain gauges, null is returned.
                            this.RainGauge = Scenario.RainGauges[0];
                        }
                    }
                }

                // With no Scenario, the cached gauge is returned without any check.
                return _rainGauge;
            }
            set
            {
                // A null value changes nothing, but OnPropertyChanged is still called.
                if (value != null)
                {
                    SetModified(this, "RainGauge", _rainGauge, value);
                    _rainGauge = value;
                    _rainGaugeId = _rainGauge.Id;
                }

                OnPropertyChanged("RainGauge");
            }
        }


        [DisplayName("Storm Index")]
        [Description("The storm index of the storm to use with the raingauge group")]
        [Category("Parameter")]
        [PropertyOrder(4)]
        [ShowInAttributeTable("", "")]
        [NumberRange(1, 1000000, 0)]
        [Browsable(false)]
        public Int32 StormIndex
        {
            get
            {
                // An unset value of 0 reads as 1 and is stored without SetModified or a change
                // notification.
                if (_stormIndex == 0)
                {
                    _stormIndex = 1;
                }
                return _stormIndex;
            }
            set
            {
                // Assigning the current value returns early, so no modification is recorded.
                if (_stormIndex == value)
                {
                    return;
                }

                SetModified(this, "StormIndex", _stormIndex, value);
                _stormIndex = value;
                OnPropertyChanged("StormIndex");
            }
        }

        #endregion

        /// <summary>
        /// Accepts a PollutantRates only while no parent is linked.
        /// </summary>
        protected override bool ValidateParentLink(Glyph parentGlyph)
        {
            return (ParentGlyphs.Count == 0) && (parentGlyph is PollutantRates);
        }
    }
}
