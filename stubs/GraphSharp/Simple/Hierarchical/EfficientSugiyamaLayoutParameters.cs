// Stands in for GraphSharp's EfficientSugiyama layout parameters (namespace
// GraphSharp.Algorithms.Layout.Simple.Hierarchical); the factory hands them on to GraphShape.
namespace GraphSharp.Algorithms.Layout.Simple.Hierarchical
{
    public enum SugiyamaEdgeRoutings
    {
        Traditional,
        Orthogonal
    }

    public class EfficientSugiyamaLayoutParameters : ILayoutParameters
    {
        public EfficientSugiyamaLayoutParameters()
        {
            LayerDistance = 15;
            WidthPerHeight = 1;
            EdgeRouting = SugiyamaEdgeRoutings.Traditional;
        }

        /// <summary>Gap between two layers.</summary>
        public double LayerDistance { get; set; }

        /// <summary>Width of the layout relative to its height.</summary>
        public double WidthPerHeight { get; set; }

        public bool MinimizeEdgeLength { get; set; }

        public SugiyamaEdgeRoutings EdgeRouting { get; set; }
    }
}
