/*
 * Plain containers for two report trees that callers fill by changing the lists they get back. A
 * ReportLayout holds ReportSheets, each holding ReportGroups, and a ReportSet holds ReportBlocks,
 * each holding ReportItems with their DateRanges. Each owner creates its list empty in its
 * constructor and keeps the list setter private, so the list instance never changes and children
 * are added through the reference the getter returns. Numbers and indexes are fixed at
 * construction, and only captions can be changed afterwards.
 */
using App.Contracts;
using App.Keys;
using System.Collections.Generic;

namespace App.Configuration
{
    public class ReportSheet
    {
		public int Number()
		{
			return this.number;
		}
		private void SetNumber(int value)
		{
			this.number = value;
		}
		public string Caption()
		{
			return this.caption;
		}
		public void SetCaption(string value)
		{
			this.caption = value;
		}
		/// <summary>
		/// Returns the live list, not a copy, so adding to it changes this sheet.
		/// </summary>
		public List<ReportGroup> Groups()
		{
			return this.groups;
		}
		private void SetGroups(List<ReportGroup> value)
		{
			this.groups = value;
		}

		/// <summary>
		/// Caption stays null until SetCaption is called.
		/// </summary>
		public ReportSheet(int number)
		{
			this.SetNumber(number);
			this.SetGroups(new List<ReportGroup>());
		}

		private int number;
		private string caption;
		private List<ReportGroup> groups;
	}
	public class ReportLayout
    {
		public int Index()
		{
			return this.index;
		}
		private void SetIndex(int value)
		{
			this.index = value;
		}
		public List<ReportSheet> Sheets()
		{
			return this.sheets;
		}
		private void SetSheets(List<ReportSheet> value)
		{
			this.sheets = value;
		}
		public ReportLayout(int index)
		{
			this.SetIndex(index);
			this.SetSheets(new List<ReportSheet>());
		}
		private int index;
		private List<ReportSheet> sheets;
	}
	/// <summary>
	/// Start and End are stored as given, and nothing checks that Start comes before End.
	/// </summary>
	public class DateRange
    {
		public System.DateTime Start()
		{
			return this.start;
		}
		private void SetStart(System.DateTime value)
		{
			this.start = value;
		}
		public System.DateTime End()
		{
			return this.end;
		}
		private void SetEnd(System.DateTime value)
		{
			this.end = value;
		}
		public DateRange(System.DateTime start, System.DateTime end)
		{
			this.SetStart(start);
			this.SetEnd(end);
		}
		private System.DateTime start;
		private System.DateTime end;
	}
	public class ReportItem
    {
		public string Name()
		{
			return this.name;
		}
		private void SetName(string value)
		{
			this.name = value;
		}
		public string Label()
		{
			return this.label;
		}
		private void SetLabel(string value)
		{
			this.label = value;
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
		/// Ranges starts empty and is filled through this reference.
		/// </summary>
		public List<DateRange> Ranges()
		{
			return this.ranges;
		}
		private void SetRanges(List<DateRange> value)
		{
			this.ranges = value;
		}
		/// <summary>
		/// A blank or whitespace label or title becomes StringTable.GetEntry4(), but name is
		/// replaced only when null, so an empty name is kept. The prefix is tested with
		/// IsNullOrEmpty, so a whitespace-only prefix is still joined. Example: prefix "A" and
		/// title "B" give "A" + GetEntry13() + "B". With a blank title the result is "A" +
		/// GetEntry13() + GetEntry4(), because the default is applied before the prefix.
		/// </summary>
		public ReportItem(int level, string key, string label, string titlePrefix, string title, string name)
		{
			this.SetRanges(new List<DateRange>());
			this.SetLevel(level);
			this.SetKey(key);
			this.SetLabel(string.IsNullOrWhiteSpace(label) ? StringTable.GetEntry4() : label);
			this.SetTitle(string.IsNullOrWhiteSpace(title) ? StringTable.GetEntry4() : title);
			bool flag = !string.IsNullOrEmpty(titlePrefix);
			if (flag)
			{
				this.SetTitle(titlePrefix + StringTable.GetEntry13() + this.Title());
			}
			this.SetName(name == null ? StringTable.GetEntry4() : name);
		}

		private string name;
		private string label;
		private string title;
		private string key;
		private int level;
		private List<DateRange> ranges;
	}
	public class ReportBlock
    {
		public int Index()
		{
			return this.index;
		}
		private void SetIndex(int value)
		{
			this.index = value;
		}
		public string Caption()
		{
			return this.caption;
		}
		public void SetCaption(string value)
		{
			this.caption = value;
		}
		public List<ReportItem> Items()
		{
			return this.items;
		}
		private void SetItems(List<ReportItem> value)
		{
			this.items = value;
		}

		/// <summary>
		/// Items starts empty and caption stays null, and the caller fills both in later.
		/// </summary>
		public ReportBlock(int index)
		{
			this.SetIndex(index);
			this.SetItems(new List<ReportItem>());
		}

		private int index;
		private string caption;
		private List<ReportItem> items;
	}
	public class ReportSet
    {
		public int Index()
		{
			return this.index;
		}
		private void SetIndex(int value)
		{
			this.index = value;
		}
		public List<ReportBlock> Blocks()
		{
			return this.blocks;
		}
		private void SetBlocks(List<ReportBlock> value)
		{
			this.blocks = value;
		}

		public ReportSet(int index)
		{
			this.SetIndex(index);
			this.SetBlocks(new List<ReportBlock>());
		}

		private int index;
		private List<ReportBlock> blocks;
	}
}
