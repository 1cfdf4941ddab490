/*
 * Writes a message at Info level to the Common.Logging logger named BusinessInfo.
 */
using Common.Logging;

namespace ZalviMex.Infrastructure.Helpers
{
    public static class FutureLogger
    {
        public static void BusinessLog(string LogDescription)
        {
            ILog log = LogManager.GetLogger("BusinessInfo");
            log.Info(LogDescription);
        }
    }
}
