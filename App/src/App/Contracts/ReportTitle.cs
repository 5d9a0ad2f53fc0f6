/*
 * Holds the text and placement of a report title block, fills blank texts with
 * StringTable.GetEntry4() and joins title and subtitle into one display string.
 */
using App.Keys;
using System;

namespace App.Contracts
{
    public class ReportTitle
    {
		public int Left()
		{
			return this.left;
		}
		private void SetLeft(int value)
		{
			this.left = value;
		}
		public int Top()
		{
			return this.top;
		}
		private void SetTop(int value)
		{
			this.top = value;
		}
		public string Label()
		{
			return this.label;
		}
		public void SetLabel(string value)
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
		public string Subtitle()
		{
			return this.subtitle;
		}
		private void SetSubtitle(string value)
		{
			this.subtitle = value;
		}
		public int Width()
		{
			return this.width;
		}
		private void SetWidth(int value)
		{
			this.width = value;
		}
		public int Height()
		{
			return this.height;
		}
		private void SetHeight(int value)
		{
			this.height = value;
		}
		public string Footer()
		{
			return this.footer;
		}
		private void SetFooter(string value)
		{
			this.footer = value;
		}
		/// <summary>
		/// Title, subtitle and footer are defaulted first, so a subtitle prefix is joined to the
		/// defaulted subtitle with GetEntry13() between them. Label stays null until SetLabel is
		/// called. Left, top, width and height are stored unchecked.
		/// </summary>
		public ReportTitle(string title, string subtitlePrefix, string subtitle, int left, int top, int width, int height, string footer)
		{
			this.SetTitle(string.IsNullOrWhiteSpace(title) ? StringTable.GetEntry4() : title);
			this.SetSubtitle(string.IsNullOrWhiteSpace(subtitle) ? StringTable.GetEntry4() : subtitle);
			this.SetFooter(string.IsNullOrWhiteSpace(footer) ? StringTable.GetEntry4() : footer);
			bool flag = !string.IsNullOrEmpty(subtitlePrefix);
			if (flag)
			{
				this.SetSubtitle(subtitlePrefix + StringTable.GetEntry13() + this.Subtitle());
			}
			this.SetLeft(left);
			this.SetTop(top);
			this.SetWidth(width);
			this.SetHeight(height);
		}
		/// <summary>
		/// Joins title and subtitle with GetEntry13(), inserting the separator only when the title
		/// is not the GetEntry4() value. A result that equals GetEntry4() is replaced by
		/// GetEntry16(). Example: title "A" and subtitle "B" give "A" + GetEntry13() + "B".
		/// </summary>
		public string BuildDisplayTitle()
		{
			string text = string.IsNullOrWhiteSpace(this.Title()) ? StringTable.GetEntry4() : this.Title();
			bool flag = !string.IsNullOrWhiteSpace(this.Subtitle());
			if (flag)
			{
				bool flag2 = !StringTable.GetEntry4().Equals(text);
				if (flag2)
				{
					text += StringTable.GetEntry13();
				}
				text += this.Subtitle();
			}
			bool flag3 = text == StringTable.GetEntry4();
			if (flag3)
			{
				text = StringTable.GetEntry16();
			}
			return text;
		}
		private int left;
		private int top;
		private string label;
		private string title;
		private string subtitle;
		private int width;
		private int height;
		private string footer;
	}
}
