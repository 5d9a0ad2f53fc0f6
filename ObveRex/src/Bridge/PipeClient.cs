/*
 * Serves a JSON message channel opened through PipeConnection. Each incoming text is parsed as a
 * PipeMessageContainer, and its type string selects a handler that sends one reply back to the
 * same client by name. The handlers share the ServerSettings given to the constructor: SaveParams
 * writes connection and mail fields and persists them, SendParams reads the same fields back, and
 * SendStatus and SendServerInfo report from it. Handlers are registered in the constructor, Start
 * opens the channel, and Stop or Dispose close it only after Start has run.
 */
using a;
using ObveRex.DAOs;
using log4net;
using Newtonsoft.Json;
using Resources.Strings;
using System;
using System.Windows.Forms;

namespace Bridge
{
    public class PipeClient : IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger(StringTable.StringSlot130());

        private PipeConnection<String> pipe;
        private ServerSettings settings;
        /// <summary>
        /// Set by Start and checked by Dispose, so a channel that was never started is not stopped.
        /// </summary>
        private bool started = false;

        /// <summary>
        /// All four handlers are attached here, before Start, and the channel name comes from the
        /// string table.
        /// </summary>
        public PipeClient(ServerSettings v)
        {
            settings = v;
            pipe = new PipeConnection<string>(StringTable.StringSlot096());
            pipe.AddClientConnected(new PipeEventHandler<string, string>(OnClientConnected));
            pipe.AddClientDisconnected(new PipeEventHandler<string, string>(OnClientDisconnected));
            pipe.AddMessageReceived(new PipeMessageHandler<string, string>(OnMessageReceived));
            pipe.AddError(new PipeErrorHandler(OnError));
        }

        public void Start()
        {
            pipe.Start();
            started = true;
        }

        private void OnClientConnected(PipeEventArgs<string, string> connection)
        {
            Logger.DebugFormat(StringTable.StringSlot097(), connection.Id);
        }

        private void OnClientDisconnected(PipeEventArgs<string, string> connection)
        {
            Logger.DebugFormat(StringTable.StringSlot098(), connection.Id);
        }

        /// <summary>
        /// Dispatches on message.type with plain string equality; an unknown type is logged as a
        /// warning and gets no reply. Text that is not valid JSON makes DeserializeObject throw out
        /// of this handler, while a JSON null gives a null message and an early return.
        /// </summary>
        private void OnMessageReceived(PipeEventArgs<string, string> connection, string json)
        {
            Logger.DebugFormat(StringTable.StringSlot099(), json.Length, connection.Id);
            PipeMessageContainer message = JsonConvert.DeserializeObject<PipeMessageContainer>(json);
            if (message == null)
            {
                Logger.Warn(StringTable.StringSlot100());
                return;
            }
            // When the type is the one SaveParams handles, the payload is replaced by "***" in the
            // log, so submitted parameters are not written out.
            Logger.DebugFormat(StringTable.StringSlot101(), message.type, message.type == StringTable.StringSlot104() ? "***" : message.payLoad);
            string type = message.type;
            if (type == StringTable.StringSlot102())
            {
                SendStatus(connection.Name());
            }
            else if (type == StringTable.StringSlot103())
            {
                // This is the same type SendStatus uses for its replies, so receiving it from a
                // client is only logged.
                OnUnexpectedStatus(connection.Name());
            }
            else if (type == StringTable.StringSlot104())
            {
                SaveParams(message.payLoad, connection.Name());
            }
            else if (type == StringTable.StringSlot105())
            {
                // Both parameter requests go to SendParams; the token passed here decides which
                // reply type SendParams uses.
                SendParams(connection.Name(), StringTable.StringSlot108());
            }
            else if (type == StringTable.StringSlot106())
            {
                SendParams(connection.Name(), StringTable.StringSlot109());
            }
            else if (type == StringTable.StringSlot107())
            {
                SendServerInfo(connection.Name());
            }
            else
            {
                Logger.WarnFormat(StringTable.StringSlot110(), message.type);
            }
        }

        private void SendStatus(string clientName)
        {
            // Readiness becomes 1 or 0, and that code picks one of two status strings for the
            // payload.
            int code = settings.IsReady() ? 1 : 0;
            string status = code == 1 ? StringTable.StringSlot112() : StringTable.StringSlot111();
            PipeMessageContainer message = new PipeMessageContainer();
            message.type = StringTable.StringSlot103();
            message.payLoad = status;
            pipe.Send(JsonConvert.SerializeObject(message), clientName);
            Logger.DebugFormat(StringTable.StringSlot113(), status);
        }

        private void OnUnexpectedStatus(string clientName)
        {
            Logger.WarnFormat(StringTable.StringSlot114(), clientName);
        }

        private void SaveParams(string json, string clientName)
        {
            // The reply starts as the success type with the slot-040 payload and is switched to
            // the failure type only when the payload deserializes to null. Either way it is sent
            // back.
            PipeParamsContainer ci = JsonConvert.DeserializeObject<PipeParamsContainer>(json);
            PipeMessageContainer message = new PipeMessageContainer();
            message.type = StringTable.StringSlot115();
            message.payLoad = StringTable.StringSlot040();
            if (ci == null)
            {
                message.type = StringTable.StringSlot116();
                message.payLoad = StringTable.StringSlot117();
                Logger.Warn(StringTable.StringSlot118());
            }
            else
            {
                // Fields are copied first, then HasNet2Data and HasMailData are set, and Save runs
                // last so the flags are persisted together with the values.
                settings.Net2Address(ci.Net2Address);
                settings.Net2Port(ci.Net2Port);
                settings.Net2OperatorId(ci.Net2OperatorId);
                settings.Net2Password(ci.Net2Password);
                settings.HasNet2Data(true);

                settings.UseMail(ci.UseMail); // configuring services for email
                settings.SmtpHost(ci.SmtpHost);
                settings.SmtpPort(ci.SmtpPort);
                settings.SendMailTo(ci.SendMailTo); // main recipient list
                settings.SendMailFrom(ci.SendMailFrom); // sender address
                settings.MailProvider(ci.MailProvider); // gmail/... email provider
                settings.HasMailData(true);

                settings.Save();

                Logger.DebugFormat(StringTable.StringSlot119(), clientName);
            }
            pipe.Send(JsonConvert.SerializeObject(message), clientName);
            Logger.DebugFormat(StringTable.StringSlot120(), clientName);
        }

        // send back web server status
        private void SendServerInfo(string clientName)
        {
            WebServerInfoAnswerContainer info = new WebServerInfoAnswerContainer();
            info.ObveRexLocation = Application.ExecutablePath;
            info.ObveRexPort = settings.FrontendPort();
            // The protocol string depends only on whether remote guests are allowed.
            info.ObveRexProtocol = settings.RemoteGuestAllowed() ? StringTable.StringSlot122() : StringTable.StringSlot121();
            // WebHost.GetInstance() can be null here, for example before the host exists, and then
            // zero backends are reported.
            if (WebHost.GetInstance() == null)
            {
                info.numBackends = 0;
            }
            else
            {
                info.numBackends = WebHost.GetInstance().GetServiceCount();
            }
            PipeMessageContainer message = new PipeMessageContainer();
            message.type = StringTable.StringSlot123();
            // The info object is serialized into payLoad and the container is serialized again, so
            // a client must parse payLoad as a second JSON document.
            message.payLoad = JsonConvert.SerializeObject(info);
            pipe.Send(JsonConvert.SerializeObject(message), clientName);
            Logger.Debug(StringTable.StringSlot124());
        }

        private void SendParams(string clientName, string request)
        {
            PipeParamsContainer info = new PipeParamsContainer();
            info.Net2Address = settings.Net2Address();
            info.Net2Port = settings.Net2Port();
            info.Net2OperatorId = settings.Net2OperatorId();
            info.Net2Password = settings.Net2Password();

            info.UseMail = settings.UseMail();
            info.SmtpHost = settings.SmtpHost();
            info.SmtpPort = settings.SmtpPort();
            info.SendMailTo = settings.SendMailTo();
            info.SendMailFrom = settings.SendMailFrom();
            info.MailProvider = settings.MailProvider();

            PipeMessageContainer message = new PipeMessageContainer();
            // The request token from OnMessageReceived picks the reply type. The payload is the
            // same parameter set for both tokens.
            if (request.Equals(StringTable.StringSlot108()))
            {
                message.type = StringTable.StringSlot104();
            }
            else if (request.Equals(StringTable.StringSlot109()))
            {
                message.type = StringTable.StringSlot125();
            }
            message.payLoad = JsonConvert.SerializeObject(info);

            pipe.Send(JsonConvert.SerializeObject(message), clientName);
            Logger.DebugFormat(StringTable.StringSlot126(), message.type);
        }

        private void OnError(Exception error)
        {
            Logger.ErrorFormat(StringTable.StringSlot127(), error);
        }

        // cleanup
        public void Stop()
        {
            Logger.Debug(StringTable.StringSlot128());
            this.Dispose();
            Logger.Debug(StringTable.StringSlot129());
        }

        public void Dispose()
        {
            // Only a started channel is stopped. Clearing pipe and started makes a second Dispose
            // or Stop do nothing.
            if (pipe != null && started)
            {
                pipe.Stop();
                pipe = null;
                started = false;
            }
        }
    }
}
