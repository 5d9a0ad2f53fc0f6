using System;
using System.Collections.Generic;
using System.Linq;
using static LorvaTro.Logic.LanguageHandling;
using App.Contracts;
using App.Configuration;
using App.Keys;

namespace App.Configuration
{
    //Export a parking presence summary
    public abstract class PresenceReportBase : TableReportBase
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
        /// explicitly.
        /// </summary>
        protected abstract bool Reset();

        //Provide a common constructor to ensure all parameters are correctly initialized
        public PresenceReportBase(LorvaTro.LocalDatabase.LocalParkingDB localDatabase, IEventQueries areaNameHandling, string jobId) : base(jobId)
        {
            ParkingDatabase = localDatabase;
            Lookups = areaNameHandling;
        }

        //Export report.  Return output string if done
        //Return null if not
        public string Render(DateTime start, DateTime end, int parkingIndex, string parkingName, List<int> departmentIds, string dateFormat, string language)
        {
            // Any exception is logged and turned into a null result.
            try
            {
                FromDate = start;
                ToDate = end;
                DateFormat = dateFormat;
                // The language is used for every header and visitor label.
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
                FileLogBase.Log.ErrorFormat(StringTable.GetEntry194(), ex);
                return null;
            }
        }

        //Export file to an output file.  Return true if completed
        //Return false if not
        public bool TryRender(DateTime start, DateTime end, int parkingIndex, string parkingName, List<int> departmentIds, string dateFormat, string language)
        {
            try
            {
                // Same preparation as Render; only the final step differs.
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
            // Clears the shared table state first, so repeated calls do not append to an older
            // report.
            base.Reset();

            //Generate header
            this.GetUniquePath(StringTable.GetEntry189());
            // Seven header columns in the order of the per-row cells: location, two names, plate,
            // start, end, duration.
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.CompanyColumnName(LanguageCulture));
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.FirstNameColumnName(LanguageCulture));
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.SurnameColumnName(LanguageCulture));
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.LicencePlateColumnName(LanguageCulture));
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.ParkingStartTimeColumnName(LanguageCulture));
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.ParkingEndTimeColumnName(LanguageCulture));
            this.NormalizeText(LorvaTro.Logic.LanguageHandling.ParkingTimeColumnName(LanguageCulture));

            //Get map of area id's to area names
            Dictionary<int, string> areas = Lookups.GetDepartmentNamesByIds(departmentIds);

            //Get data
            ReportSet parkingPresences = ParkingDatabase.GetParkingPresenceData(FromDate, ToDate, parkingIndex, departmentIds, true);

            //Replace locationId with locationName
            this.SetBlockCaptions(parkingPresences, areas);

            //Sort data
            this.SortBlocks(parkingPresences.Blocks());

            //Insert rows
            int lastLocationId = -1;
            // Numbering restarts at 1 per location and advances once per row, not per visitor, for
            // nameless visitors.
            int visitorCounter = 1;
            foreach (ReportBlock presenceLocation in parkingPresences.Blocks())
            {
                //Reset visitor counter if new location
                if (lastLocationId != presenceLocation.Index())
                {
                    // Blocks are sorted by caption, so a location's blocks arrive together and the
                    // reset happens once per location.
                    lastLocationId = presenceLocation.Index();
                    visitorCounter = 1;
                }

                //Reshape and insert
                foreach (ReportItem presenceNumber in presenceLocation.Items())
                {
                    // One output row per date range, so a car that entered twice gives two rows
                    // that repeat the personal and plate cells.
                    foreach (DateRange presenceEvent in presenceNumber.Ranges())
                    {
                        StartRow();

                        this.AddText(presenceLocation.Caption());

                        //Personal data (or if missing replace with Visitor + id)
                        if (presenceNumber.Level() > 0)
                        {
                            this.AddText(presenceNumber.Label());
                            this.AddText(presenceNumber.Title());
                        }
                        else
                        {
                            // With a level of zero, any name present is wrapped in the configured
                            // prefix and suffix; only items with both names empty get a numbered
                            // label.
                            if (!String.IsNullOrEmpty(presenceNumber.Label()) ||
                                !String.IsNullOrEmpty(presenceNumber.Title()))
                            {
                                this.AddText(StringTable.GetEntry190() + presenceNumber.Label() + StringTable.GetEntry191());
                                this.AddText(StringTable.GetEntry190() + presenceNumber.Title() + StringTable.GetEntry191());
                            }
                            else
                            {
                                this.AddText(LorvaTro.Logic.LanguageHandling.VisitorFieldValue(LanguageCulture));
                                // Because this sits inside the range loop, a nameless car with
                                // three ranges takes three consecutive numbers.
                                this.AddText(String.Format(StringTable.GetEntry192(), visitorCounter++));
                            }
                        }

                        //Licence plate
                        this.AddText(presenceNumber.Name());

                        //Presence times
                        this.AddDateTime(presenceEvent.Start());
                        this.AddDateTime(presenceEvent.End());
                        // The duration is derived from the same range, e.g. 08:10 to 17:40 gives
                        // 9:30.
                        this.AddDuration(this.GetDuration(presenceEvent));
                    }
                }
            }
        }

        //Sort locations by name, and the visitors in each by surname, then first name
        private void SortBlocks(List<ReportBlock> locations)
        {
            //Sort visitors by surname, then first name
            foreach (ReportBlock presenceLocation in locations)
            {
                // Title and Label must be non-null; Equals or CompareTo on a null value throws and
                // ends the export as a failure.
                presenceLocation.Items().Sort(delegate (ReportItem first, ReportItem second)
                {
                    //Sort is first by surname, then by first name
                    if (first.Title().Equals(second.Title()))
                    {
                        return first.Label().CompareTo(second.Label());
                    }

                    return first.Title().CompareTo(second.Title());
                });
            }

            //Sort locations by name
            locations.Sort(delegate (ReportBlock first, ReportBlock second)
            {
                // Ordering needs captions, so SetBlockCaptions must run before this sort.
                return first.Caption().CompareTo(second.Caption());
            });
        }

        //Update location names
        private void SetBlockCaptions(ReportSet model, Dictionary<int, string> locations)
        {
            //Set location name (must be set so can be sorted by name later)
            foreach (ReportBlock presenceLocation in model.Blocks())
            {
                // Ids missing from the lookup share one fallback caption and sort together.
                presenceLocation.SetCaption(locations.ContainsKey(presenceLocation.Index()) ? locations[presenceLocation.Index()] : StringTable.GetEntry193());
            }
        }

        //Return Total Time for presence events (in and out)
        private TimeSpan GetDuration(DateRange v)
        {
            // Negative if End precedes Start; no clamping is applied.
            return v.End() - v.Start();
        }
    }
}
