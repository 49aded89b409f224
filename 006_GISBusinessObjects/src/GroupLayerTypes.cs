namespace GIS.BusinessObjects
{
    /// <summary>
    /// The possible layers in the group of layer
    /// </summary>
    public enum GroupLayerTypes
    {
        /// <summary>
        /// The explicit values fix each group's number, so new entries should be appended.
        /// </summary>
        Subcatchments = 0,
        Nodes = 1,
        Links = 2,
        Hydrology = 3,
        Hydrographs = 4,
        Routes = 5,
        Operations = 6,
        Utility = 7,
        Support = 8,
        DrainageConduitLookup = 9,
        DrainageGrassedLookup = 10,
        DrainageInletLookupCombination = 11,
        DrainageInletLookupOldRoundCurb = 12
    }
}
