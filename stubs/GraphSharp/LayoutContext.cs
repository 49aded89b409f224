// Stands in for GraphSharp's layout context (namespace GraphSharp.Algorithms.Layout): the graph to
// lay out with the start positions and sizes of its vertices, in WPF's Point and Size.
using System.Collections.Generic;
using System.Windows;
using QuikGraph;

namespace GraphSharp.Algorithms.Layout
{
    public enum LayoutMode
    {
        Simple,
        Compound
    }

    public class LayoutContext<TVertex, TEdge, TGraph>
        where TEdge : IEdge<TVertex>
        where TGraph : IBidirectionalGraph<TVertex, TEdge>
    {
        public LayoutContext(TGraph graph, IDictionary<TVertex, Point> positions, IDictionary<TVertex, Size> sizes, LayoutMode mode)
        {
            Graph = graph;
            Positions = positions;
            Sizes = sizes;
            Mode = mode;
        }

        public TGraph Graph { get; private set; }

        public IDictionary<TVertex, Point> Positions { get; private set; }

        public IDictionary<TVertex, Size> Sizes { get; private set; }

        public LayoutMode Mode { get; private set; }
    }
}
