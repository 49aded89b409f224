using System.Diagnostics;
using System.Text;
using ThirdParty.Logger;

namespace VALRENO.Common
{
    /// <summary>
    /// Writes WPF data binding errors to the log. SetTrace attaches one listener to the binding
    /// trace source; later calls leave it as it is.
    /// </summary>
    public class BindingErrorTraceListener : TraceListener
    {
        private static BindingErrorTraceListener _listener;
        private readonly StringBuilder _message = new StringBuilder();

        public static void SetTrace()
        {
            if (_listener == null)
            {
                _listener = new BindingErrorTraceListener();
                PresentationTraceSources.DataBindingSource.Listeners.Add(_listener);
                PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Error;
            }
        }

        public override void Write(string message)
        {
            _message.Append(message);
        }

        public override void WriteLine(string message)
        {
            _message.Append(message);
            Logger.Log.Debug(_message.ToString());
            _message.Clear();
        }
    }
}
