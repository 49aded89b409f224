// Stands in for GraphSharp's layout algorithm factory and algorithm interface (namespace
// GraphSharp.Algorithms.Layout): the layout itself is computed by the GraphShape package (the
// continued Graph#), whose Sugiyama algorithm is the former EfficientSugiyama.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GraphSharp.Algorithms.Layout.Simple.Hierarchical;
using QuikGraph;
using Shape = GraphShape.Algorithms.Layout;

namespace GraphSharp.Algorithms.Layout
{
    /// <summary>
    /// Declares no members here, whereas GraphSharp's ILayoutParameters extends ICloneable and
    /// INotifyPropertyChanged.
    /// </summary>
    public interface ILayoutParameters
    {
    }

    public interface ILayoutAlgorithm<TVertex, TEdge, TGraph>
        where TEdge : IEdge<TVertex>
        where TGraph : IBidirectionalGraph<TVertex, TEdge>
    {
        /// <summary>Lays out the graph; afterwards VertexPositions holds each vertex's centre.</summary>
        void Compute();

        IDictionary<TVertex, Point> VertexPositions { get; }
    }

    public class StandardLayoutAlgorithmFactory<TVertex, TEdge, TGraph>
        where TVertex : class
        where TEdge : IEdge<TVertex>
        where TGraph : IBidirectionalGraph<TVertex, TEdge>
    {
        public ILayoutAlgorithm<TVertex, TEdge, TGraph> CreateAlgorithm(string newAlgorithmType, LayoutContext<TVertex, TEdge, TGraph> context, ILayoutParameters parameters)
        {
            // Only "EfficientSugiyama" is built here, and LayoutContext.Mode is never read; any
            // other name throws NotSupportedException, whereas GraphSharp's factory also builds
            // algorithms such as "Circular", "Tree" and "FR".
            if (newAlgorithmType != "EfficientSugiyama")
            {
                throw new NotSupportedException(newAlgorithmType);
            }
            var sugiyama = parameters as EfficientSugiyamaLayoutParameters ?? new EfficientSugiyamaLayoutParameters();
            var shapeParameters = new Shape.SugiyamaLayoutParameters
            {
                MinimizeEdgeLength = sugiyama.MinimizeEdgeLength,
                WidthPerHeight = sugiyama.WidthPerHeight,
                LayerGap = sugiyama.LayerDistance,
                EdgeRouting = sugiyama.EdgeRouting == SugiyamaEdgeRoutings.Orthogonal
                    ? Shape.SugiyamaEdgeRouting.Orthogonal
                    : Shape.SugiyamaEdgeRouting.Traditional
            };
            return new SugiyamaAlgorithm(context, shapeParameters);
        }

        private class SugiyamaAlgorithm : ILayoutAlgorithm<TVertex, TEdge, TGraph>
        {
            private readonly LayoutContext<TVertex, TEdge, TGraph> _context;
            private readonly Shape.SugiyamaLayoutParameters _parameters;

            public SugiyamaAlgorithm(LayoutContext<TVertex, TEdge, TGraph> context, Shape.SugiyamaLayoutParameters parameters)
            {
                _context = context;
                _parameters = parameters;
                VertexPositions = new Dictionary<TVertex, Point>();
            }

            public IDictionary<TVertex, Point> VertexPositions { get; private set; }

            public void Compute()
            {
                var positions = _context.Positions.ToDictionary(p => p.Key, p => new GraphShape.Point(p.Value.X, p.Value.Y));
                var sizes = _context.Sizes.ToDictionary(s => s.Key, s => new GraphShape.Size(s.Value.Width, s.Value.Height));
                var algorithm = new Shape.SugiyamaLayoutAlgorithm<TVertex, TEdge, TGraph>(_context.Graph, positions, sizes, _parameters);
                algorithm.Compute();
                VertexPositions.Clear();
                foreach (var vp in algorithm.VerticesPositions)
                {
                    VertexPositions[vp.Key] = new Point(vp.Value.X, vp.Value.Y);
                }
            }
        }
    }
}
