using System;
using App.Configuration;
using App.Keys;

namespace Exporters
{
	/// <summary>
	/// Key with two integers and a flag; all three must match for equality.
	/// </summary>
	public class TimeRecordKey : ReportIdentity
	{
		private readonly bool flag;

		private readonly int first;

		private readonly int second;

		public bool Flag()
		{
			return flag;
		}

		public int First()
		{
			return first;
		}

		public int Second()
		{
			return second;
		}

		public TimeRecordKey(int firstValue, int secondValue, bool flagValue)
		{
			first = firstValue;
			second = secondValue;
			flag = flagValue;
		}

		public override int TypeCode()
		{
			return 203;
		}

		public override string Description()
		{
			return StringTable.GetEntry208();
		}

		public override string ToString()
		{
			return string.Format(StringTable.GetEntry209(), First(), Flag(), Second());
		}

		public override bool IsSameKeyAs(ReportIdentity other)
		{
			TimeRecordKey timeKey = other as TimeRecordKey;
			return timeKey != null && (timeKey.Flag() == Flag() && timeKey.First() == First() && timeKey.Second() == Second());
		}
	}
}
