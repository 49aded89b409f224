namespace VO3.Wrapper.Commands
{
    /// <summary>
    /// Hydrograph slots of the event engine (the ID= numbers of its records): the glyph records
    /// read "1, NHYD, 2, ..." (out 1, in 2), ADD HYD "3, NHYD, 1, 2" and the engine reports a
    /// routed channel as INFLOW ID= 2, OUTFLOW ID= 1. The flow type of a stored summary is its
    /// slot number (1 Outflow, 3 Overflow, 5 Average), except slot 7, which is the underdrain.
    /// </summary>
    public enum DataIndex
    {
        OUTHYD = 1,
        INHYD = 2,
        SUMHYD = 3,
        OUTFLOW = 1,
        OVERFLOW = 3,
        OUTFLOW_AFTER_SOAKAGE = 5,
        UNDERDRAIN = 7
    }

    /// <summary>
    /// Section argument of RTCHANNEL: 0 routes a plain channel, these two the main channel and
    /// the flood plain of a compound channel.
    /// </summary>
    public enum RtChannelOption
    {
        COMPOUNDCHAN = 1,
        CCHAN2 = 2
    }
}
