/*
 * Declares the option enums for Qualhymo input: loss, buildup and wash-off methods, channel
 * shapes, snow and melt settings, input file formats and storm event separation. Every enum except
 * InputFileType converts to text through LocalizedEnumConverter, and most number their members
 * from 1, so 0 names no member in those.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using VALRENO.Common;

namespace VO3.BusinessObjects.Qualhymo
{
    #region AA
    /// <summary>
    /// Nash = 1 and Williams = 2; 0 names no member.
    /// </summary>
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum AA
    {
        Nash = 1,
        Williams,
    }
    #endregion
    #region CalculationType
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum CalulcationType
    {
        UserDefined=1,
        Formula,
    }
    #endregion
    #region ChannelTypes
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ChannelTypes
    {
        Arbitrary=1,
        Trapezoidal,
    }
    #endregion
    #region ChosenBuildupMethod
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ChosenBuildupMethod
    {
        PowerLinear = 1,
        Exponential,
    }
    #endregion
    #region CommandNames
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum CommandNames
    {
        /// <summary>
        /// CommandNames starts at 0, so Start is the default.
        /// </summary>
        Start,
        Generate,
    }
    #endregion
    #region IZFLAG
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum IZFLAG
    {
        UserProvidesCMELTFValues=1,
        AndersonGreySeasonalMeltCoefficients,
        DorsetOntarioValues,
    }
    #endregion
    #region InputFileFormat
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum InputFileFormat
    {
        /// <summary>
        /// Values are not in declaration order and repeat: WSCHourly shares 3 with AES5Min and
        /// WSCDaily shares 4 with AES10Min, so a stored 3 or 4 cannot tell which format was meant,
        /// and converting it to text yields only one of the two names.
        /// </summary>
        AESHourly = 1,
        AESHourly_HLY = 7,
        AES5Min = 3,
        AES10Min = 4,
        AES20Min = 5,
        AESDaily = 6,
        HEC = 2,
        WSCHourly = 3,
        WSCDaily = 4,
        PreQuali = 8,
    }
    #endregion
    #region InputFileType
    /// <summary>
    /// The only enum here without the LocalizedEnumConverter attribute; Rainfall = 0 and
    /// Temperature = 1 are set explicitly.
    /// </summary>
    public enum InputFileType
    {
        Rainfall=0,
        Temperature=1,
    }
    #endregion
    #region JCase
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum JCase
    {
        /// <summary>
        /// Six cases numbered 1 to 6, pairing first-order and sediment terms with impervious area,
        /// pervious area and baseflow.
        /// </summary>
        FirstOrderImperviousArea =1,
        FirstOrderPerviousArea, 
        SedimentImperviousArea, 
        SedimentPerviousArea, 
        FirstOrderBaseflow, 
        SedimentBaseflow,
    }
    #endregion
    #region LossMethodType
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum LossMethodType
    {
        /// <summary>
        /// SCS = 0 makes SCS the default loss method; Horton = 1.
        /// </summary>
        SCS =0,
        Horton = 1,
    }
    #endregion
    #region MeltTypes
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum MeltTypes
    {
        /// <summary>
        /// AverageTemperature = 0 is the default melt type.
        /// </summary>
        AverageTemperature=0,
        GAWSERSnowmelt=1,
    }
    #endregion
    #region RainDataFormat
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum RainTempDataFormat
    {
        /// <summary>
        /// AES = 1 and HEC = 2 match InputFileFormat.AESHourly and InputFileFormat.HEC numerically,
        /// but the two enums are separate types and need an explicit cast between them.
        /// </summary>
        AES = 1,
        HEC = 2,
    }
    #endregion
    #region ShearIOPT
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ShearIOPT
    {

        /// <summary>
        /// Three options numbered 1 to 3.
        /// </summary>
        OptionA =1,
        OptionB,
        OptionC,
    }
    #endregion
    #region SnowMeltConfficientISNOW
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum SnowMeltCofficientISNOW
    {
        AnnualCofficientMethod =1,
        VariableCofficientWetDryDegreeDayMethod ,
    }
    #endregion
    #region SnowRemovalKFLAG
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum SnowRemovalKFLAG
    {
        /// <summary>
        /// NoSnowRemoval = 0 is the default; the two simulated transfer modes are 1 and 2.
        /// </summary>
        NoSnowRemoval = 0,
        InterBasinSnowTransferSimulated,
        ExtraBasinSnowRemovalSimulated,
        
    }
    #endregion
    #region StormEventSeperation
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum StormEventSeperation
    {
        /// <summary>
        /// HourInterval = 1 and BaseFlow = 2; 0 names no member.
        /// </summary>
        HourInterval=1,
        BaseFlow,
    }
    #endregion
    #region WashOff
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum WashOffMethod
    {
        /// <summary>
        /// RatingCurve = 1 and BuildupWashoff = 2.
        /// </summary>
        RatingCurve =1,
        BuildupWashoff,
    }
    #endregion
}
