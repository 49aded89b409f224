    /*
     * Names the kinds of connector line on the GIS layer; Connector = 0 is the default.
     */
    namespace VO3.BusinessObjects.GIS.Layer
    {
        public enum ConnectorType
        {
            Connector,
            CatchBasinLine,
            CatchmentLine,
            DelineationNodeLine
        }


    }
