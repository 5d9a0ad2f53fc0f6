/*
 * Receives Tattile camera transits posted as JSON and publishes each one as ANPRData.
 * HandleRequest admits only POST with a JSON content type. ParseAnpr then requires device, transit
 * and plate objects and combines the timestamp with the device time zone. It also decodes the
 * base64 overview and cutout images and applies the plate text, score, country and bounding box
 * before publishing. Nothing is written to the body on success, so the reply is empty.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;

using Newtonsoft.Json;

using ANPRServer.DOAs;

namespace ANPRServer.ClientWorkers
{
	/**
	 * Client worker for handling client sockets for Tattile servers over HTTP
	 */
	public class TattileHttpClientWorker : BaseHttpClientWorker
	{
		public TattileHttpClientWorker(HttpListenerContext context, IWorkerCommon common) : base(context, common)
		{
		}

		protected override void HandleRequest()
		{
			if (m_context.Request.HttpMethod.ToUpper() == "POST")
			{
				if (m_context.Request.ContentType == null ||
					!m_context.Request.ContentType.Contains("application/json"))
				{
					throw new HttpException(HttpStatusCode.BadRequest, "Invalid content type");
				}

				ParseAnpr();
			}
			else
			{
                throw new HttpException(HttpStatusCode.BadRequest, "Invalid method");

            }
		}

        private void ParseAnpr()
        {
            string body;

            // Handle post data
            using (var postStream = new StreamReader(m_context.Request.InputStream, m_context.Request.ContentEncoding))
            {
                body = postStream.ReadToEnd();
            }
            var data = JsonConvert.DeserializeObject<TattileAnprJson>(body);

            // All three objects must be present, though the fields inside them may be empty;
            // otherwise the request gets 400.
            if (data == null || data.device == null || data.transit == null || data.plate == null)
            {
                throw new HttpException(HttpStatusCode.BadRequest, "Not a valid Tattile JSON object");
            }

            var anpr = new ANPRData();

            if (!string.IsNullOrEmpty(data.device.host_name))
            {
                anpr.DeviceName = data.device.host_name;
            }
            else
            {
                anpr.DeviceName = m_context.Request.RemoteEndPoint.Address.ToString();
            }

            //Resolve observation time, which may need a timezone applied
            string offset = "+00:00";
            if (!string.IsNullOrEmpty(data.device.time_zone))
            {
                // A zone such as "+0130" becomes "+01:30" for the zzz pattern; a missing or
                // non-matching zone keeps "+00:00".
                var r = new Regex(@"^([-+])(\d{2})(\d{2})");
                var m = r.Match(data.device.time_zone);
                if (m != null && m.Success)
                {
                    offset = string.Format("{0}{1}:{2}", m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value);
                }
            }
            DateTime observationTime = DateTime.MinValue;
            // The timestamp with the offset appended, e.g. "2021-05-06_07:08:09.123+01:30", is
            // converted to local time. An empty timestamp skips both the parse and the warning,
            // and a failed parse leaves MinValue.
            if (!string.IsNullOrEmpty(data.transit.timestamp) &&
                !DateTime.TryParseExact(data.transit.timestamp + offset, "yyyy-MM-dd_HH:mm:ss.FFFzzz",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out observationTime))
            {
                m_logger.WarnFormat("Invalid observation time: '{0}'", data.transit.timestamp);
            }
            // If the time could not be parsed with offset then we use the current time as observation time
            if (observationTime == DateTime.MinValue)
            {
                // Both an empty timestamp and an unparsable one end up here.
                observationTime = DateTime.Now;
            }
            anpr.Time = observationTime;

            // An empty string still creates the image object, but its data and size are null.
            if (data.transit.overview != null)
            {
                anpr.OverviewImage = new ANPRImage();
                anpr.OverviewImage.ImageData = GetImageBytes(data.transit.overview, "overview");
                anpr.OverviewImage.ImageSize = GetImageSize(anpr.OverviewImage.ImageData, "overview");
            }

            if (data.transit.cutout != null)
            {
                anpr.CutoutImage = new ANPRCutoutImage();
                anpr.CutoutImage.ImageData = GetImageBytes(data.transit.cutout, "cutout");
                anpr.CutoutImage.ImageSize = GetImageSize(anpr.CutoutImage.ImageData, "cutout");
            }

            if (!string.IsNullOrEmpty(data.plate.text))
            {
                anpr.LicensePlate = data.plate.text;
            }
            // A score of zero or below leaves both confidences unset.
            if (data.plate.score > 0)
            {
                anpr.LicensePlateConfidence = data.plate.score;
                anpr.CountryConfidence = data.plate.score;
            }
            if (!string.IsNullOrEmpty(data.plate.country))
            {
                // The country is stored as sent, without passing through NormalizeCountry.
                anpr.Country = data.plate.country;
            }
            // This runs after the images, so a valid box size replaces the size decoded from the
            // cutout. The position is always taken, even when the box is invalid. For example,
            // top_left (10, 20) and bottom_right (110, 60) give size 100 x 40.
            if (data.plate.bounding_box != null && data.plate.bounding_box.top_left != null && data.plate.bounding_box.bottom_right != null)
            {
                if (anpr.CutoutImage == null)
                {
                    anpr.CutoutImage = new ANPRCutoutImage();
                }
                int left = data.plate.bounding_box.top_left.x;
                int top = data.plate.bounding_box.top_left.y;
                int right = data.plate.bounding_box.bottom_right.x;
                int bottom = data.plate.bounding_box.bottom_right.y;
                anpr.CutoutImage.ImagePosition = new Point(left, top);

                if (left < right && top < bottom)
                {
                    anpr.CutoutImage.ImageSize = new Size(right - left, bottom - top);
                }
                else
                {
                    m_logger.Warn("Ignore invalid or unset boundingbox data");
                }
            }

            m_common.PublishNewANPRData(anpr);
        }

        /// <summary>
        /// Returns null for an empty string or for invalid base64, logging only the latter.
        /// </summary>
        private byte[] GetImageBytes(string base64, string imgType)
        {
            byte[] result = null;

            if (!string.IsNullOrEmpty(base64))
            {
                try
                {
                    result = Convert.FromBase64String(base64);
                }
                catch (Exception)
                {
                    m_logger.WarnFormat("Image ({0}) field is not base64", imgType);
                }
            }

            return result;
        }		
	}
}
