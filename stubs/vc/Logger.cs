// Stand-in for the SDK's logger (util_cli.Logger): hands every line on to log4net.
using log4net;

namespace util_cli
{
    public class Logger
    {
        private static readonly Logger instance = new Logger();
        private static readonly ILog log = LogManager.GetLogger("vc_cli");

        public static Logger getInstance() => instance;

        public void debug(string format, params object[] args)
        {
            if (log.IsDebugEnabled) log.Debug(vc_cli.Module1.formatMessage(format, args));
        }

        public void error(string format, params object[] args)
        {
            if (log.IsErrorEnabled) log.Error(vc_cli.Module1.formatMessage(format, args));
        }
    }
}
