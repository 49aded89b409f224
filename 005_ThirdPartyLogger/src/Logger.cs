/*
 * Exposes one NLog logger through a static property, creating it on first access and then
 * returning the same instance to every caller.
 */
namespace ThirdParty.Logger
{
    #region Using Directives

    using NLog;

    #endregion

    public class Logger
    {
        #region Private Members

        private static NLog.Logger _logger;

        #endregion

        #region Public Properties

        public static NLog.Logger Log
        {
            get 
            {
                try
                {
                    // The null check ensures creation happens only once; later calls skip it.
                    if (_logger == null)
                    {
                        _logger = LogManager.GetCurrentClassLogger();
                    }
                }
                catch (System.Exception)
                {
                    // If creation throws, it is tried once more, and any exception from this retry
                    // reaches the caller.
                    _logger = LogManager.GetCurrentClassLogger();
                }
                
                return _logger;
            }
        }

        #endregion
    }
}
