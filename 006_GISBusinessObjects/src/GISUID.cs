using System.Linq;

namespace GIS.BusinessObjects
{
    /// <summary>
    /// String forms of layer class identifiers, for comparison with layer type IDs.
    /// </summary>
    public class GISUID
    {
        #region Feature Layers


        #region ARC Layers

        //http://www.arcgis.com/home/item.html?id=3eb4afa6c04b45199e849d04d790d50f

        /// <summary>
        /// Data layer is a generic layer class for layers backed by data. 
        /// You might maintain an instance of this to keep a set of class properties required by FeatureDataSource and other data connection classes. 
        /// This set includes table names, and connection properties. 
        /// Table names are associated with instances of this class in a strict sense. 
        /// A data layer is a "proto-layer", an under-specified layer description that lights up once the action begins. 
        /// The class hierarchy beneath this layer (i.e. GeoFeatureLayerClass, DirectionalLayerClass) establishes the type and qualities of the layer if rendering or geo-processing are the customer's end purpose.
        /// See also ILayerDescription.
        /// </summary>
        public static readonly string DataLayer = "{6CA416B1-E160-11D2-9F4E-00C04F6BC78E}";

        /// <summary>
        /// Represents a layer that renders features from Geodatabase as map content.
        /// Geographic Feature Layer with renderer and labeling support.
        /// </summary>
        public static readonly string GeoFeatureLayer = "{E156D7E5-22AF-11D3-9F99-00C04F6BC78E}";

        /// <summary>
        /// ILayer Uid.
        /// Graphics Layer.
        /// Note that this layer doesn't support query graphics or editing graphics.
        /// </summary>
        public static readonly string GraphicsLayer = "{34B2EF81-F4AC-11D1-A245-080009B6F22B}";

        /// <summary>
        /// ILayer Uid to Add/Open FdoGraphicsLayer.
        /// Graphics layer backed by FDO Graphics database.
        /// Note that this class doesn't have query graphics support.
        /// </summary>
        public static readonly string FdoGraphicsLayer = "{5CEAE408-4C0A-437F-9DB3-054D83919850}";

        /// <summary>
        /// Layer class representing a coverage annotation layer (i.e. an annotation subtype).
        /// </summary>
        public static readonly string CoverageAnnotationLayer = "{0C22A4C7-DAFD-11D2-9F46-00C04F6BC78E}";

        /// <summary>
        /// Layer class representing a group of layers.
        /// </summary>
        public static readonly string GroupLayer = "{EDAD6644-1810-11D1-86AE-0000F8751720}";


        #endregion

        #endregion
    }
}
