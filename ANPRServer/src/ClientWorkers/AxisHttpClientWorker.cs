/*
 * Turns an Axis camera's multipart/form-data POST into one ANPRData and publishes it through the
 * shared worker interface. HandleRequest filters on method and content type, ParseData buffers the
 * body and walks the parts, and each known part fills a piece of the same ANPRData: the event JSON
 * gives device, plate, time, confidence, direction, country and plate box, image gives the
 * overview and image2 the cutout. Only the event part sets Time, so a post without it is logged
 * and dropped instead of published.
 */
using System;
using System.IO;
using System.Net;
using System.Drawing;
using System.Text;
using Newtonsoft.Json;
using HttpMultipartParser;
using System.Globalization;

using ANPRServer.DOAs;

namespace ANPRServer.ClientWorkers
{
    /// <summary>
    /// Parse incoming Axis ANPR http data.
    /// 
    /// see http://www.axis.com/partner_pages/vapix_library/?section=subjects#subj=anpr_recheck&sect=apireq
    /// </summary>
    public class AxisHttpClientWorker : BaseHttpClientWorker
    {
        public AxisHttpClientWorker(HttpListenerContext context, IWorkerCommon common)
            : base(context, common)
        { 
        }

        protected override void HandleRequest()
        {
            // Check correct method and content type (skip getLicensePlates)
            if (m_context.Request.HttpMethod.ToUpper() == "POST") 
            {
                // POSTs with other content are only logged and the method returns without parsing
                // or publishing; any other HTTP method is rejected below with 400.
                if (m_context.Request.ContentType == null || !m_context.Request.ContentType.StartsWith("multipart/form-data"))
                {
                    m_logger.Debug("Ignore message that is not multipart/form-data");
                    return;
                }
                // Else proceed
            }
            else
            {
                throw new HttpException(HttpStatusCode.BadRequest, "Invalid method");
            }

            // Handle resulting ANPR data
            ParseData();
        }

        private void ParseData()
        {
            ANPRData data = new ANPRData();

            // Write to byte stream for processing
            using (MemoryStream content = new MemoryStream())
            {
                m_context.Request.InputStream.CopyTo(content);  // don't need content anymore after this..
                if (m_common.IsDebug())
                {
                    content.Seek(0, SeekOrigin.End); // For Debug - Lenght is not accessible (System.NotSupportedException)
                    m_logger.DebugFormat("Post data length: {0} bytes", content.Length);
                }
                // CopyTo and the debug Seek both leave the position at the end, so rewinding is
                // needed or the parser would read an empty stream.
                content.Position = 0;

                // Parse multi-part-data
                var parser = MultipartFormDataParser.Parse(content);
                foreach (FilePart file in parser.Files)
                {
                    // Get other info
                    if (m_common.IsDebug())
                    {
                        m_logger.DebugFormat("Processing part {0} ({1})", file.Name, file.ContentType);
                    }
                    // Parts are handled in the order they arrive and all write into the same data
                    // object; any other part name is skipped.
                    switch (file.Name)
                    {
                        case "event":
                            HandleMeta(data, file);
                            break;
                        case "image":
                            HandleOverviewImage(data, file);
                            break;
                        case "image2":
                            HandlePlateImage(data, file);
                            break;
                        default:
                            m_logger.DebugFormat("Ignore unsupported part {0}", file.Name);
                            break;
                    }
                }
            }

            // Check received data
            if (data.Time == DateTime.MinValue)
            {
                // Time stays DateTime.MinValue unless an event part went through HandleMeta, which
                // sets it in every path, either parsed or to the current time.
                m_logger.Debug("Ignore unrecognized message");
                return;
            }

            // Publish data
            m_common.PublishNewANPRData(data);
        }

        private void HandleMeta(ANPRData data, FilePart file)
        {
            // Convert to right format
            string jsonString;
            using (MemoryStream ms = new MemoryStream())
            {
                // The whole part stream is copied and decoded as UTF-8 before deserializing.
                file.Data.CopyTo(ms);
                jsonString = Encoding.UTF8.GetString(ms.ToArray());
            }

            // Deserialize JSON into Axis ANPR object
            AxisAnprJson anpr = JsonConvert.DeserializeObject<AxisAnprJson>(jsonString);

            // Valid Axis JSON object?
            if (anpr == null || anpr.sensorProviderID == null || anpr.plateUTF8 == null)
            {
                // Both the device id and the plate text are required; an empty part also lands
                // here because deserializing it gives null.
                throw new HttpException(HttpStatusCode.BadRequest, "Not a valid Axis JSON object");
            }

            // Global
            data.DeviceName = anpr.sensorProviderID;
            data.LicensePlate = anpr.plateUTF8;
            try
            {
                // FFF takes up to three fraction digits and allows trailing ones to be absent,
                // e.g. "20200902 085119123" becomes 2 Sep 2020 08:51:19.123; a null or mismatching
                // value throws and falls back to the current time.
                data.Time = DateTime.ParseExact(anpr.datetime, "yyyyMMdd HHmmssFFF", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                m_logger.WarnFormat("Invalid time '{0}'; use current time instead", anpr.datetime);
                data.Time = DateTime.Now;
            }

            // Check for additional info
            double confidence;
            // The confidence arrives as a text fraction, e.g. "0.876" parses to 0.876, times 100
            // is 87.6, rounded to 88 for both plate and country; unparsable text or a value
            // outside 0 to 1 leaves both at their default 0.
            if (anpr.plateConfidence != null && Double.TryParse(anpr.plateConfidence, NumberStyles.Number, CultureInfo.InvariantCulture, out confidence))
            {
                if (confidence >= 0 && confidence <= 1)
                {
                    data.LicensePlateConfidence = (int)Math.Round(confidence * 100);
                    data.CountryConfidence = data.LicensePlateConfidence;
                }
            }
            if (anpr.carMoveDirection != null)
            {
                data.Direction = anpr.carMoveDirection;
            }
            if (anpr.plateCountry != null)
            {
                data.Country = NormalizeCountry(anpr.plateCountry);
            }
            else
            {
                data.Country = "XX";  // unknown country
            }
            if (anpr.plateCoordinates != null && anpr.plateCoordinates.Length == 4)
            {
                // The four values are read as x and y for the position, then the third and fourth
                // for the Size.
                data.CutoutImage = new ANPRCutoutImage()
                {
                    ImagePosition = new Point(anpr.plateCoordinates[0], anpr.plateCoordinates[1]),
                    ImageSize = new Size(anpr.plateCoordinates[2], anpr.plateCoordinates[3])
                };
            }
        }

        private void HandleOverviewImage(ANPRData data, FilePart file)
        {
            // Write to byte stream for processing
            using (MemoryStream ms = new MemoryStream())
            {
                file.Data.CopyTo(ms);

                byte[] imageBytes = ms.ToArray();

                // ImageData gets its own array from the buffer, while the size is computed from
                // imageBytes, which holds the same bytes.
                data.OverviewImage = new ANPRImage() 
                { 
                    ImageData = ms.ToArray(),
                    ImageSize = GetImageSize(imageBytes, "overview")
                };
            }
        }

        private void HandlePlateImage(ANPRData data, FilePart file)
        {
            // Write to byte stream for processing
            using (MemoryStream ms = new MemoryStream())
            {
                file.Data.CopyTo(ms);

                byte[] imageBytes = ms.ToArray();

                // Reusing an existing cutout keeps the position set by HandleMeta on the same
                // object; since HandleMeta assigns a new cutout, the position and image end up
                // together when event comes before image2.
                if (data.CutoutImage == null)
                {
                    data.CutoutImage = new ANPRCutoutImage();
                }
                data.CutoutImage.ImageData = ms.ToArray();
                data.CutoutImage.ImageSize = GetImageSize(imageBytes, "cutout");
            }
        }
    }
}
