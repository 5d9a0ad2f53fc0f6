/*
 * Common entry for Hikvision workers: only POST requests reach the subclass's ParseData, and any
 * other method gets a 400 reply through the base error handling.
 */
using System;
using System.Net;
using System.Web;

using ANPRServer.DOAs;

namespace ANPRServer.ClientWorkers
{
	/**
	 * Base class for client workers for Hikvision servers over HTTP
	 */
	public abstract class HikvisionBase : BaseHttpClientWorker
	{
		public HikvisionBase(HttpListenerContext context, IWorkerCommon common) : base(context, common)
		{
		}

		protected override void HandleRequest()
		{			
			if (m_context.Request.HttpMethod.ToUpper() == "POST")
			{
				ParseData();
			}
			else
			{
                throw new HttpException(HttpStatusCode.BadRequest, "Invalid method");
            }
		}

		protected abstract void ParseData();
	}
}
