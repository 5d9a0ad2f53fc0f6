using System;
using App.Keys;

namespace App.Configuration
{
	/// <summary>
	/// IsVisible is never stored; it is always the negation of IsHidden, so setting one sets the
	/// other.
	/// </summary>
	public class ReportOptions : ReportBase
	{
		private string outputPath;

		private int pageCount;

		private bool isEnabled;

		private bool isHidden;

		public string OutputPath()
		{
			return outputPath;
		}

		public void OutputPath(string value)
		{
			outputPath = value;
		}

		public int PageCount()
		{
			return pageCount;
		}

		public void PageCount(int value)
		{
			pageCount = value;
		}

		public bool IsEnabled()
		{
			return isEnabled;
		}

		public void IsEnabled(bool value)
		{
			isEnabled = value;
		}

		public bool IsHidden()
		{
			return isHidden;
		}

		public void IsHidden(bool value)
		{
			isHidden = value;
		}

		public bool IsVisible()
		{
			return !IsHidden();
		}

		public void IsVisible(bool value)
		{
			IsHidden(!value);
		}

		/// <summary>
		/// saveBitmap sets IsHidden and saveImage sets IsEnabled; camId becomes PageCount.
		/// </summary>
		public ReportOptions(string filePath, int camId, bool saveBitmap, bool saveImage)
		{
			OutputPath(filePath);
			PageCount(camId);
			IsHidden(saveBitmap);
			IsEnabled(saveImage);
		}

		public override string Description()
		{
			return StringTable.GetEntry78();
		}

		public override int TypeCode()
		{
			return 215;
		}
	}
}
