/*
 * Base of the queued report types in the 200 range; each subclass shown returns one of these
 * constants from TypeCode(), so a consumer can tell reports apart by number.
 */
namespace App.Configuration
{
	public abstract class ReportBase : App.Contracts.QueuedEvent
	{
		/// <summary>
		/// Protected, so only subclasses see it; the public codes run from 201 to 215.
		/// </summary>
		protected const int BaseReportCode = 200;

		public const int SummaryReportCode = 201;

		public const int RecordKeyCode = 202;

		public const int TimeRecordCode = 203;

		public const int ReservedCode = 204;

		public const int CountReportCode = 205;

		public const int DailyRecordCode = 206;

		public const int EventLogCode = 207;

		public const int EmptyReportCode = 208;

		public const int ArchivedCode = 209;

		public const int CameraReportCode = 210;

		public const int DetailedRecordCode = 211;

		public const int DefaultReportCode = 212;

		public const int ScheduleCode = 213;

		public const int SpareCode = 214;

		public const int ReportOptionsCode = 215;

		protected ReportBase()
		{
		}
	}
}
