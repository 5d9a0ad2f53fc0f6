/*
 * Runs one HTTP request for a camera-specific worker and turns its outcome into a reply.
 * ProcessRequest logs the request, checks authentication through the shared IWorkerCommon, then
 * calls the virtual HandleRequest that subclasses override. Any exception becomes a status code
 * and a short text body. The output stream is closed last, whichever path was taken. GetImageSize
 * and NormalizeCountry are helpers the subclasses use while filling ANPRData.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;

using log4net;

using ANPRServer.DOAs;

namespace ANPRServer.ClientWorkers
{
	/**
	 * Base class for HTTP based client workers
	 */
	public class BaseHttpClientWorker
	{
		/// <summary>
		/// Set once in the constructor; subclasses read the request and write the reply through it.
		/// </summary>
		protected HttpListenerContext m_context;
		/// <summary>
		/// Shared services used here and by subclasses: the debug flag, the authentication check
		/// and publishing of ANPRData.
		/// </summary>
		protected IWorkerCommon m_common;

		protected static readonly ILog m_logger = LogManager.GetLogger("HttpClientWorker");

		public BaseHttpClientWorker(HttpListenerContext context, IWorkerCommon common)
		{
			m_context = context;
			m_common = common;
		}

		public void ProcessRequest()
		{
			m_logger.DebugFormat("--'{0}' on '{1}' from '{2}'--",
				m_context.Request.HttpMethod, m_context.Request.Url, m_context.Request.RemoteEndPoint);
			if (m_common.IsDebug())
			{
				// Lists all the header values
				if (m_context.Request.Headers != null)
				{
					foreach (string key in m_context.Request.Headers)
					{
						// Masks the value of a key spelled exactly "Authorization" so credentials
						// stay out of the debug log.
						string value = "Authorization".Equals(key) ?
							"<undisclosed>" : m_context.Request.Headers.Get(key);
						m_logger.DebugFormat("Header: '{0}'='{1}'", key, value);
					}
				}
			}

			try
			{
				// Authentication comes first: if it throws, HandleRequest is never called.
				m_common.CheckAuthentication(m_context);
				HandleRequest();
			}
			catch (HttpUnauthorizedException hh)
			{
				// An authentication challenge is answered with the exception's status code and
				// WWW-Authenticate value, so the client can repeat the request with credentials.
				m_context.Response.StatusCode = (int)hh.Code;
				m_context.Response.AddHeader("WWW-Authenticate", hh.WWWAuthHeaderVal);
				m_logger.Debug("Send auth requirement reply");
				byte[] buffer = Encoding.UTF8.GetBytes("Unauthorized");
				m_context.Response.OutputStream.Write(buffer, 0, buffer.Length);
			}
			catch (Exception ex)
			{
				HttpException httpEx;
				// An HttpException keeps the status its thrower chose; any other exception is
				// reported as 500 Internal Server Error.
				if (ex is HttpException)
				{
					httpEx = ex as HttpException;
				}
				else
				{
					httpEx = new HttpException(HttpStatusCode.InternalServerError, ex.Message);
				}
				try
				{
					m_context.Response.StatusCode = (int)httpEx.Code;
					// The body is the message plus the code, e.g. "Invalid method (code: 400)".
					byte[] buffer = Encoding.UTF8.GetBytes(string.Format("{0} (code: {1})", ex.Message, m_context.Response.StatusCode));
					m_context.Response.OutputStream.Write(buffer, 0, buffer.Length);
					m_logger.Error("Error processing request: " + ex.Message);
				}
				catch (Exception ex2)
				{
					// A failure while writing the error reply is only logged, so the stream close
					// below still runs.
					m_logger.ErrorFormat("Error while sending an error reply: {0} (after encountering an error: {1})", ex2.Message, ex.Message);
				}
			}

			// Closing the output stream ends the reply; this runs after success and after both
			// error paths, and any error from closing is ignored.
			try
			{
				// Close the response stream
				m_context.Response.OutputStream.Close();
			}
			catch { }

			m_logger.DebugFormat("--DONE (response code {0})", m_context.Response.StatusCode);
		}

		protected virtual void HandleRequest()
		{
		}

		/// <summary>
		/// Decodes the bytes as an image only to read its pixel size. Returns null when the bytes
		/// are null or cannot be decoded, and logs the latter with imgType as the label.
		/// </summary>
		protected Size? GetImageSize(byte[] imageBytes, string imgType)
		{
			if (imageBytes != null)
			{
				try
				{
					Image img = null;
					using (var tmpStream = new MemoryStream(imageBytes))
					{
						img = Image.FromStream(tmpStream);
					}
					if (img != null)
					{
						return img.Size;
					}
				}
				catch (Exception ex)
				{
					m_logger.WarnFormat("Failed to determine ({0}) image size: {1}", imgType, ex.Message);
				}
			}

			return null;
		}

		/// <summary>
		/// Maps an ISO 3166 alpha-3 code or an English country name to its two-letter code, e.g.
		/// "DEU" and "Germany" both give "DE". Any other value, including a two-letter code or
		/// null, is returned unchanged.
		/// </summary>
		protected string NormalizeCountry(string value)
		{
			switch (value)
			{
				case "ARM":
				case "Armenia":
					return "AM";
				case "ALB":
				case "Albania":
					return "AL";
				case "AUT":
				case "Austria":
					return "AT";
				case "AZE":
				case "Azerbaijan":
					return "AZ";
				case "BLR":
				case "Belarus":
					return "BY";
				case "BEL":
				case "Belgium":
					return "BE";
				case "BIH":
				case "Bosnia and Herzegovina":
					return "BA";
				case "BGR":
				case "Bulgaria":
					return "BG";
				case "HRV":
				case "Croatia":
					return "HR";
				case "CYP":
				case "Cyprus":
					return "CY";
				case "CZE":
				case "Czech Republic":
					return "CZ";
				case "DNK":
				case "Denmark":
					return "DK";
				case "EST":
				case "Estonia":
					return "EE";
				case "FIN":
				case "Finland":
					return "FI";
				case "FRA":
				case "France":
					return "FR";
				case "GEO":
				case "Georgia":
					return "GE";
				case "DEU":
				case "Germany":
					return "DE";
				case "GRC":
				case "Greece":
					return "GR";
				case "HUN":
				case "Hungary":
					return "HU";
				case "ISL":
				case "Iceland":
					return "IS";
				case "IRL":
				case "Ireland":
					return "IE";
				case "ISR":
				case "Israel":
					return "IL";
				case "ITA":
				case "Italy":
					return "IT";
				case "KAZ":
				case "Kazakhstan":
					return "KZ";
				case "KGZ":
				case "Kyrgyzstan":
					return "KG";
				case "LVA":
				case "Latvia":
					return "LV";
				case "LTU":
				case "Lithuania":
					return "LT";
				case "LUX":
				case "Luxembourg":
					return "LU";
				case "MLT":
				case "Malta":
					return "MT";
				case "MDA":
				case "Moldova":
					return "MD";
				case "MNG":
				case "Mongolia":
					return "MN";
				case "NLD":
				case "Netherlands":
					return "NL";
				case "PSE":
				case "Palestinian state":
					return "PS";
				case "POL":
				case "Poland":
					return "PL";
				case "PRT":
				case "Portugal":
					return "PT";
				case "ROU":
				case "Romania":
					return "RO";
				case "RUS":
				case "Russia":
					return "RU";
				case "SVK":
					return "SK";
				case "SVN":
				case "Slovenia":
					return "SI";
				case "ESP":
				case "Spain":
					return "ES";
				case "SWE":
				case "Sweden":
					return "SE";
				case "CHE":
				case "Switzerland":
					return "CH";
				case "TUR":
				case "Turkey":
					return "TR";
				case "UKR":
				case "Ukraine":
					return "UA";
				case "GBR":
				case "United Kingdom":
					return "GB";
				case "UZB":
				case "Uzbekistan":
					return "UZ";
				default:
					// Use the original value unmodified
					return value;
			}
		}
	}
}
