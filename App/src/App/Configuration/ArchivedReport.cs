using System;
using App.Keys;

namespace App.Configuration
{
	/// <summary>
	/// Values are set once in the constructor through private setters.
	/// </summary>
	internal class ArchivedReport : ReportBase
	{
		private int retentionDays;

		private bool isArchived;

		public int RetentionDays()
		{
			return retentionDays;
		}

		private void RetentionDays(int value)
		{
			retentionDays = value;
		}

		public bool IsArchived()
		{
			return isArchived;
		}

		private void IsArchived(bool value)
		{
			isArchived = value;
		}

		/// <summary>
		/// camId is stored as RetentionDays and the second flag as IsArchived.
		/// </summary>
		public ArchivedReport(int camId, bool bResultingImageBinary)
		{
			RetentionDays(camId);
			IsArchived(bResultingImageBinary);
		}

		public override string Description()
		{
			return StringTable.GetEntry77();
		}

		public override int TypeCode()
		{
			return 209;
		}
	}
}
