using System;
using System.Collections.Generic;
using static LorvaTro.Logic.LanguageHandling;
using App.Contracts;
using App.Configuration;
using App.Keys;

namespace App.Configuration
{
    //Report parking occupancy
    public abstract class OccupancyReportBase : TableReportBase
    {
        //Class member variables
        protected LorvaTro.LocalDatabase.LocalParkingDB ParkingDatabase = null;
        /// <summary>
        /// Area-id-to-name lookup used to label each row before sorting.
        /// </summary>
        protected IEventQueries Lookups = null;
        protected DateTime EndTime;
        protected string Language;
        protected string DateFormat;

        /// <summary>
        /// Supplied by the derived class; its result is what Render returns once the table is
        /// built.
        /// </summary>
        protected abstract string Separator();

        /// <summary>
        /// Supplied by the derived class; hides the base Reset, so PrepareReport calls base.Reset
        /// explicitly.
        /// </summary>
        protected abstract bool Reset();

        //Provide a common constructor to ensure all parameters are correctly initialized
        public OccupancyReportBase(LorvaTro.LocalDatabase.LocalParkingDB localDatabase, IEventQueries areaNameHandling, string jobId) : base(jobId)
        {
            ParkingDatabase = localDatabase;
            Lookups = areaNameHandling;
        }

        //Export report.  Return output string if done
        //Return null if not
        public string Render(DateTime dateTime, int parkingIndex, string parkingName, List<int> departmentIds, string dateFormat, string language)
        {
            try
            {
                // The query is given the moment plus one minute; for example, 10:15 becomes 10:16.
                EndTime = dateTime.AddMinutes(1);
                DateFormat = dateFormat;
                // The language is used for every header and visitor label.
                Language = language;

                //Prepare file (headers, body)
                this.PrepareReport(parkingIndex, parkingName, departmentIds);

                // Stop before producing output if the header and row columns do not line up.
                if (!ValidateColumns())
                {
                    return null;
                }

                //Return string for output file
                return this.Separator();
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into a null result.
                FileLogBase.Log.ErrorFormat(StringTable.GetEntry187(), ex);
                return null;
            }
        }

        //Export file to an output file.  Return true if completed
        //Return false if not
        public bool TryRender(DateTime dateTime, int parkingIndex, string parkingName, List<int> departmentIds, string dateFormat, string language)
        {
            try
            {
                // Same one-minute extension as Render, so both entry points query the same moment.
                EndTime = dateTime.AddMinutes(1);
                DateFormat = dateFormat;
                Language = language;

                //Prepare file
                this.PrepareReport(parkingIndex, parkingName, departmentIds);

                if (!ValidateColumns())
                {
                    return false;
                }

                //Continue export
                return this.Reset();
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false rather than rethrown.
                FileLogBase.Log.ErrorFormat(StringTable.GetEntry188(), ex);
                return false;
            }
        }

        //Prepare file (headers, body)
        private void PrepareReport(int parkingIndex, string parkingName, List<int> departmentIds)
        {
            // Clears the shared table state first, so repeated calls do not append to an older
            // report.
            base.Reset();

            //Generate header
            this.GetUniquePath(StringTable.GetEntry189());
            // Four header columns, matching the five cells added per row minus none: entrance, two
            // name cells, plate, in that order.
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.CompanyColumnName(Language));
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.FirstNameColumnName(Language));
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.SurnameColumnName(Language));
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.LicencePlateColumnName(Language));

            //Get map of area id's to area names
            Dictionary<int, string> areas = Lookups.GetDepartmentNamesByIds(departmentIds);

            //Get all parking array for data we will use
            List<ReportTitle> parkingArrays = ParkingDatabase.GetParkingOccupancy(parkingIndex, EndTime, departmentIds);

            //Update entrance (so can be sorted by it later)
            this.SetRowLabels(parkingArrays, areas);

            //Sort data
            this.SortRows(parkingArrays);

            //Export to a file
            int lastEntranceId = -1;
            // Numbering restarts at 1 for each entrance id and advances only for rows with no name
            // at all.
            int visitorCounter = 1;
            foreach (ReportTitle line in parkingArrays)
            {
                //Reset visitor counter if new entrance
                if (lastEntranceId != line.Top())
                {
                    // Rows are sorted by label first, so rows with the same entrance arrive
                    // together and the reset happens once per entrance.
                    lastEntranceId = line.Top();
                    visitorCounter = 1;
                }

                // Each row adds entrance, two name cells and one final cell, matching the header
                // count.
                StartRow();

                //Parking entry entrance
                this.AddText(line.Label());

                //Personal data (or if missing replace with Visitor + id)
                if (line.Left() > 0)
                {
                    // Rows with Left above zero print both name fields as they are.
                    this.AddText(line.Title());
                    this.AddText(line.Subtitle());
                }
                else
                {
                    // Otherwise any name present is wrapped in the configured prefix and suffix;
                    // only rows with both names empty get a numbered visitor label.
                    if (!String.IsNullOrEmpty(line.Title()) ||
                        !String.IsNullOrEmpty(line.Subtitle()))
                    {
                        this.AddText(StringTable.GetEntry190() + line.Title() + StringTable.GetEntry191());
                        this.AddText(StringTable.GetEntry190() + line.Subtitle() + StringTable.GetEntry191());
                    }
                    else
                    {
                        this.AddText(LorvaTro.Logic.LanguageHandling.VisitorFieldValue(Language));
                        // The current number is printed, then the counter moves on.
                        this.AddText(String.Format(StringTable.GetEntry192(), visitorCounter++));
                    }
                }

                this.AddText(line.Footer());
            }
        }

        //Sort data by entrance name, then surname, then first name
        private void SortRows(List<ReportTitle> lines)
        {
            // Label, Subtitle and Title must be non-null; Equals on a null value throws, which
            // ends the export as a failure.
            lines.Sort(delegate (ReportTitle first, ReportTitle second)
            {
                //Sort is first by entrance, then by surname, then by first name
                if (first.Label().Equals(second.Label()))
                {
                    if (first.Subtitle().Equals(second.Subtitle()))
                    {
                        return first.Title().CompareTo(second.Title());
                    }

                    return first.Subtitle().CompareTo(second.Subtitle());
                }

                // Labels come from SetRowLabels, which must run before this sort.
                return first.Label().CompareTo(second.Label());
            });
        }

        //Update area names
        private void SetRowLabels(List<ReportTitle> undergroundAreas, Dictionary<int, string> areas)
        {
            foreach (ReportTitle undergroundArea in undergroundAreas)
            {
                // Ids missing from the lookup share one fallback label and sort together.
                undergroundArea.SetLabel(areas.ContainsKey(undergroundArea.Top()) ? areas[undergroundArea.Top()] : StringTable.GetEntry193());
            }
        }
    }
}
