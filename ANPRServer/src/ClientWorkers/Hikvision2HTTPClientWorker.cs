/*
 * Parses Hikvision ANPR events sent as multipart/form-data. ParseData buffers the body, then walks
 * the parts by file name. The XML part fills device, time, plate, country and confidence through
 * HandleXML, and the two JPEG parts become the cutout and overview images. The result is published
 * only if an XML part was accepted, which is signalled by Time being set.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Xml.Serialization;

using HttpMultipartParser;

using ANPRServer.DOAs;
using log4net.Repository.Hierarchy;

namespace ANPRServer.ClientWorkers
{
	/**
	 * Client worker for handling client sockets for Hikvision servers over HTTP
	 */
	public class Hikvision2HttpClientWorker : HikvisionBase
	{
		public Hikvision2HttpClientWorker(HttpListenerContext context, IWorkerCommon common) : base(context, common)
		{
		}

		protected override void ParseData()
		{
			// Ignore if this is not a multipart/form-data
			if (m_context.Request.ContentType == null ||
				!m_context.Request.ContentType.StartsWith("multipart/form-data"))
			{
				m_logger.Debug("Ignore message that is not multipart/form-data");
				return;
			}

			var anpr = new ANPRData();

			// The body is copied into memory so its length can be logged and the parser can read
			// it from the start.
			using (MemoryStream postStream = new MemoryStream())
			{
				m_context.Request.InputStream.CopyTo(postStream);
				if (m_common.IsDebug())
				{
					postStream.Seek(0, SeekOrigin.End);
					m_logger.DebugFormat("Post data length: {0} bytes", postStream.Length);
				}
				postStream.Position = 0; // Rewind the post stream ready for parsing

				bool result = false;
				// Entry point to the form data. Parse it.
				MultipartFormDataParser parser = MultipartFormDataParser.Parse(postStream);
				foreach (FilePart file in parser.Files)
				{
					// Set when an XML part was rejected; reaching the next part then returns
					// without publishing.
					if (result)
					{
						// If the XML was not an ANPR event then we should ignore the rest
						return;
					}

					if (m_common.IsDebug())
					{
						m_logger.DebugFormat("Processing part {0} ({1})", file.Name, file.ContentType);
					}
					switch (file.Name)
					{
						case "anpr.xml":
							if (!HandleXML(anpr, file))
							{
								// Not a valid ANPR event, so the remaining parts are ignored
								result = true;
							}
							break;
						case "licensePlatePicture.jpg":
							HandlePlateImage(anpr, file);
							break;
						case "detectionPicture.jpg":
							HandleOverviewImage(anpr, file);
							break;
						default:
							// ignore
							m_logger.DebugFormat("Ignore unsupported part {0}", file.Name);
							break;
					}
				}
			}

			// No details received
			if (anpr.Time == DateTime.MinValue)
			{
				// Time stays MinValue unless HandleXML accepted an ANPR event, so image-only or
				// rejected messages stop here.
				m_logger.Debug("Ignore unrecognized message");
				return;
			}

			m_common.PublishNewANPRData(anpr);
		}

		private bool HandleXML(ANPRData data, FilePart file)
		{
			XmlSerializer ser = new XmlSerializer(typeof(Hikvision2Xml));
			Hikvision2Xml xml; // The deserialized XML document
			using (var reader = new XmlTextReaderIgnoreNamespace(file.Data))
			{
				// Malformed XML makes Deserialize throw, which ProcessRequest reports as a 500
				// reply.
				xml = (Hikvision2Xml)ser.Deserialize(reader);
			}

			if (xml == null)
			{
				m_logger.Debug("No valid XML found");
				return false;
			}
			// Only an eventDescription of exactly "ANPR" is accepted; returning false makes
			// ParseData drop the remaining parts.
			if (!"ANPR".Equals(xml.eventDescription))
			{
				m_logger.Debug("Ignore non ANPR event");
				return false;
			}

			data.DeviceName = xml.channelName;
			// DateTime.Parse converts a time with an offset to local time, e.g. 09:49:19+00:00
			// becomes 11:49:19 on a host two hours ahead of UTC. An unparsable value falls back to
			// the current time.
			try
			{
				// like this: 2019-04-12T09:49:19+00:00
				data.Time = DateTime.Parse(xml.dateTime);
			}
			catch (Exception)
			{
				m_logger.WarnFormat("Invalid time '{0}'; use current time instead", xml.dateTime);
				data.Time = DateTime.Now;
			}

			if (xml.ANPR != null)
			{
				data.LicensePlate = xml.ANPR.licensePlate;
				if (xml.ANPR.country != null)
				{
					data.Country = NormalizeCountry(xml.ANPR.country);
				}
				else
				{
					// "XX" marks an unknown country when the XML has none.
					data.Country = "XX";
				}
				// -1 means no confidence. It is used when the level is missing or not an integer,
				// and is copied to both the plate and the country confidence.
				int conf = -1;
				int tmp;
				if (xml.ANPR.confidenceLevel != null &&
					int.TryParse(xml.ANPR.confidenceLevel, out tmp))
				{
					conf = tmp;
				}
				data.LicensePlateConfidence = conf;
				data.CountryConfidence = conf;
			}

			return true;
		}

		/// <summary>
		/// Reads the whole part into memory and stores it as the cutout; its size comes from
		/// decoding the JPEG, or is null if that fails.
		/// </summary>
		private void HandlePlateImage(ANPRData data, FilePart file)
		{
			using (MemoryStream tmpStream = new MemoryStream())
			{
				file.Data.CopyTo(tmpStream);
				byte[] imageBytes = tmpStream.ToArray();
				data.CutoutImage = new ANPRCutoutImage()
				{
					ImageData = tmpStream.ToArray(),
					ImageSize = GetImageSize(imageBytes, "cutout")
				};
			}
		}

		/// <summary>
		/// Same steps as HandlePlateImage, but for the overview picture.
		/// </summary>
		private void HandleOverviewImage(ANPRData data, FilePart file)
		{
			using (MemoryStream tmpStream = new MemoryStream())
			{
				file.Data.CopyTo(tmpStream);
				byte[] imageBytes = tmpStream.ToArray();
				data.OverviewImage = new ANPRImage()
				{
					ImageData = tmpStream.ToArray(),
					ImageSize = GetImageSize(imageBytes, "overview")
				};
			}
		}

		private void HandleVehicleImage(ANPRData data, FilePart file)
		{
			
		}


        private void HandleNonMotorImage(ANPRData data, FilePart file)
        {

        }

        //helper methods

        private void dumpFile(FilePart file, string path)
		{
			using (FileStream bin = new FileStream(path, FileMode.Create))
			{
				file.Data.CopyTo(bin);
			}
		}
	}
}
