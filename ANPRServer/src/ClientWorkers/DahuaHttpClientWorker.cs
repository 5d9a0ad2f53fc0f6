/*
 * Receives Dahua camera notifications posted as JSON and answers each one with the device ID.
 * HandleRequest accepts only POST with a JSON content type and routes by exact request path. A
 * tollgate event goes to ParseAnpr, which builds an ANPRData from the picture metadata and base64
 * images and publishes it. A keep-alive goes to ParseAlive, which only extracts the device ID.
 * Whatever device name either one returns is echoed in a DahuaResponseJson body.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

using Newtonsoft.Json;

using ANPRServer.DOAs;

namespace ANPRServer.ClientWorkers
{
	/**
	 * Client worker for handling client sockets for Dahua servers over HTTP
	 */
	public class DahuaHttpClientWorker : BaseHttpClientWorker
	{
		/// <summary>
		/// Compared with RawUrl, which includes any query string, so a URL with parameters matches
		/// neither path.
		/// </summary>
		readonly string ANPR_URL = "/NotificationInfo/TollgateInfo";
		readonly string ALIVE_URL = "/NotificationInfo/KeepAlive";

		public DahuaHttpClientWorker(HttpListenerContext context, IWorkerCommon common) : base(context, common)
		{
		}

		protected override void HandleRequest()
		{
			if (m_context.Request.HttpMethod.ToUpper() == "POST")
			{
				if (m_context.Request.ContentType == null ||
					!m_context.Request.ContentType.Contains("application/json"))
				{
					// Thrown exceptions are turned into the reply status and body by
					// ProcessRequest in the base class.
					throw new HttpException(HttpStatusCode.BadRequest, "Invalid content type");
				}

				// Check which operation is being preformed by checking the Url
				string devName = null;
				if (string.Equals(m_context.Request.RawUrl, ANPR_URL))
				{
					// We received an ANPR event
					devName = ParseAnpr();
				}
				else if (string.Equals(m_context.Request.RawUrl, ALIVE_URL))
				{
					// We received a keep alive ping
					devName = ParseAlive();
				}
				else
				{
					// Ignore this request
					m_logger.Debug("Ignore irrelevant post data");
				}

				// An unmatched path leaves devName null, so the reply has an empty body and the
				// default status.
				if (!string.IsNullOrEmpty(devName))
				{
					// Send the device name back as result
					m_context.Response.ContentType = "application/json; charset=utf-8";
					var responseData = JsonConvert.SerializeObject(new DahuaResponseJson() { Result = true, DeviceID = devName });
					m_logger.DebugFormat("Response content: '{0}'", responseData);
					var responseBytes = Encoding.UTF8.GetBytes(responseData);
					m_context.Response.OutputStream.Write(responseBytes, 0, responseBytes.Length);
				}
			}
			else
			{
                throw new HttpException(HttpStatusCode.BadRequest, "Invalid method");
            }
		}

		private string ParseAnpr()
		{
			string body;

			// Handle post data
			using (var postStream = new StreamReader(m_context.Request.InputStream, m_context.Request.ContentEncoding))
			{
				body = postStream.ReadToEnd();
			}
			var data = JsonConvert.DeserializeObject<DahuaAnprJson>(body);

			// Picture holds all the event data; without it the body is rejected with 400.
			if (data == null || data.Picture == null)
			{
				throw new HttpException(HttpStatusCode.BadRequest, "Not a valid Dahua JSON object");
			}

			var anpr = new ANPRData();

			if (data.Picture.SnapInfo != null)
			{
				if (!string.IsNullOrEmpty(data.Picture.SnapInfo.DeviceID))
				{
					anpr.DeviceName = data.Picture.SnapInfo.DeviceID;
				}
				if (!string.IsNullOrEmpty(data.Picture.SnapInfo.AccurateTime))
				{
					// The FFF part accepts optional fraction digits, e.g. "2021-03-04 05:06:07.5".
					// The result has an unspecified Kind, and a parse failure leaves Time at
					// MinValue for the fallback below.
					try
					{
						// The time inside the request is sent without a timezone
						anpr.Time = DateTime.ParseExact(data.Picture.SnapInfo.AccurateTime, "yyyy-MM-dd HH:mm:ss.FFF", CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						m_logger.WarnFormat("Invalid observation time: '{0}'", data.Picture.SnapInfo.AccurateTime);
					}
				}
				if (!string.IsNullOrEmpty(data.Picture.SnapInfo.Direction))
				{
					anpr.Direction = data.Picture.SnapInfo.Direction;
				}
			}
			// Set default name
			if (string.IsNullOrWhiteSpace(anpr.DeviceName))
			{
				// Falls back to the sender's IP address when the event names no device, so the
				// reply always carries an ID.
				anpr.DeviceName = m_context.Request.RemoteEndPoint.Address.ToString();
			}
			// If the time could not be parsed then we use the current time as observation time
			if (anpr.Time == DateTime.MinValue)
			{
				// MinValue here means no usable time was parsed.
				anpr.Time = DateTime.Now;
			}

			if (data.Picture.Plate != null)
			{
				if (!string.IsNullOrEmpty(data.Picture.Plate.PlateNumber))
				{
					anpr.LicensePlate = data.Picture.Plate.PlateNumber;
				}
				anpr.LicensePlateConfidence = data.Picture.Plate.Confidence;
				// The box is [left, top, right, bottom]; e.g. [10, 20, 110, 60] gives position
				// (10, 20) and size 100 x 40. Any other length is skipped silently, while an empty
				// or inverted box only logs a warning.
				if (data.Picture.Plate.BoundingBox != null && data.Picture.Plate.BoundingBox.Length == 4)
				{
					int left = data.Picture.Plate.BoundingBox[0];
					int top = data.Picture.Plate.BoundingBox[1];
					int right = data.Picture.Plate.BoundingBox[2];
					int bottom = data.Picture.Plate.BoundingBox[3];

					if (left < right && top < bottom)
					{
						anpr.CutoutImage = new ANPRCutoutImage();
						anpr.CutoutImage.ImagePosition = new Point(left, top);
						anpr.CutoutImage.ImageSize = new Size(right - left, bottom - top);
					}
					else
					{
						m_logger.Warn("Ignore invalid or unset boundingbox data");
					}
				}
			}

			if (data.Picture.CutoutPic != null && !string.IsNullOrEmpty(data.Picture.CutoutPic.Content))
			{
				// Reuses the cutout created from the bounding box, so its position and size are
				// kept.
				if (anpr.CutoutImage == null)
				{
					anpr.CutoutImage = new ANPRCutoutImage();
				}
				// Resolve the '\/' characters which again pass a single '/' character
				string cutout = data.Picture.CutoutPic.Content.Replace(@"\/", @"/");
				// The replacement above reduces any remaining "\/" pair to "/" before decoding,
				// since a backslash is not a base64 character and would make the whole image fail.
				anpr.CutoutImage.ImageData = GetImageBytes(cutout, "cutout");
				// The decoded size is used only when the bounding box gave none; if decoding also
				// fails, the size stays null.
				if (!anpr.CutoutImage.ImageSize.HasValue)
				{
					anpr.CutoutImage.ImageSize = GetImageSize(anpr.CutoutImage.ImageData, "cutout");
				}
			}

			if (data.Picture.NormalPic != null && !string.IsNullOrEmpty(data.Picture.NormalPic.Content))
			{
				if (anpr.OverviewImage == null)
				{
					anpr.OverviewImage = new ANPRImage();
				}
				string overview = data.Picture.NormalPic.Content.Replace(@"\/", @"/");
				anpr.OverviewImage.ImageData = GetImageBytes(overview, "overview");
				// The overview has no box data, so its size always comes from decoding the image.
				anpr.OverviewImage.ImageSize = GetImageSize(anpr.OverviewImage.ImageData, "overview");
			}

			// Published before the reply is written; an exception from publishing becomes an error
			// reply instead of the device ID.
			m_common.PublishNewANPRData(anpr);

			return anpr.DeviceName;
		}

		private string ParseAlive()
		{
			// Handle post data
			string body;
			using (var postStream = new StreamReader(m_context.Request.InputStream, m_context.Request.ContentEncoding))
			{
				body = postStream.ReadToEnd();
			}
			string version = null;
			var data = JsonConvert.DeserializeObject<DahuaAliveJson>(body);
			// A null result or a missing DeviceID falls through to the remote address below.
			if (data != null && !string.IsNullOrEmpty(data.DeviceID))
			{
				version = data.DeviceID;
			}

			if (string.IsNullOrEmpty(version))
			{
				// If there was no device ID in the payload then use the remote address
				version = m_context.Request.RemoteEndPoint.Address.ToString();
			}

			return version;
		}

		/// <summary>
		/// Returns null for an empty string or for text that is not valid base64, logging only the
		/// latter. Callers then store a null ImageData, and GetImageSize returns null for it.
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
