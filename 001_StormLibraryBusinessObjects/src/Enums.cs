/*
 * Enumerations for the storm library: design-storm time steps and durations, storm kinds, IDF
 * durations and AES regions. Most numeric values equal the quantity in the member name, so
 * Minute15 is 15 and Hour24 is 24, and the value can be used directly as a count of minutes or
 * hours. Description attributes hold the display text. DesignStormType takes its AES and SCS
 * values from OriginalDesignStormType so the two enums agree on those members.
 */
using System.ComponentModel;

namespace StormLibrary.BusinessObjects
{
    public enum DesignStormSCSTimeStepType
    {
        [Description("5 Minute")]
        Minute5 = 5,       
        [Description("15 Minute")]
        Minute15 = 15
    }

    public enum DesingStormSCSDurationType
    {
        [Description("6 Hour")]
        Hour6 = 6,        
        [Description("12 Hour")]
        Hour12 = 12,
        [Description("24 Hour")]
        Hour24 = 24,
    }

    public enum DesignStormType
    {     
        Chicago = 1,
        /// <summary>
        /// Linking to OriginalDesignStormType keeps AES at 2 and SCS at 3 in both enums, so casting
        /// between them is valid for these members.
        /// </summary>
        AES = (int)OriginalDesignStormType.AES,
        SCS = (int)OriginalDesignStormType.SCS,
        /// <summary>
        /// Implicit values continue from SCS, so Mass is 4, Read is 5 and ManualInput is 6.
        /// </summary>
        Mass,
        Read,
        ManualInput
    }

    public enum IDFDurationType
    {
        Minute5 = 5,
        Minute10 = 10,
        Minute15 = 15,
        Minute30 = 30,
        Minute60 = 60,
        /// <summary>
        /// Every IDF member is in minutes, including the hour members: Hour2 is 120 and Hour24 is
        /// 1440.
        /// </summary>
        Hour2 = 120,
        Hour6 = 360,
        Hour12 = 720,
        Hour24 = 1440
    }

    
    public enum DesignStormAESDurationType
    {
        [Description("1 Hour")]
        Hour1 = 1,
        [Description("12 Hour")]
        Hour12 = 12,
    }
    

    public enum DesignStormAESRegionType
    {
        [Description("Atlantic Canada")]
        AtlanticCanada = 1,
        [Description("Northern Quebec")]
        NorthernQuebec = 2,
        [Description("Southwest Quebec")]
        SouthwestQuebec = 3,
        [Description("Northern Ontario")]
        NorthernOntario = 4,
        [Description("Southern Ontario")]
        SouthernOntario = 5,
        [Description("Prairies")]
        Prairies = 6,
        [Description("BC Interior")]
        BCInterrior = 7,
        [Description("BC Coast")]
        BCCoast = 8,
        [Description("City of Sault Ste. Marie")]
        SaultSteMarie = 9
    }

    public enum DesignStormAESTimeStepType
    {
        [Description("5 Minute")]
        Minute5 = 5,
        [Description("15 Minute")]
        Minute15 = 15
    }

    /// <summary>
    /// Designstorm 
    /// </summary>
    public enum OriginalDesignStormType
    {
        Chicago = 1,
        AES = 2,
        SCS = 3,
    }
}
