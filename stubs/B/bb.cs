// Stand-in for the maker's framework: the type codes of the report worker's queue events
// (ReportRequest, FullReport, StopEvent).
namespace B
{
    public static class bb
    {
        public const int reportRequestEvent = 2001;
        public const int tickerBoxReportRequestEvent = 2004;
        public const int reportServerStop = 999;
    }
}
