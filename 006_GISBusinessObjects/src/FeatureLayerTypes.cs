/*
 * Names the layer kinds the program distinguishes, each with an explicit integer from 0 to 29
 * without gaps, so the numbers stay fixed even if members are reordered or new ones inserted.
 */
namespace GIS.BusinessObjects
{
    public enum FeatureLayerTypes
    {
        Junctions = 0,
        Outfalls = 1,
        Dividers = 2,
        Storages = 3,
        Conduits = 4,
        Pumps = 5,
        Orifices = 6,
        Weirs = 7,
        Outlets = 8,
        Subcatchment = 9,
        Connector = 10,
        Raingauge = 11,
        Hydrograph = 12,
        
        MajorNode = 13,
        MajorChannel = 14,
        MinorNode = 15,
        MinorChannel = 16,
        Lead = 17,

        DEM = 18,
        FlowAccumulation = 19,
        FlowPath = 20,
        CatchBasin = 21,
        CatchBasinLine = 22,
        Catchment = 23,
        CatchmentLine = 24,
        GutterNode = 25,
        GutterOrifice = 26,
        GutterWeir = 27,
        Curb = 28,
        DelineationNode = 29
    }
}
