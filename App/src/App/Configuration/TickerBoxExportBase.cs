using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static LorvaTro.Logic.LanguageHandling;
using App.Contracts;
using App.Keys;

namespace App.Configuration
{
    //Generate an output file for a ticker box using the data handed to it
    internal abstract class TickerBoxExportBase : FileLogBase
    {
        //Private data
        protected string Language;
        /// <summary>
        /// Period stored for derived classes; nothing here filters Entries by it.
        /// </summary>
        protected DateTime StartTime;
        protected DateTime EndTime;

        //Values for log
        protected List<LorvaTro.DAO.TickerBoxEntry> Entries;

        //Provide any abstract methods (must be overridden, as base not initialized)
        //Generate file
        protected abstract string Build();

        //Export and write to a file
        protected abstract bool Validate();

        //Add headings to publish
        protected abstract void Fill();

        /// <summary>
        /// Returns the delimiter, which Quote treats as a character that forces quoting.
        /// </summary>
        protected string GetHeader()
        {
            return delimiter;
        }

        /// <summary>
        /// Hides the base method and only replaces the delimiter; the base constructor still uses
        /// the base version, so file naming is unaffected.
        /// </summary>
        protected new void GetUniquePath(string value)
        {
            delimiter = value;
        }

        //Fixed headings and those to publish
        private List<string> headings = new List<string>();
        /// <summary>
        /// Default delimiter until GetUniquePath replaces it.
        /// </summary>
        private string delimiter = StringTable.GetEntry51();

        //Provide a common constructor to ensure all parameters are correctly initialized
        public TickerBoxExportBase(
            List<LorvaTro.DAO.TickerBoxEntry> list,
            DateTime start,
            DateTime end,
            string fileName) : base(fileName)
        {
            // The list is stored as given; later changes by the caller show up here.
            Entries = list;
            StartTime = start;
            EndTime = end;
        }

        //Return true if base data is valid
        protected bool IsReady()
        {
            // Exactly three headings are required, matching MaxColumns and the three cases of
            // FormatField.
            if (headings.Count == 3 &&
                Entries != null &&
                Entries.Count > 0)
            {
                return true;
            }

            //Log reason
            int logCount = Entries == null ? -1 : Entries.Count;
            Log.Debug(StringTable.GetEntry52() + String.Format(StringTable.GetEntry53(), headings.Count) +
                String.Format(StringTable.GetEntry54(), logCount));
            return false;
        }

        //Less opportunity for error this way
        protected int MaxColumns()
        {
            // Must stay in step with the three fields in FormatField.
            return 3;
        }

        //Less opportunity for error this way
        protected int EntryCount()
        {
            return Entries.Count;
        }

        //Protected for derived class work
        protected List<string> Columns()
        {
            return headings;
        }

        //Return string in range.  Used
        //to output or display due to range
        protected string GetColumn(int index)
        {
            // Indexes at or above three return the fallback; a negative index still throws.
            if (index < MaxColumns())
            {
                return headings[index];
            }

            return StringTable.GetEntry55();
        }

        //Place access in derived class rather than public
        protected List<LorvaTro.DAO.TickerBoxEntry> GetEntries()
        {
            return Entries;
        }

        //Prepare headings in language culture
        protected new void NormalizeText(string languageCulture)
        {
            //Save language culture for time and message conversion
            Language = languageCulture;

            //Generate heading fields to write to output file
            headings.Clear();
            // Derived classes add their headings here through AddColumn.
            Fill();
        }

        //Store heading in array to return
        protected void AddColumn(string publishString)
        {
            headings.Add(publishString);
        }

        //Return data, with converted time/message if necessary
        protected string FormatField(int index, LorvaTro.DAO.TickerBoxEntry row)
        {
            // Field order: time, message type, message text.
            switch (index)
            {
                case 0:
                    return LorvaTro.Logic.LanguageHandling.GetDateString(row.time, Language);
                case 1:
                    return LorvaTro.Logic.LanguageHandling.GetMessageType(row.type, Language);
                case 2:
                    return row.msg;

                default:
                    return StringTable.GetEntry4();
            }
        }

        //Export file to an output file
        //Make public to allow printing of a report
        //Return true if completed
        //Return false if not
        public bool TryExport(string languageCulture, string fileName)
        {
            try
            {
                //Prepare data to process
                this.NormalizeText(languageCulture);

                //File name to use
                FilePath = fileName;

                //Now generate a file from the passed report details
                return this.Validate();
            }
            catch (Exception ex)
            {
                Log.ErrorFormat(StringTable.GetEntry56(), ex);
                return false;
            }
        }

        //Output String that would be needed to generate a file
        //Make public to allow printing of a report
        //Return null if not successful
        public string Export(string languageCulture)
        {
            try
            {
                //Prepare data to process
                this.NormalizeText(languageCulture);

                //Now generate the output from this report
                return this.Build();
            }
            catch (Exception ex)
            {
                Log.ErrorFormat(StringTable.GetEntry57(), ex);
                return null;
            }
        }

        //Special replacements for .csv table
        //Export to a file whilst ensuring description is enclosed by quotes around it
        protected string Quote(string description, bool addQuotes = true)
        {
            //Quotes to display as double quotes
            if (description != null)
            {
                // Fields containing the delimiter or any of the listed characters get their quote
                // characters doubled, as CSV requires.
                if (description.Contains(GetHeader()) ||
                    description.Contains(StringTable.GetEntry58()) ||
                    description.Contains(StringTable.GetEntry59()) ||
                    description.Contains(StringTable.GetEntry60()))
                {
                    //Add a preceding double quote
                    System.Text.StringBuilder stringOut = new System.Text.StringBuilder();
                    // With addQuotes false the quotes are still doubled but the field is not
                    // wrapped.
                    if (addQuotes)
                    {
                        stringOut.Append(StringTable.GetEntry58());
                    }

                    foreach (char character in description)
                    {
                        stringOut.Append(character);

                        //Double any quote characters together
                        if (character == '"')
                        {
                            stringOut.Append(StringTable.GetEntry58());
                        }
                    }

                    //And then add a trailing double quote
                    if (addQuotes)
                    {
                        stringOut.Append(StringTable.GetEntry58());
                    }

                    return stringOut.ToString();
                }
            }

            // Fields with no special characters are wrapped only when asked.
            if (description != null && addQuotes)
            {
                //Add some quotes to delimit and return
                return StringTable.GetEntry58() + description + StringTable.GetEntry58();
            }

            // Null becomes an empty-field value rather than throwing.
            if (description == null)
            {
                //Return empty field
                return StringTable.GetEntry4();
            }

            //Return unchanged
            return description;
        }
    }
}
