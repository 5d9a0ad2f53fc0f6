/*
 * Titled report wrapping a CreateReportRequest_t under code 2001.
 */
using System;
using App.Keys;

namespace App.Configuration
{
	internal class ReportRequest : TitledReportBase
	{
		private LorvaTro.DAO.CreateReportRequest_t request;

		public LorvaTro.DAO.CreateReportRequest_t Title()
		{
			return request;
		}

		private void Title(LorvaTro.DAO.CreateReportRequest_t value)
		{
			request = value;
		}

		/// <summary>
		/// The GUID goes to the base's first slot, so the base Title() returns it and the base
		/// Subtitle() is null; Title() here hides that and returns the request.
		/// </summary>
		public ReportRequest(LorvaTro.DAO.CreateReportRequest_t r, string sMessageGUID)
			: base(sMessageGUID, null)
		{
			Title(r);
		}

		public override string Description()
		{
			return StringTable.GetEntry86();
		}

		public override int TypeCode()
		{
			return ReportRequestCode;
		}
	}
}
