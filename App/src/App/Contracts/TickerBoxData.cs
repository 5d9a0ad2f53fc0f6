/*
 * Two data holders for report groups. A TimeSlot stores an offset with a sequence and a rank. A
 * ReportGroup stores naming fields, a level, a key, an enabled flag and its own list of TimeSlots.
 * Apart from the enabled flag and the contents of Slots, every value is set at construction and
 * cannot be changed afterwards.
 */
using App.Keys;
using System;
using System.Collections.Generic;

namespace App.Contracts
{
    public class TimeSlot
    {
		public System.TimeSpan Offset()
		{
			return this.offset;
		}
		private void SetOffset(System.TimeSpan value)
		{
			this.offset = value;
		}
		public int Sequence()
		{
			return this.sequence;
		}
		private void SetSequence(int value)
		{
			this.sequence = value;
		}
		public int Rank()
		{
			return this.rank;
		}
		private void SetRank(int value)
		{
			this.rank = value;
		}
		public TimeSlot(System.TimeSpan offset, int sequence, int rank)
		{
			this.SetOffset(offset);
			this.SetSequence(sequence);
			this.SetRank(rank);
		}
		private System.TimeSpan offset;
		private int sequence;
		private int rank;
	}
	public class ReportGroup
    {
		public string Name()
		{
			return this.name;
		}
		private void SetName(string value)
		{
			this.name = value;
		}
		public string Description()
		{
			return this.description;
		}
		private void SetDescription(string value)
		{
			this.description = value;
		}
		public string Title()
		{
			return this.title;
		}
		private void SetTitle(string value)
		{
			this.title = value;
		}
		public string Key()
		{
			return this.key;
		}
		private void SetKey(string value)
		{
			this.key = value;
		}
		public int Level()
		{
			return this.level;
		}
		private void SetLevel(int value)
		{
			this.level = value;
		}
		/// <summary>
		/// Returns the live list, so slots are added through this reference.
		/// </summary>
		public List<TimeSlot> Slots()
		{
			return this.slots;
		}
		private void SetSlots(List<TimeSlot> value)
		{
			this.slots = value;
		}
		/// <summary>
		/// False until SetEnabled(true) is called, because the constructor leaves the field at its
		/// default.
		/// </summary>
		public bool IsEnabled()
		{
			return this.enabled;
		}
		public void SetEnabled(bool value)
		{
			this.enabled = value;
		}
		/// <summary>
		/// Defaults follow ReportItem. A blank description or title becomes GetEntry4(), a
		/// non-empty prefix is joined to the title with GetEntry13(), and name is replaced only
		/// when null.
		/// </summary>
		public ReportGroup(int level, string key, string description, string titlePrefix, string title, string name)
		{
			this.SetSlots(new List<TimeSlot>());
			this.SetLevel(level);
			this.SetKey(key);
			this.SetDescription(string.IsNullOrWhiteSpace(description) ? StringTable.GetEntry4() : description);
			this.SetTitle(string.IsNullOrWhiteSpace(title) ? StringTable.GetEntry4() : title);
			bool flag = !string.IsNullOrEmpty(titlePrefix);
			if (flag)
			{
				this.SetTitle(titlePrefix + StringTable.GetEntry13() + this.Title());
			}
			this.SetName(name == null ? StringTable.GetEntry4() : name);
		}
		private string name;
		private string description;
		private string title;
		private string key;
		private int level;
		private List<TimeSlot> slots;
		private bool enabled;
	}
}
