/*
 * Builds the floor-plan list from a folder tree holding one subfolder per page, named FP_1, FP_2
 * and so on. ReadWidgetCacheInformation walks these numbers in order and stops at the first folder
 * that is missing or lacks Floor.svg or Widgets.json. For each folder, ReadFloorPlan keeps the SVG
 * from its root tag onward, reads the page size and document name from its attributes and stores
 * the SVG as Base64, then the widget list is read from the JSON file.
 */
namespace LorvaTro.Logic
{
    using log4net;
    using Newtonsoft.Json;
    using LorvaTro.DAO;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    public static class FloorPlanUtils
    {
        private static readonly ILog m_logger = LogManager.GetLogger("FPSC");

        /// <summary>
        /// Fills the caller's list in place. A gap in numbering ends the scan; for example, with
        /// FP_1, FP_2 and FP_4 present only two plans are read. An SVG without a root tag or size
        /// also ends the scan and keeps the plans read so far, but an empty widget file makes the
        /// whole call return false.
        /// </summary>
        public static bool ReadWidgetCacheInformation(List<FloorPlan> lstFloorPlans, string floorPlanBaseFolder)
        {
            lstFloorPlans.Clear(); // remove old values

            // Dropping a trailing backslash keeps the joined path from having a doubled separator
            // before FP_n.
            if (floorPlanBaseFolder.EndsWith("\\"))
            {
                floorPlanBaseFolder = floorPlanBaseFolder.Substring(0, floorPlanBaseFolder.Length - 1);
            }
            for (int floorPlanNr = 1; ; floorPlanNr++)
            {
                // Forward slashes are used as separators and are accepted by the Windows file
                // APIs.
                string floorPlanWidgetsFolder = string.Format("{0}/FP_{1}", floorPlanBaseFolder, floorPlanNr);

                if (!CheckFolderAndFilePresence(floorPlanWidgetsFolder))
                {
                    break;
                }

                FloorPlan fp = ReadFloorPlan(floorPlanWidgetsFolder, floorPlanNr);
                if (fp == null)
                {
                    break; // Error already logged in the function ReadFloorPlan
                }

                lstFloorPlans.Add(fp);

                if (!ReadWidgetInfoFromJsonFile(floorPlanWidgetsFolder, fp))
                {
                    return false;
                }
            }
            return lstFloorPlans.Count > 0;
        }

        private static bool CheckFolderAndFilePresence(string widgetFolder)
        {
            bool foundFloorPlan = false;
            if (Directory.Exists(widgetFolder))
            {
                foundFloorPlan = true;

                if (!File.Exists(string.Format("{0}/Floor.svg", widgetFolder)))
                {
                    m_logger.WarnFormat("Missing file 'Floor.svg' in folder: {0}.", widgetFolder);
                    foundFloorPlan = false;
                }
                if (!File.Exists(string.Format("{0}/Widgets.json", widgetFolder)))
                {
                    m_logger.WarnFormat("Missing file 'Widgets.json in folder: {0}.", widgetFolder);
                    foundFloorPlan = false;
                }
            }
            return foundFloorPlan;
        }

        /// <summary>
        /// Any text before "&lt;svg" on its line or on earlier lines, such as an XML prolog, is
        /// dropped. The kept lines are joined with "\n", UTF-8 encoded and stored as Base64 in
        /// backgroundSvg. The plan's id is its folder number as text.
        /// </summary>
        private static FloorPlan ReadFloorPlan(string widgetFolder, int pageIdx)
        {
            string fileNameWAllPath = string.Format("{0}/Floor.svg", widgetFolder);
            string[] filelines = File.ReadAllLines(fileNameWAllPath);
            int matchLine = -1;
            int matchPos = -1;

            for (int i = 0; i < filelines.Length; i++)
            {
                matchPos = filelines[i].IndexOf("<svg");
                if (matchPos >= 0)
                {
                    matchLine = i;
                    break;
                }
            }

            if (matchLine == -1)
            {
                m_logger.WarnFormat("File: {0} doesn't contain a '<svg' tag.. ", fileNameWAllPath);
                return null;
            }

            List<string> lstFileContent = new List<string>();
            lstFileContent.Add(filelines[matchLine].Substring(matchPos));

            for (int i = matchLine + 1; i < filelines.Length; i++)
            {
                lstFileContent.Add(filelines[i]);
            }

            // Both sizes stay -1 unless each is found and parses.
            ReadWidthAndHeightFromSvg(lstFileContent, out int svgWidth, out int svgHeight);

            if (svgHeight == -1 || svgWidth == -1)
            {
                m_logger.WarnFormat("Could not find the width and or height in file: '{0}'.", fileNameWAllPath);
                return null;
            }

            FloorPlan fp = new FloorPlan();
            fp.height = svgHeight;
            fp.width = svgWidth;
            fp.id = pageIdx.ToString();
            fp.name = GetFloorPlanName(lstFileContent);

            fp.backgroundSvg = Convert.ToBase64String(
                Encoding.UTF8.GetBytes(string.Join("\n", lstFileContent)));

            m_logger.DebugFormat("Floorplan file: '{0}' successfully processed. Floorplan name: '{1}', width: {2}, height: {3}.",
                fileNameWAllPath, fp.name, fp.width, fp.height);

            return fp;
        }

        /// <summary>
        /// Scans from the root tag's line and stops as soon as both sizes are found; for example, a
        /// root line with width="210mm" height="297mm" gives 210 and 297.
        /// </summary>
        private static void ReadWidthAndHeightFromSvg(List<string> fileContent, out int svcWidth, out int svcHeight)
        {
            svcHeight = -1;
            svcWidth = -1;
            bool svgLineFound = false; // <svg was found and all properties on the next lines are processed (embedded applications can contain similar properties).
            for (int i = 0; i < fileContent.Count; i++)
            {
                bool isSvgLine = !svgLineFound && fileContent[i].Contains("<svg");
                svgLineFound = svgLineFound || isSvgLine;
                if (svgLineFound)
                {
                    int matchPos = fileContent[i].IndexOf("width=");
                    if (matchPos >= 0)
                    {
                        svcWidth = GetIntValueFromQuotedValue(fileContent[i].Substring(matchPos + "width=".Length));
                    }
                    matchPos = fileContent[i].IndexOf("height=");
                    if (matchPos >= 0)
                    {
                        svcHeight = GetIntValueFromQuotedValue(fileContent[i].Substring(matchPos + "height=".Length));
                    }

                    if (svcHeight >= 0 && svcWidth >= 0)  // Don't check '-1' (error) to prevent checking the full file (this will typically take seconds)
                    {
                        return;
                    }
                    else
                    {
                        // The root tag's own line is checked for sizes too; a later line that
                        // starts a new tag ends the search.
                        if (fileContent[i].Contains("<") && !isSvgLine)
                        {
                            // previously we bumped into new tag and so the 'width' and 'height' were not found.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the first docname attribute in the SVG; for example "Level1.svg" gives "Level1". If
        /// the value has no closing quote, the exception from GetValueFromQuotedValue reaches the
        /// caller of ReadWidgetCacheInformation.
        /// </summary>
        private static string GetFloorPlanName(List<string> fileContent)
        {
            foreach (string line in fileContent)
            {
                int matchPos = line.IndexOf("sodipodi:docname=");
                if (matchPos >= 0)
                {
                    return Path.GetFileNameWithoutExtension(GetValueFromQuotedValue(line.Substring(matchPos + "sodipodi:docname=".Length)));
                }
            }
            return "No-Name";
        }

        private static int GetIntValueFromQuotedValue(string quotedValue)
        {
            try
            {
                // A unit after the number, such as "100mm" or "10.5px", is dropped and a decimal
                // value is rounded; a relative size such as "100%" fails to parse and gives -1.
                Match size = Regex.Match(GetValueFromQuotedValue(quotedValue), @"^\s*(\d+(\.\d+)?)[a-z]*\s*$");
                return (int)Math.Round(Double.Parse(size.Groups[1].Value, CultureInfo.InvariantCulture));
            }
            catch
            {
                m_logger.WarnFormat("Could not parse value: '{0}'.", quotedValue);
                return -1;
            }
        }

        /// <summary>
        /// Returns the text between the first two double quotes and throws if there are fewer than
        /// two.
        /// </summary>
        private static string GetValueFromQuotedValue(string quotedValue)
        {
            int quote1 = quotedValue.IndexOf("\"");
            // The closing quote is searched after the first one. A string such as x"abc" gives the
            // value abc.
            int quote2 = quotedValue.IndexOf("\"", quote1 + 1);
            if (quote1 == -1 || quote2 == -1)
            {
                throw new Exception();
            }
            return quotedValue.Substring(quote1 + 1, quote2 - (quote1 + 1));
        }

        /// <summary>
        /// An empty or null widget list fails the read; the floor plan has already been added to
        /// the list by then.
        /// </summary>
        private static bool ReadWidgetInfoFromJsonFile(string widgetFolder, FloorPlan fp)
        {
            string fileNameWAllPath = string.Format("{0}/Widgets.json", widgetFolder);
            List<Widget> lstWidgets = JsonConvert.DeserializeObject<List<Widget>>(File.ReadAllText(fileNameWAllPath));
            if (lstWidgets == null || lstWidgets.Count == 0)
            {
                m_logger.WarnFormat("No widgets found in widget file: '{0}'", fileNameWAllPath);
                return false;
            }
            fp.widgets = lstWidgets;
            m_logger.DebugFormat("Widget file: '{0}' successfully processed. Num widgets found: {1}", fileNameWAllPath, lstWidgets.Count);
            return true;
        }
    }
}
