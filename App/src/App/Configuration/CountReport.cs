using System;
using App.Keys;

namespace App.Configuration
{
	internal class CountReport : ReportBase
	{
		private int count;

		public int Count()
		{
			return count;
		}

		private void Count(int value)
		{
			count = value;
		}

		/// <summary>
		/// The device type argument is stored as Count.
		/// </summary>
		public CountReport(int value_DeviceType)
		{
			Count(value_DeviceType);
		}

		public override int TypeCode()
		{
			return 205;
		}

		public override string Description()
		{
			return StringTable.GetEntry87();
		}
	}
}
