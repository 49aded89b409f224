/*
 * Declares the enums shared across the business objects, each member with an explicit value so
 * reordering members does not change their numbers. Most carry LocalizedEnumConverter, and several
 * give display text through Description attributes. LIDOutletType is read by the soil LID elements
 * when they generate parameters.
 */
using System.ComponentModel;
using VALRENO;
using VALRENO.Common;
using VO3.BusinessObjects.Properties;

namespace VO3.BusinessObjects
{
    /// <summary>
    /// Values start at 1, so an uninitialized LandCoverType holds 0, which matches no named member.
    /// </summary>
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum LandCoverType
    {
        [Description("Open Land")]
        OpenLand = 1,

        [Description("Grass Land")]
        GrassLand = 2,

        [Description("Crops up to shoulder height")]
        Crops = 3,

        [Description("Light Forest")]
        LightForest = 4,

        [Description("Heavy Forest")]
        HeavyForest = 5
    }

    /// <summary>
    /// Members have no Description attribute, so any display text comes from the member names or
    /// the converter.
    /// </summary>
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ScenarioCloneableFields
    {
        Glyphs = 0,
        Runs = 1,
    }

    //FlowType
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum FlowType
    {
        /// <summary>
        /// Default is 0, so an uninitialized FlowType field equals Default.
        /// </summary>
        [Description("Default")]
        Default = 0,

        [Description("Outflow")]
        Outflow = 1,

        [Description("Inflow")]
        Inflow = 2,

        [Description("Overflow")]
        Overflow = 3,

        /// <summary>
        /// The Description text differs from the member name Underdrain, so text taken from
        /// Description and ToString give different strings.
        /// </summary>
        [Description("Underdrainflow")]
        Underdrain = 4,

        [Description("Average")]
        Average = 5,

        [Description("Uniflow")]
        Uniflow = 6,

        [Description("DivertHydAverage")]
        DivertHydAverage = 7,

        [Description("Major")]
        Major = 8,

        [Description("Minor")]
        Minor = 9
    }

    /// <summary>
    /// All is an ordinary member with value 5, not a combination of other members, since the enum
    /// is not marked as flags.
    /// </summary>
    public enum ProjectType
    {
        Otthymo = 0,
        Qualhymo = 1,
        SWMM = 2,
        ContinuousOtthymo = 3,
        OtthymoQ2O = 4,
        All = 5,
        WEELS = 6,
        TUFLOW = 7,
        RCS = 8,
        MicroDrainage = 9,
        MassDevelopment = 10,
        Calibration_COtthymo = 11,
        TheeD = 12
    }

    public enum GlyphGroupType
    {
        Subcatchments = 0,
        Nodes = 1,
        Links = 2,
        Hydrology = 3,
        Hydrographs = 4,
        Routes = 5,
        Operations = 6,
        Utility = 7 ,
        Support= 8,
        LID = 9
    }

    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum LossMethodType
    {
        Horton = 1,
        SCS = 2,
        Proportional = 3
    }

    /// <summary>
    /// The chamber and soakaway pit write 0 in place of their invert when the outlet is
    /// StageDischarge.
    /// </summary>
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum LIDOutletType
    {
        [Description("Stage Discharge Curve")]
        StageDischarge = 1,

        [Description("Orifice's Equation")]
        Orifice = 2
    }

    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum PondDryWeatherFlow
    {
        ThroughPond=0,
        ByPassPond=1
    }
    /// <summary>
    /// StormTech is the only member and has value 1, so a default Company value of 0 matches no
    /// name.
    /// </summary>
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum Company
    {
        [Description("StormTech")]
        StormTech = 1,
        
    }
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ChicagoICase
    {
        Empty = 0,
        RegressionEquation=1,
        TimeIntensityPairs=2
    }

    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ModifyStormType
    {
        Factor = 1,
        Equation = 2
    }

    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum LgiCalculationType
    {
        Manual = 1,
        Auto = 2
    }

    /// <summary>
    /// NotUsed is 0, so an uninitialized ICase value equals NotUsed.
    /// </summary>
    public enum ICase
    {
        NotUsed = 0,
        Used = 1
    }
    public enum RoutePipeType
    {
        Circular = 1,
        Rectangular = 2
    }

}//end VO3.BusinessObjects
