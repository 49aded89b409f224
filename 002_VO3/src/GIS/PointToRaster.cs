using System.Collections.Generic;
using GIS.BusinessObjects;

namespace VO3.GIS
{
    /// <summary>
    /// The Polygon to Raster window over a point layer: the point cell assignments and the point
    /// conversion.
    /// </summary>
    public class PointToRaster : PolygonToRaster
    {
        public PointToRaster()
        {
            this.Title = "Point to Raster";
            // These strings are passed through unchanged as the cell assignment argument of the
            // conversion.
            this.CellAssignmentType = new List<string> { "MOST_FREQUENT", "SUM", "MEAN", "STANDARD_DEVIATION", "MAXIMUM", "MINIMUM", "RANGE", "COUNT" };
            this.OnPropertyChanged("CellAssignmentType");
        }

        protected override bool ConvertLayer(string cellSize)
        {
            return GISFunctions.PointToRaster(this.SelectedLayer.ArcLayer, this.SelectedValueField, this.OutputFilePath, this.SelectedCellAssignment, this.SelectedPriorityField, cellSize);
        }
    }
}
