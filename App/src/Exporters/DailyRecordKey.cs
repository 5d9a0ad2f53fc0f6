/*
 * Key of four values with code 206; IsSameKeyAs compares them field by field, and ToString prints
 * them through a format string in the order serial, event id, date, department.
 */
using System;
using App.Configuration;
using App.Keys;
using log4net;

namespace Exporters
{
	/// <summary>
	/// A Net2Entry opening: ACU serial, event id, time and the monitor's department; all four values must match for two keys to be equal.
	/// </summary>
	public class DailyRecordKey : ReportIdentity
	{
		private int acuSerial;

		private int eventId;

		private int departmentId;

		private System.DateTime date;

		public int AcuSerial()
		{
			return acuSerial;
		}

		private void AcuSerial(int value)
		{
			acuSerial = value;
		}

		public int EventId()
		{
			return eventId;
		}

		private void EventId(int value)
		{
			eventId = value;
		}

		public int DepartmentId()
		{
			return departmentId;
		}

		private void DepartmentId(int value)
		{
			departmentId = value;
		}

		public DateTime Date()
		{
			return date;
		}

		/// <summary>
		/// Date is the only field with a public setter, so whether a key matches can change after
		/// construction.
		/// </summary>
		public void Date(DateTime value)
		{
			date = value;
		}

		public DailyRecordKey(int acuSerial, int eventId, DateTime eventTime, int departmentId)
		{
			AcuSerial(acuSerial);
			EventId(eventId);
			Date(eventTime);
			DepartmentId(departmentId);
		}

		public override string Description()
		{
			return StringTable.GetEntry206();
		}

		public override int TypeCode()
		{
			return DailyRecordCode;
		}

		public override string ToString()
		{
			return string.Format(StringTable.GetEntry207(), AcuSerial(), EventId(), Date(), DepartmentId());
		}

		public override bool IsSameKeyAs(ReportIdentity other)
		{
			DailyRecordKey dailyKey = other as DailyRecordKey;
			// DateTime == compares ticks only, so two dates with the same ticks but a different
			// Kind still match; a null other, or one that is not a DailyRecordKey, gives false.
			return dailyKey != null && (dailyKey.AcuSerial() == AcuSerial() && dailyKey.EventId() == EventId() && dailyKey.Date() == Date() && dailyKey.DepartmentId() == DepartmentId());
		}
	}
}
