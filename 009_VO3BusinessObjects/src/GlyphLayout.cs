using System;
using System.Collections.Generic;
using System.Windows;
using QuikGraph;
using GraphSharp.Algorithms.Layout;
using GraphSharp.Algorithms.Layout.Simple.Hierarchical;
using QuikGraph.Algorithms;
using ThirdParty.Logger;

namespace VO3.BusinessObjects
{
    /// <summary>
    /// Arranges a scenario's glyphs top-down with GraphSharp's Sugiyama layout, using each glyph's
    /// current position as the start.
    /// </summary>
    public static class GlyphLayout
    {
        public static void DoLayout(Scenario scenario)
        {
            try
            {
                BidirectionalGraph<Glyph, Edge<Glyph>> graph = new BidirectionalGraph<Glyph, Edge<Glyph>>();

                // Every glyph gets the same fixed size; real sizes are not used.
                Dictionary<Glyph, Point> vertexPositions = new Dictionary<Glyph, Point>();
                Dictionary<Glyph, Size> vertexSizes = new Dictionary<Glyph, Size>();

                // Increasing this ratio does not increase performance since it's spreading the nodes apart and the calculation is based on relative distance
                // Increasing it slightly does improve the aesthetics, but the WidthPerHeight ratio is the most important factor in making it look nicely spread out
                var glyphSize = new Size(25, 25);

                // Glyph vertices
                foreach (var glyph in scenario.Glyphs)
                {
                    graph.AddVertex(glyph);
                    // Duplicate glyphs in the scenario would throw here and abort the whole layout
                    // through the catch.
                    vertexPositions.Add(glyph, new Point(glyph.Left, glyph.Top));
                    vertexSizes.Add(glyph, glyphSize);
                }

                // Edges
                foreach (var glyph in scenario.Glyphs)
                {
                    foreach (var element in glyph.ChildGlyphs)
                    {
                        graph.AddEdge(new Edge<Glyph>(glyph, element));
                    }
                }

                // Algorithm
                var layoutContext = new LayoutContext<Glyph, Edge<Glyph>, BidirectionalGraph<Glyph, Edge<Glyph>>>(
                    graph, vertexPositions, vertexSizes, LayoutMode.Simple);

                String algorthim = "EfficientSugiyama";
                EfficientSugiyamaLayoutParameters sugiyamaLayoutParameters = new EfficientSugiyamaLayoutParameters();

                sugiyamaLayoutParameters.MinimizeEdgeLength = true; // True increases layout time
                // Layer width relative to height; the main factor in spreading the diagram.
                sugiyamaLayoutParameters.WidthPerHeight = 50;
                sugiyamaLayoutParameters.LayerDistance = 50;
                sugiyamaLayoutParameters.EdgeRouting = SugiyamaEdgeRoutings.Orthogonal;

                StandardLayoutAlgorithmFactory<Glyph, Edge<Glyph>, BidirectionalGraph<Glyph, Edge<Glyph>>> factory = new StandardLayoutAlgorithmFactory<Glyph, Edge<Glyph>, BidirectionalGraph<Glyph, Edge<Glyph>>>();

                var layoutAlgorithm = factory.CreateAlgorithm(algorthim, layoutContext, sugiyamaLayoutParameters);

                layoutAlgorithm.Compute();

                foreach (var vertexPosition in layoutAlgorithm.VertexPositions)
                {
                    var glyph = (vertexPosition.Key as Glyph);
                    Point position = vertexPosition.Value;

                    // Center the glyph
                    glyph.Left = (position.X - (glyphSize.Width / 2)) * 2; // Slightly increases the spread of the glyphs to make them look nicer
                    glyph.Top = (position.Y - (glyphSize.Height / 2)) * 2;
                }

                // To move all the glyphs after the layout has been done
                scenario.VisualItemSource.ReIndexQuadTree();
            }
            catch (Exception error)
            {
                // Layout failures are logged only and leave glyphs where they were.
                Logger.Log.Debug(error);
            }
        }
    }
}
