/*
 * Mutable report of an ACU's host name, serial, error flag and board kind, under code 215; every
 * value has a public setter after construction.
 */
using System;
using App.Keys;

namespace App.Configuration
{
	/// <summary>
	/// IsVisible is never stored; it is always the negation of IsZallerenIoBoard, so setting one sets the
	/// other.
	/// </summary>
	public class ReportOptions : ReportBase
	{
		private string hostName;

		private int acuSerial;

		private bool isInError;

		private bool isZallerenIoBoard;

		public string HostName()
		{
			return hostName;
		}

		public void HostName(string value)
		{
			hostName = value;
		}

		public int AcuSerial()
		{
			return acuSerial;
		}

		public void AcuSerial(int value)
		{
			acuSerial = value;
		}

		public bool IsInError()
		{
			return isInError;
		}

		public void IsInError(bool value)
		{
			isInError = value;
		}

		public bool IsZallerenIoBoard()
		{
			return isZallerenIoBoard;
		}

		public void IsZallerenIoBoard(bool value)
		{
			isZallerenIoBoard = value;
		}

		public bool IsVisible()
		{
			return !IsZallerenIoBoard();
		}

		/// <summary>
		/// Example: IsVisible(true) stores isZallerenIoBoard as false, and a later
		/// IsZallerenIoBoard(true) makes IsVisible() return false.
		/// </summary>
		public void IsVisible(bool value)
		{
			IsZallerenIoBoard(!value);
		}

		/// <summary>
		/// The constructor takes the board flag, not visibility, so passing isZallerenIoBoard as
		/// false yields a visible report.
		/// </summary>
		public ReportOptions(string hostName, int acuSerial, bool isZallerenIoBoard, bool isInError)
		{
			HostName(hostName);
			AcuSerial(acuSerial);
			IsZallerenIoBoard(isZallerenIoBoard);
			IsInError(isInError);
		}

		public override string Description()
		{
			return StringTable.GetEntry78();
		}

		public override int TypeCode()
		{
			return ReportOptionsCode;
		}
	}
}
