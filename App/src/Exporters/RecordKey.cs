using System;
using App.Configuration;
using App.Keys;
using log4net;

namespace Exporters
{
	/// <summary>
	/// Key for a controller record; the stored time, Group, ExtraValue and Reference take no part
	/// in matching.
	/// </summary>
	public class RecordKey : ReportIdentity
	{
		private readonly int endIndex;

		private readonly int startIndex;

		private readonly int section;

		private readonly int group;

		private readonly int slot;

		private readonly System.Nullable<int> extraValue;

		/// <summary>
		/// Reference is the only field that can change after construction.
		/// </summary>
		private System.Nullable<int> reference;

		private readonly DateTime timestamp;

		public int EndIndex()
		{
			return endIndex;
		}

		public int StartIndex()
		{
			return startIndex;
		}

		public int Section()
		{
			return section;
		}

		public int Group()
		{
			return group;
		}

		public int Slot()
		{
			return slot;
		}

		public System.Nullable<int> ExtraValue()
		{
			return extraValue;
		}

		public System.Nullable<int> Reference()
		{
			return reference;
		}

		public void Reference(System.Nullable<int> value)
		{
			reference = value;
		}

		public DateTime Timestamp()
		{
			return timestamp;
		}

		/// <summary>
		/// Parameters map to differently named fields: DoorNo to EndIndex, Jump to StartIndex,
		/// ControllerNo to Section, AxisNo to Group, Instance to Slot.
		/// </summary>
		public RecordKey(int AxisNo, int Jump, int ControllerNo, int DoorNo, int Instance, DateTime DebugTime, System.Nullable<int> CardNumber = null)
		{
			group = AxisNo;
			startIndex = Jump;
			endIndex = DoorNo;
			section = ControllerNo;
			slot = Instance;
			timestamp = DebugTime;
			extraValue = CardNumber;
		}

		public override int TypeCode()
		{
			return 202;
		}

		public override string Description()
		{
			return StringTable.GetEntry203();
		}

		/// <summary>
		/// A camera key only matches when this instance is also a camera key, and then its camera
		/// name must match too.
		/// </summary>
		public override bool IsSameKeyAs(ReportIdentity other)
		{
			RecordKey recordKey = other as RecordKey;
			CameraRecordKey cameraKey = other as CameraRecordKey;
			if (cameraKey != null)
			{
				// The casts pick the integer EndIndex and StartIndex of RecordKey, hidden in
				// CameraRecordKey by string and bool members.
				return GetType() == typeof(CameraRecordKey) && ((RecordKey)cameraKey).EndIndex() == EndIndex() && ((RecordKey)cameraKey).StartIndex() == StartIndex() && cameraKey.Section() == Section() && cameraKey.Slot() == Slot() && cameraKey.EndIndex() == (this as CameraRecordKey).EndIndex();
			}
			return recordKey != null && recordKey.EndIndex() == EndIndex() && recordKey.StartIndex() == StartIndex() && recordKey.Section() == Section() && recordKey.Slot() == Slot();
		}

		public override string ToString()
		{
			if (GetType() == typeof(CameraRecordKey))
			{
				return string.Format(StringTable.GetEntry204(), Section(), EndIndex(), Group(), (this as CameraRecordKey).EndIndex());
			}
			return string.Format(StringTable.GetEntry205(), Section(), EndIndex(), StartIndex(), Group(), Slot());
		}
	}
}
