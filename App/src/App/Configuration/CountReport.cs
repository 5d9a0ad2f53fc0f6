/*
 * Queued report carrying one parking index, set once by the constructor through a private setter
 * and read back by ParkingIndex(); its type code is 205.
 */
using System;
using App.Keys;

namespace App.Configuration
{
	internal class CountReport : ReportBase
	{
		private int parkingIndex;

		public int ParkingIndex()
		{
			return parkingIndex;
		}

		private void ParkingIndex(int value)
		{
			parkingIndex = value;
		}

		public CountReport(int parkingIndex)
		{
			ParkingIndex(parkingIndex);
		}

		public override int TypeCode()
		{
			return CountReportCode;
		}

		public override string Description()
		{
			return StringTable.GetEntry87();
		}
	}
}
