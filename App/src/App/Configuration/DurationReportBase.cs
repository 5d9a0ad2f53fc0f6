using System;
using System.Collections.Generic;
using App.Contracts;
using App.Configuration;
using App.Keys;
using LorvaTro.Logic;

namespace App.Configuration
{
    //Export a parking duration summary
    public abstract class DurationReportBase : TableReportBase
    {
        //Class member variables
        protected LorvaTro.LocalDatabase.LocalParkingDB ParkingDatabase = null;
        /// <summary>
        /// Area-id-to-name lookup used to caption each location before sorting.
        /// </summary>
        protected IEventQueries Lookups = null;
        protected DateTime FromDate;
        protected DateTime ToDate;
        protected string DateFormat;
        protected string LanguageCulture;

        /// <summary>
        /// Supplied by the derived class; its result is what Render returns once the table is
        /// built.
        /// </summary>
        protected abstract string Separator();

        /// <summary>
        /// Supplied by the derived class; hides the base Reset, so PrepareReport calls base.Reset
        /// explicitly to reach the table's own reset.
        /// </summary>
        protected abstract bool Reset();

        //Provide a common constructor to ensure all parameters are correctly initialized
        public DurationReportBase(LorvaTro.LocalDatabase.LocalParkingDB localDatabase, IEventQueries areaNameHandling, string jobId) : base(jobId)
        {
            ParkingDatabase = localDatabase;
            Lookups = areaNameHandling;
        }

        //Export report.  Return output string if done
        //Return null if not
        public string Render(DateTime start, DateTime end, int parkingIndex, string parkingName, List<int> departmentIds, string dateFormat, string language)
        {
            // Any exception while building or writing is logged and turned into a null result, so
            // callers never see it thrown.
            try
            {
                FromDate = start;
                ToDate = end;
                // LanguageCulture drives every header and visitor label below.
                DateFormat = dateFormat;
                LanguageCulture = language;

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
                FileLogBase.Log.ErrorFormat(StringTable.GetEntry187(), ex);
                return null;
            }
        }

        //Export file to an output file.  Return true if completed
        //Return false if not
        public bool TryRender(DateTime start, DateTime end, int parkingIndex, string parkingName, List<int> departmentIds, string dateFormat, string language)
        {
            try
            {
                // Same preparation as Render; only the final step differs, writing out instead of
                // returning a string.
                FromDate = start;
                ToDate = end;
                DateFormat = dateFormat;
                LanguageCulture = language;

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
            // Clears the shared table state first, so a second Render on the same instance does
            // not append to the previous report.
            base.Reset();

            //Generate header
            this.GetUniquePath(StringTable.GetEntry189());
            // Header order must match the cell order added per row below: location, two name
            // cells, plate, duration, flag.
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.CompanyColumnName(LanguageCulture));
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.FirstNameColumnName(LanguageCulture));
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.SurnameColumnName(LanguageCulture));
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.LicencePlateColumnName(LanguageCulture));
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.ParkingTimeColumnName(LanguageCulture));
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.OverlappingEntriesColumnName(LanguageCulture));

            //Get map of area id's to area names
            Dictionary<int, string> areas = Lookups.GetDepartmentNamesByIds(departmentIds);

            //Get data
            ReportLayout parkingDurations = ParkingDatabase.GetParkingDurationData(FromDate, ToDate, parkingIndex, departmentIds, true);

            //Replace locationId with locationName
            this.SetSheetCaptions(parkingDurations, areas);

            //Sort data
            this.SortSheets(parkingDurations.Sheets());

            //Insert rows
            int lastLocationId = -1;
            // Numbering restarts at 1 for each location and advances only for rows with no name at
            // all, so the third anonymous car in an area is numbered 3.
            int visitorCounter = 1;
            foreach (ReportSheet parkingLocation in parkingDurations.Sheets())
            {
                //Reset visitor counter if new location
                if (lastLocationId != parkingLocation.Number())
                {
                    // Locations are already sorted by caption here, so each location's rows arrive
                    // together and the reset happens once per location.
                    lastLocationId = parkingLocation.Number();
                    visitorCounter = 1;
                }

                //Reshape and insert
                foreach (ReportGroup resultLine in parkingLocation.Groups())
                {
                    // Every row must add exactly the same number of cells as the header has
                    // columns.
                    StartRow();

                    //Parking entry location
                    this.AddText(parkingLocation.Caption());

                    //Personal data (or if missing replace with Visitor + id)
                    if (resultLine.Level() > 0)
                    {
                        // Rows with a level above zero print both name fields as they are.
                        this.AddText(resultLine.Description());
                        this.AddText(resultLine.Title());
                    }
                    else
                    {
                        // With a level of zero, any name present is wrapped in the configured
                        // prefix and suffix; only rows with both names empty get a numbered
                        // visitor label.
                        if (!String.IsNullOrEmpty(resultLine.Description()) ||
                            !String.IsNullOrEmpty(resultLine.Title()))
                        {
                            this.AddText(StringTable.GetEntry190() + resultLine.Description() + StringTable.GetEntry191());
                            this.AddText(StringTable.GetEntry190() + resultLine.Title() + StringTable.GetEntry191());
                        }
                        else
                        {
                            this.AddText(LorvaTro.Logic.LanguageHandling.VisitorFieldValue(LanguageCulture));
                            // Post-increment: the current number is printed, then the counter
                            // moves on for the next anonymous row.
                            this.AddText(String.Format(StringTable.GetEntry192(), visitorCounter++));
                        }
                    }

                    //Licence plate
                    this.AddText(resultLine.Name());

                    //Parking time
                    TimeSpan parkingTime = this.SumSlots(resultLine.Slots());
                    // The duration cell is the sum of all the row's slots, not a single span.
                    this.AddDuration(parkingTime);

                    //Overlapping entries
                    this.AddFlag(resultLine.IsEnabled());
                }
            }
        }

        //Sort locations by name, and the visitors in each by surname, then first name
        private void SortSheets(List<ReportSheet> locations)
        {
            //Sort visitors by surname, then first name
            foreach (ReportSheet parkingLocation in locations)
            {
                // Title and Description must be non-null here; Equals or CompareTo on a null value
                // throws, which Render turns into a null result.
                parkingLocation.Groups().Sort(delegate (ReportGroup first, ReportGroup second)
                {
                    //Sort is first by surname, then by first name
                    if (first.Title().Equals(second.Title()))
                    {
                        // Ties on Title fall back to Description, giving a two-level ordering.
                        return first.Description().CompareTo(second.Description());
                    }

                    return first.Title().CompareTo(second.Title());
                });
            }

            //Sort locations by name
            locations.Sort(delegate (ReportSheet first, ReportSheet second)
            {
                // Ordering needs captions, so SetSheetCaptions must run before this sort.
                return first.Caption().CompareTo(second.Caption());
            });
        }

        //Update location names
        private void SetSheetCaptions(ReportLayout model, Dictionary<int, string> locations)
        {
            //Set location name (must be set so can be sorted by name later)
            foreach (ReportSheet parkingLocation in model.Sheets())
            {
                // Ids missing from the lookup all receive the same fallback caption and therefore
                // sort together.
                parkingLocation.SetCaption(locations.ContainsKey(parkingLocation.Number()) ? locations[parkingLocation.Number()] : StringTable.GetEntry193());
            }
        }

        //Return Total Time List number sums
        private TimeSpan SumSlots(List<TimeSlot> list)
        {
            // Starts at zero, so a row with no slots shows a zero duration.
            TimeSpan sumOfList = new TimeSpan();
            foreach (TimeSlot timeValue in list)
            {
                // For example, slots of 1:30 and 0:45 sum to 2:15.
                sumOfList += timeValue.Offset();
            }

            return sumOfList;
        }
    }
}
