using System;
using App.Configuration;
using App.Keys;
using log4net;

namespace Exporters
{
	/// <summary>
	/// Key for a raw controller record; all eight values, both labels included, must match for
	/// equality.
	/// </summary>
	public class DetailedRecordKey : ReportIdentity
	{
		private readonly int firstCode;

		private readonly int secondCode;

		private readonly int thirdCode;

		private readonly int fourthCode;

		private readonly int fifthCode;

		private readonly bool flagValue;

		private readonly string labelOne;

		private readonly string labelTwo;

		public int FirstCode()
		{
			return firstCode;
		}

		public int SecondCode()
		{
			return secondCode;
		}

		public int ThirdCode()
		{
			return thirdCode;
		}

		public int FourthCode()
		{
			return fourthCode;
		}

		public int FifthCode()
		{
			return fifthCode;
		}

		public bool FlagValue()
		{
			return flagValue;
		}

		public string LabelOne()
		{
			return labelOne;
		}

		public string LabelTwo()
		{
			return labelTwo;
		}

		/// <summary>
		/// Arguments go to fields out of order: controller to fifth, ticket door to first, transit
		/// door to second, register slot to third, day iteration to fourth.
		/// </summary>
		public DetailedRecordKey(int controllerId, int ticketDoorId, int transitDoorId, int dayIteration, bool inProduction, int registerSlot, string cam1Picname, string cam2Picname)
		{
			fifthCode = controllerId;
			firstCode = ticketDoorId;
			secondCode = transitDoorId;
			fourthCode = dayIteration;
			thirdCode = registerSlot;
			labelOne = cam1Picname;
			labelTwo = cam2Picname;
			flagValue = inProduction;
		}

		public override int TypeCode()
		{
			return 211;
		}

		public override string Description()
		{
			return StringTable.GetEntry210();
		}

		public override string ToString()
		{
			return string.Format(StringTable.GetEntry211(), FirstCode(), FlagValue(), SecondCode(), FourthCode(), ThirdCode(), FifthCode(), LabelOne(), LabelTwo());
		}

		public override bool IsSameKeyAs(ReportIdentity other)
		{
			DetailedRecordKey detailedKey = other as DetailedRecordKey;
			// Labels compare by string value, so two null labels count as equal.
			return detailedKey != null && (detailedKey.FlagValue() == FlagValue() && detailedKey.ThirdCode() == ThirdCode() && detailedKey.FirstCode() == FirstCode() && detailedKey.FourthCode() == FourthCode() && detailedKey.SecondCode() == SecondCode() && detailedKey.FifthCode() == FifthCode() && detailedKey.LabelOne() == LabelOne() && detailedKey.LabelTwo() == LabelTwo());
		}
	}
}
