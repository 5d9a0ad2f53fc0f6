using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using System.Globalization;

using ANPRServer.DOAs;

namespace ANPRServer.ClientWorkers
{
    /// <summary>
    /// Parse incoming Avutec ANPR http data.
    /// </summary>
    public class AvutecHttpClientWorker : BaseHttpClientWorker
    {
        public AvutecHttpClientWorker(HttpListenerContext context, IWorkerCommon common)
            : base(context, common)
        { 
        }

        protected override void HandleRequest()
        {
            // Check correct method and content type
            if (m_context.Request.HttpMethod.ToUpper() == "POST")
            {
                // Contains rather than equality lets parameters such as a charset follow the media
                // type. The null check must come first, or Contains would throw on a missing
                // header.
                if (m_context.Request.ContentType == null || !m_context.Request.ContentType.Contains("application/json"))
                {
                    throw new HttpException(HttpStatusCode.BadRequest, "Invalid content type");
                }
                // Else proceed
            }
            else
            {
                throw new HttpException(HttpStatusCode.BadRequest, "Invalid method");
            }

            // Handle resulting Avutec JSON data
            ParseAnpr();
        }

        /// <summary>
        /// Throws HttpException 400 when the body is not JSON with at least unit_id and
        /// license_plate. Otherwise it publishes exactly one ANPRData.
        /// </summary>
        private void ParseAnpr()
        {
            // Get full json string
            string json;
            // Decodes the body with the encoding the request declares, not a fixed UTF-8.
            using (var reader = new StreamReader(m_context.Request.InputStream, m_context.Request.ContentEncoding))
            {
                json = reader.ReadToEnd();
            }

            // Deserialize JSON into Avutec ANPR object
            AvutecAnprJson anpr = JsonConvert.DeserializeObject<AvutecAnprJson>(json);

            // Valid Avutec JSON object? (minimum 'unit_id' and 'license_plate')
            if (anpr == null || anpr.unit_id == null || anpr.license_plate == null)
            {
                throw new HttpException(HttpStatusCode.BadRequest, "Not a valid Avutec JSON object");
            }

            // Write extracted anpr object
            ANPRData data = new ANPRData();

            // device name is taken from url. If no device name is in the url, take from name or ip
            data.DeviceName = m_context.Request.Url.AbsolutePath.Trim('/');
            // Device name fallback order is URL path, then the JSON name, then the sender's IP
            // address.
            if (string.IsNullOrEmpty(data.DeviceName))
            {
                data.DeviceName = anpr.name;
            }
            if (string.IsNullOrEmpty(data.DeviceName))
            {
                data.DeviceName = m_context.Request.RemoteEndPoint.Address.ToString();
            }

            // Timestamp (if not able to parse -> current time)
            // 2020-09-02T08:51:19Z
            DateTime timestamp = DateTime.MinValue;
            if (!string.IsNullOrEmpty(anpr.timestamp))
            {
                // Conversion with format
                if (!DateTime.TryParseExact(anpr.timestamp, "yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture, DateTimeStyles.None, out timestamp))
                {
                    m_logger.WarnFormat("Invalid observation time: '{0}'", anpr.timestamp);
                }
            }
            // TryParseExact sets timestamp to MinValue on failure, so a missing and an unparsable
            // timestamp both end up as the current local time. The trailing Z in the format is
            // matched literally, so no zone conversion is applied.
            if (timestamp == DateTime.MinValue)
            {
                timestamp = DateTime.Now;
            }
            data.Time = timestamp;

            // AXIS VIEWER - new 2023
            if (anpr.image_context != null)
            {
                // When image_context is present it is the overview and image is the cutout.
                // Without it, image alone is treated as the overview.
                data.OverviewImage = new ANPRImage();
                data.OverviewImage.ImageData = GetImageBytes(anpr.image_context, "overview");
                // ImageData may be null here when the field is not valid base64.
                data.OverviewImage.ImageSize = GetImageSize(data.OverviewImage.ImageData, "overview");

                // Cutout can also be null
                if (anpr.image != null)
                {
                    data.CutoutImage = new ANPRCutoutImage();
                    data.CutoutImage.ImageData = GetImageBytes(anpr.image, "cutout");
                    data.CutoutImage.ImageSize = GetImageSize(data.CutoutImage.ImageData, "cutout");
                }
            }
            // DEBUG VIEWER - old 2022
            else if (anpr.image != null)
            {
                data.OverviewImage = new ANPRImage();
                data.OverviewImage.ImageData = GetImageBytes(anpr.image, "overview");
                data.OverviewImage.ImageSize = GetImageSize(data.OverviewImage.ImageData, "overview");
            }

            // License plate and license plate confidence
            if (!string.IsNullOrEmpty(anpr.license_plate))
            {
                // (ES/OCR) e.g. '15_10000.FRK-62G'
                string[] elements = anpr.license_plate.Split(new char[] { '.' }, 2);  // plate could contain 'points'
                // Example: '15_10000.FRK-62G' splits at the first '.' only, into '15_10000' and
                // 'FRK-62G', which gives plate 'FRK62G'. Any later dots stay in the plate. Without
                // a dot, the whole string is the plate.
                string licensePlate = (elements.Length == 2) ? elements[1] : elements[0];  // if no '.' is used, seems to be origin instead of datetime
                data.LicensePlate = licensePlate.Replace("-", "");
            }
            // An absent confidence deserializes as 0 and leaves both confidences at their default.
            if (anpr.confidence > 0)
            {
                data.LicensePlateConfidence = anpr.confidence;
                data.CountryConfidence = anpr.confidence;  // Country in same confidence as plate
            }

            // Country
            if (!string.IsNullOrEmpty(anpr.country))
            {
                data.Country = anpr.country;
            }

            // Publish to whomever...
            m_common.PublishNewANPRData(data);
        }

        /// <summary>
        /// Get the bytes from a base64 encoded image.
        /// Returns null on error.
        /// </summary>
        /// <param name="base64"></param>
        /// <param name="imgType"></param>
        /// <returns></returns>
        private byte[] GetImageBytes(string base64, string imgType)
        {
            // Returns null for a null, empty or non-base64 string, so callers must accept null
            // ImageData.
            byte[] img_bytes = null;
            if (!string.IsNullOrEmpty(base64))
            {
                try
                {
                    img_bytes = Convert.FromBase64String(base64);
                }
                catch (Exception)
                {
                    m_logger.WarnFormat("Image ({0}) field is not base64", imgType);
                }
            }
            return img_bytes;
        }
    }
}
