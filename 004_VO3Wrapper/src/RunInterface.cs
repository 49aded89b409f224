/*
 * Declares the contract for a runnable process that reports its current command, percentage
 * progress, success, and a settable stop flag.
 */
using VO3.Wrapper.Commands;


namespace VO3.Wrapper
{
    public interface RunInterface
    {
        void Run();
        string CurrentCommand { get; }
        int PercentageComplete { get; }
        bool StopProcess { get; set; }
        bool SucessfullRun { get; }
    }
}
