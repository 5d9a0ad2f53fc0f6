/*
 * Turns one HTTP POST, PUT or PATCH body of twelve newline-separated fields into an ANPRData
 * record and publishes it through the shared IWorkerCommon. HandleRequest rejects any other
 * method, and ParseData reads the whole body and checks the field count before filling any value.
 * Numbers that are empty or unparsable become -1 through GetNumber, and that value decides whether
 * a plate position or size is kept. Images arrive as base64 text, which GetImageBytes decodes to
 * bytes, or to null when decoding fails.
 */
using log4net;
using System;
using System.Drawing;
using System.IO;
using System.Net;
using ANPRServer.DOAs;

namespace ANPRServer.ClientWorkers
{
    public class NedapLumoHttpClientWorker : BaseHttpClientWorker
    {
        /// <summary>
        /// The body must split into exactly this many lines, and each POS_ constant is the
        /// zero-based index of its field.
        /// </summary>
        private readonly int NR_FIELDS = 12;
        private readonly int POS_DEV_NAME = 0;
        private readonly int POS_TIME = 1;
        private readonly int POS_PLATE = 2;
        private readonly int POS_PLATE_CONF = 3;
        private readonly int POS_COUNTRY = 4;
        private readonly int POS_COUNTRY_CONF = 5;
        private readonly int POS_PLATE_X = 6;
        private readonly int POS_PLATE_Y = 7;
        private readonly int POS_PLATE_WIDTH = 8;
        private readonly int POS_PLATE_HEIGHT = 9;
        private readonly int POS_CUTOUT_IMG = 10;
        private readonly int POS_OVERVIEW_IMG = 11;

        public NedapLumoHttpClientWorker(HttpListenerContext context, IWorkerCommon common) : base(context, common)
        {

        }

        protected override void HandleRequest()
        {
            // Upper-casing makes the method check case-insensitive, so "post" is accepted as well.
            string method = m_context.Request.HttpMethod.ToUpper();
            if(method == "POST" || method == "PUT" || method == "PATCH")
            {
                ParseData();
            }
            else
            {
                throw new HttpException(HttpStatusCode.BadRequest, "Invalid method");
            }
        }

        private void ParseData()
        {
            string value;
            // The body is decoded with the request's declared content encoding before it is split.
            using (StreamReader reader = new StreamReader(m_context.Request.InputStream, m_context.Request.ContentEncoding))
            {
                value = reader.ReadToEnd();
            }

            // Only '\n' separates fields, so a body ending in a newline yields an extra empty
            // element, for example thirteen instead of twelve, and is rejected.
            string[] values = value.Split('\n');
            if (values.Length != NR_FIELDS)
            {
                throw new HttpException(HttpStatusCode.BadRequest, string.Format("Invalid number of fields: {0}", values.Length));
            }

            ANPRData data = new ANPRData();
            // An empty device name falls back to the client's IP address.
            if(!string.IsNullOrEmpty(values[POS_DEV_NAME]))
            {
                data.DeviceName = values[POS_DEV_NAME];
            }
            else
            {
                data.DeviceName = m_context.Request.RemoteEndPoint.Address.ToString();
            }

            try
            {
                // A time that cannot be parsed does not reject the request; a warning is logged
                // and the server's local current time is used instead.
                data.Time = DateTime.Parse(values[POS_TIME]);
            }
            catch(Exception)
            {
                m_logger.WarnFormat("Invalid time '{0}'; use current time instead", values[POS_TIME]);
                data.Time = DateTime.Now;
            }

            data.LicensePlate = values[POS_PLATE];
            data.LicensePlateConfidence = GetNumber(values[POS_PLATE_CONF]);
            data.Country = values[POS_COUNTRY];
            data.CountryConfidence = GetNumber(values[POS_COUNTRY_CONF]);

            // Coordinates are kept only when both are non-negative, so X "120" with an empty Y
            // gives -1 for Y and leaves no position.
            int plateX = GetNumber(values[POS_PLATE_X]);
            int plateY = GetNumber(values[POS_PLATE_Y]);
            Point? position = null;
            if (plateX >= 0 && plateY >= 0)
            {
                position = new Point(plateX, plateY);
            }
            int width = GetNumber(values[POS_PLATE_WIDTH]);
            int height = GetNumber(values[POS_PLATE_HEIGHT]);
            Size? cutoutSize = null;
            if (width >= 0 && height >= 0)
            {
                cutoutSize = new Size(width, height);
            }
            byte[] cutoutImage = null;
            if (!string.IsNullOrEmpty(values[POS_CUTOUT_IMG]))
            {
                cutoutImage = GetImageBytes(values[POS_CUTOUT_IMG], "cutout");
            }
            // The cutout is created when any one of position, size or image is present. Its size
            // is taken from the sent width and height when both are valid, and otherwise from the
            // decoded image bytes.
            if(position.HasValue || cutoutSize.HasValue || cutoutImage != null)
            {
                data.CutoutImage = new ANPRCutoutImage();
                data.CutoutImage.ImagePosition = position;
                data.CutoutImage.ImageData = cutoutImage;
                if(cutoutSize.HasValue)
                {
                    data.CutoutImage.ImageSize = cutoutSize;
                }
                else
                {
                    data.CutoutImage.ImageSize = GetImageSize(data.CutoutImage.ImageData, "cutout");
                }
            }

            // The overview image has no size fields, so its size always comes from its decoded
            // bytes.
            if (!string.IsNullOrEmpty(values[POS_OVERVIEW_IMG]))
            {
                data.OverviewImage = new ANPRImage();
                data.OverviewImage.ImageData = GetImageBytes(values[POS_OVERVIEW_IMG], "overview");
                data.OverviewImage.ImageSize = GetImageSize(data.OverviewImage.ImageData, "overview");
            }
            // Data is published only after every field has been handled, so a request rejected
            // earlier publishes nothing.
            m_common.PublishNewANPRData(data);
        }

        /// <summary>
        /// Empty, non-numeric or overflowing text returns -1, so a literal "-1" in the body cannot
        /// be told apart from a missing value.
        /// </summary>
        private int GetNumber(string value)
        {
            int num;
            if(Int32.TryParse(value, out num))
            {
                return num;
            }
            return -1;
        }

        /// <summary>
        /// Invalid base64 only logs a warning and returns null, so a bad image does not fail the
        /// request.
        /// </summary>
        private byte[] GetImageBytes(string base64, string imgType)
        {
            byte[] bytes = null;
            if (!string.IsNullOrEmpty(base64))
            {
                try
                {
                    bytes = Convert.FromBase64String(base64);
                }
                catch (Exception)
                {
                    m_logger.WarnFormat("Image ({0}) field is not base64", imgType);
                }
            }

            return bytes;
        }
    }
}
