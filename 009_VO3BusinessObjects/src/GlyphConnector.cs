using System.Windows.Media;
using VALRENO.Common;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.GIS.Layer;

namespace VO3.BusinessObjects
{
    public class GlyphConnector : Connector
    {
        private Scenario _scenario;
        private ConnectorType _connectoryType;

        public Scenario Scenario { get { return _scenario; } }
        public ConnectorType ConnectorType { get { return _connectoryType; } }

        /// <summary>
        /// The brush the schematic draws the link with: the colour its parent glyph gives the link to
        /// its child (a DuHyd's minor outlet red, a LID's underdrain orange...).
        /// </summary>
        public Brush ColorBrush { get { return StaticColorBrush.GetColorBrush(((Glyph)ParentGlyph).GetLinkColor(ChildGlyph)); } }

        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                // Unchanged values return early so the map is not asked to refresh selection
                // needlessly.
                if (IsSelected == value) {
                    return;
                }

                base.IsSelected = value;

                // Connectors without a scenario are not mirrored on the GIS map.
                if (_scenario != null) {
                    _scenario.GISMap.UpdateFeatureSelection(this);
                }
            }
        }

        public GlyphConnector(Scenario scenario, IVisualObject parentGlyph, IVisualObject childGlyph, ConnectorType connectorType)
            : base(parentGlyph, childGlyph)
        {
            _scenario = scenario;
            _connectoryType = connectorType;
        }
    }
}
