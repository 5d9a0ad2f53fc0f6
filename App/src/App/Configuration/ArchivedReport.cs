using System;
using App.Keys;

namespace App.Configuration
{
	/// <summary>
	/// A fire door opening or closing at an ACU; values are set once in the constructor through
	/// private setters.
	/// </summary>
	internal class ArchivedReport : ReportBase
	{
		private int acuSerial;

		private bool isOpen;

		public int AcuSerial()
		{
			return acuSerial;
		}

		private void AcuSerial(int value)
		{
			acuSerial = value;
		}

		public bool IsOpen()
		{
			return isOpen;
		}

		private void IsOpen(bool value)
		{
			isOpen = value;
		}

		public ArchivedReport(int acuSerial, bool isOpen)
		{
			AcuSerial(acuSerial);
			IsOpen(isOpen);
		}

		public override string Description()
		{
			return StringTable.GetEntry77();
		}

		public override int TypeCode()
		{
			return ArchivedCode;
		}
	}
}
