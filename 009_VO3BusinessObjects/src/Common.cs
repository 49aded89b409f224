/*
 * Declares shared enums for soil texture, unit system, yes/no flags, storm file kind, wetland
 * outlet method and two unit model lists, each converted to text through LocalizedEnumConverter.
 */
using System;
using System.ComponentModel;
namespace VO3.BusinessObjects
{
    /// <summary>
    /// Values start at 1, so Sand = 1 and Clay = 11; each Description holds the spaced display form
    /// of a compound name.
    /// </summary>
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum SoilTextureType
    {
        [Description("Sand")]
        Sand = 1,
        [Description("Loamy Sand")]
        LoamySand,
        [Description("Sandy Loam")]
        SandyLoam,
        [Description("Loam")]
        Loam,
        [Description("Silt Loam")]
        SiltLoam,
        [Description("Sandy Clay Loam")]
        SandyClayLoam,
        [Description("Clay Loam")]
        ClayLoam,
        [Description("Silty Clay Loam")]
        SiltyClayLoam,
        [Description("Sandy Clay")]
        SandyClay,
        [Description("Silty Clay")]
        SiltyClay,
        [Description("Clay")]
        Clay,
    }

    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum Unit
    {
        /// <summary>
        /// Imperial = 1 and Metric = 2, leaving 0 with no named member.
        /// </summary>
        Imperial = 1,
        Metric,
    }

    #region 
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum YESNO
    {
        /// <summary>
        /// YES = 1 and NO = 0 so the numbers read as a boolean and a zero-initialized value is NO.
        /// </summary>
        YES = 1,
        NO = 0,
    }
    #endregion
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum StormFileType
    {
        /// <summary>
        /// No explicit values, so Chicago = 0 is the default storm file type.
        /// </summary>
        Chicago,
        Read,
        Mass,
    }
    #region Wetland Outlet Type
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum WetlandOutletType
    {
        /// <summary>
        /// Numbered from 1, StageDischarge = 1 through Weir = 5.
        /// </summary>
        [Description("Stage Discharge Curve")]
        StageDischarge = 1,
        [Description("Storage Indication")]
        StorageIndication,
        /// <summary>
        /// The display text Specific differs from the member name Measured, so looking up by
        /// display text will not find the name.
        /// </summary>
        [Description("Specific")]
        Measured,
        [Description("Manning's Equations")]
        Manning,
        [Description("Weir Equation")]
        Weir,
    }
    #endregion

    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum TritonUnitType
    {
        /// <summary>
        /// Description gives the hyphenated model code that an identifier cannot contain; values
        /// run from 1, as in the list below.
        /// </summary>
        [Description("S-29")]
        S29 = 1,
        [Description("S-22")]
        S22,
        [Description("C-10")]
        C10,
        [Description("M-6")]
        M6
    }

    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum StormTechUnitType
    {
        [Description("SC-160")]
        SC160 = 1,
        [Description("SC-310")]
        SC310,
        [Description("SC-740")]
        SC740,
        [Description("DC-780")]
        DC780,
        [Description("MC-3500")]
        MC3500,
        [Description("MC-4500")]
        MC4500
    }
}
