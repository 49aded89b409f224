/*
 * Pairs a land use, held only by its id, with the percentage of area it covers. The LandUse
 * property searches the active SWMM scenario for that id on every read and returns null when
 * nothing matches. Area is limited to the range 0 to 100 in the property grid.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using VALRENO.Common.Metadata;
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class LandUseAssignment : VALRENOObject
    {
        private double _percentArea;

        private Guid _landUseId;

        [DataMember]
        [Browsable(false)]
        public Guid LandUseId
        {
            get { return _landUseId; }
            set { _landUseId = value; }
        }

        [DisplayName("Land Use")]
        [ReadOnly(true)]
        [PropertyOrder(1)]
        public Quality.LandUse LandUse
        {
            // No reference is cached, so each read follows the current land use list of the active
            // scenario.
            get { return (Scenario.ActiveScenario as ScenarioSWMM).LandUses.Where(item => item.Id == _landUseId).FirstOrDefault(); }
        }

        [DataMember]
        [DisplayName("% of Area")]
        [NumberRange(0, 100, 0)]
        [PropertyOrder(2)]
        public double Area
        {
            get { return _percentArea; }
            set
            {
                SetModified(this, "Area", _percentArea, value);
                _percentArea = value;
                OnPropertyChanged("Area");
            }
        }

        /// <summary>
        /// Only the id of landUse is kept, so landUse must be non-null; the area is stored without
        /// a modified mark or change notification.
        /// </summary>
        public LandUseAssignment(Quality.LandUse landUse, double area)
        {
            _landUseId = landUse.Id;
            _percentArea = area;
        }
    }
}
