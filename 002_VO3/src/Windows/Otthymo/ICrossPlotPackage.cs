namespace VO3.Windows.Otthymo
{
    /// <summary>
    /// A node of the cross plot tree (scenario, simulation run or glyph); it shows itself through
    /// ToString.
    /// </summary>
    public interface ICrossPlotPackage
    {
    }
}
