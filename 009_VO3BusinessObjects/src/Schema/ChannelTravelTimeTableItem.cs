/*
 * A plain row of a channel travel-time table, holding depth, elevation, volume, flow, velocity,
 * travel time and area as decimals, with no logic.
 */
namespace VO3.BusinessObjects.Schema
{
    public class ChannelTravelTimeTableItem
    {
        public decimal Depth { get; set; }
        public decimal Elevation { get; set; }
        public decimal Volume { get; set; }
        public decimal Flow { get; set; }
        public decimal Velocity { get; set; }
        public decimal TravelTime { get; set; }
        public decimal Area { get; set; }
    }
}
