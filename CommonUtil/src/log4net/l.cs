namespace log4net
{
    /// <summary>
    /// The code's own holder of the logger that CommonUtil and its callers share (not a log4net type):
    /// <c>using static log4net.l;</c> then <c>log.Info(...)</c>, or <c>log4net.l.log</c>. Where the
    /// lines go is set by the calling program's log4net configuration.
    /// </summary>
    public static class l
    {
        public static readonly ILog log = LogManager.GetLogger(typeof(l));
    }
}
