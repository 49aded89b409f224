using System;

namespace GIS.BusinessObjects
{
    /// <summary>
    /// The type of ESRI layer (or any combination)
    /// </summary>
    [Flags]
    public enum EsriLayerType
    {
        Tin = 1,
        Raster = 2,

        Polyline = 4,
        Point = 8,
        Polygon = 16,

        /// <summary>
        /// TinRaster equals Tin plus Raster, which is 1 plus 2.
        /// </summary>
        TinRaster = 3,
        /// <summary>
        /// Geometry combines the three vector kinds and equals 28.
        /// </summary>
        Geometry = (Polyline | Point | Polygon)
    }

    /// <summary>
    /// The mosiac operatortype for raster templates
    /// </summary>
    public enum MosiacColormap
    {
        REJECT,
        FIRST,
        LAST,
        MATCH
    }
}
