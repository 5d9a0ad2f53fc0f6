using System;
using App.Configuration;
using App.Keys;
using log4net;

namespace Exporters
{
	/// <summary>
	/// Key for a daily status record; all four values must match for two keys to be equal.
	/// </summary>
	public class DailyRecordKey : ReportIdentity
	{
		private int firstValue;

		private int secondValue;

		private int thirdValue;

		private System.DateTime date;

		public int FirstValue()
		{
			return firstValue;
		}

		private void FirstValue(int value)
		{
			firstValue = value;
		}

		public int SecondValue()
		{
			return secondValue;
		}

		private void SecondValue(int value)
		{
			secondValue = value;
		}

		public int ThirdValue()
		{
			return thirdValue;
		}

		private void ThirdValue(int value)
		{
			thirdValue = value;
		}

		public DateTime Date()
		{
			return date;
		}

		public void Date(DateTime value)
		{
			date = value;
		}

		/// <summary>
		/// Status, door and controller become the first, second and third values in that order.
		/// </summary>
		public DailyRecordKey(int value_Status, int value_Door, DateTime value_Time, int value_Controller)
		{
			FirstValue(value_Status);
			SecondValue(value_Door);
			Date(value_Time);
			ThirdValue(value_Controller);
		}

		public override string Description()
		{
			return StringTable.GetEntry206();
		}

		public override int TypeCode()
		{
			return 206;
		}

		public override string ToString()
		{
			return string.Format(StringTable.GetEntry207(), FirstValue(), SecondValue(), Date(), ThirdValue());
		}

		public override bool IsSameKeyAs(ReportIdentity other)
		{
			DailyRecordKey dailyKey = other as DailyRecordKey;
			// Dates compare by exact DateTime value, so the same day with a different time does
			// not match.
			return dailyKey != null && (dailyKey.FirstValue() == FirstValue() && dailyKey.SecondValue() == SecondValue() && dailyKey.Date() == Date() && dailyKey.ThirdValue() == ThirdValue());
		}
	}
}
