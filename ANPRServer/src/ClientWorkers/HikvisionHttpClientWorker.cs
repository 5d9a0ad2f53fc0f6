using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Web;

using ANPRServer.DOAs;

namespace ANPRServer.ClientWorkers
{
	/**
	 * Client worker for handling client sockets for Hikvision servers over HTTP
	 */
	public class HikvisionHttpClientWorker : HikvisionBase
	{
		public HikvisionHttpClientWorker(HttpListenerContext context, IWorkerCommon common) : base(context, common)
		{
		}

		protected override void ParseData()
		{
			ANPRData anpr = new ANPRData();
			// The URL path is the device name, so "/cam01/" becomes "cam01"; a bare "/" gives an
			// empty name and the event is not published.
			anpr.DeviceName = m_context.Request.Url.LocalPath.Trim('/');

			/* The interesting data lays in URL parameters. The images are POSTed
			 * as JPG. We do some assumptions on the data format of the URL parameters.
			 * We don't have any live systems to test against so we base our implementation
			 * on the specs of the webservice mentioned in the Hikvision manual for ANPR */
			NameValueCollection query = HttpUtility.ParseQueryString(m_context.Request.Url.Query);
			string evType = "unknown";
			foreach (string key in query.Keys)
			{
				switch (key)
				{
					case "confidenceLevel":
						// A confidence that fails to parse falls back to 100, treating the read as
						// fully certain.
						int conf = 100;
						string confStr = query.Get(key);
						try
						{
							conf = int.Parse(confStr);
						}
						catch (Exception)
						{
							m_logger.WarnFormat("Invalid confidence '{0}'; use {1} instead", confStr, conf);
						}
						anpr.LicensePlateConfidence = conf;
						anpr.CountryConfidence = conf;
						break;
					case "country":
						anpr.Country = NormalizeCountry(query.Get(key));
						break;
					case "dateTime":
						string tStamp = query.Get(key);
						// An unescaped '+' in the query decodes to a space, so it is put back to
						// keep the offset readable.
						tStamp = tStamp.Replace(' ', '+'); // Plus space becomes '+sign' due to URL encoding
						try
						{
							// like this: 2019-04-12T09:49:19+00:00; parse in UTC mode ("Z" mode for Zulu time)
							anpr.Time = DateTime.Parse(tStamp, null, DateTimeStyles.RoundtripKind);
						}
						catch (Exception)
						{
							m_logger.WarnFormat("Invalid time '{0}'; use current time instead", tStamp);
							anpr.Time = DateTime.Now;
						}
						break;
					case "direction":
						anpr.Direction = query.Get(key);
						break;
					case "eventType":
						evType = query.Get(key);
						break;
					case "lane":
						string valStr = query.Get(key);
						try
						{
							// An unparsable lane leaves the lane at its default.
							anpr.Lane = int.Parse(valStr);
						}
						catch (Exception)
						{
							m_logger.WarnFormat("Invalid lane '{0}'; value ignored", valStr);
						}
						break;
					case "licensePlate":
						anpr.LicensePlate = query.Get(key);
						break;
					default:
						// Ignore for now. Some keys are still unknown.
						break;
				}
			}

			// The raw body is taken to be a single JPEG overview image; an empty body adds no
			// image.
			using (MemoryStream postStream = new MemoryStream())
			{
				m_context.Request.InputStream.CopyTo(postStream);
				byte[] buffer = postStream.ToArray();
				if (buffer.Length > 0)
				{
					anpr.OverviewImage = new ANPRImage();
					anpr.OverviewImage.ImageData = buffer;
					anpr.OverviewImage.ImageSize = GetImageSize(anpr.OverviewImage.ImageData, "overview");
				}
			}

			// Respond only if there is any data
			if ("vehicleDetection".Equals(evType) && !string.IsNullOrEmpty(anpr.DeviceName))
			{
				m_common.PublishNewANPRData(anpr);
			}
			else
			{
				m_logger.Debug("Ignore the event because of either a wrong type or is is without a device name");
			}
		}

		private int GetNumber(string value)
		{
			int result;
			if (int.TryParse(value, out result))
			{
				return result;
			}
			return -1;
		}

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
