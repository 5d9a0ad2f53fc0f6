/*
 * Runs the web-client side of the parking backend. Requests, authentications, connection changes,
 * ticker box events and finished reports arrive as QueuedEvents on m_webClientEventQueue, and
 * MainWebClientHandlingLoop handles them one at a time on m_mainThread. A client request is a JSON
 * container whose type string picks a handler. The handler checks the caller's rights through
 * m_webClientRightsHandler, acts through m_net2R2, m_accessHandler, m_parkingPresenceHandler or
 * m_imageFetcher, and answers through SendAnswer, addressed by the client's uuid and carrying the
 * request's seq. Connected clients and their ticker box and parking-details subscriptions live in
 * m_dictUuidWebClientInfo; that table is cleared when the web-server connection drops, followed by
 * reconnects with a doubling delay. Start must follow construction, and Stop or Dispose ends the
 * loop and releases the websocket client.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;

using log4net;

using Newtonsoft.Json;

using B;
using ClientPackets;
using Net2Base;
using ImageStore;
using ImageStore.DAO;

using a;
using App.Configuration;
using App.Contracts;
using Net2Base.DAO;

using Timer = System.Timers.Timer;

using LorvaTro.DAO;
using LorvaTro.LocalDatabase;

namespace LorvaTro.Logic
{
  partial class WebClientHandling : IDisposable
  {
    private static readonly ILog m_logger = LogManager.GetLogger("WCH");

    /// <summary>
    /// Lets HandleConnectionWithWebServerLost tell a failed first setup apart from the drop of a
    /// running connection and from repeated failures.
    /// </summary>
    private enum WebSocketState
    {
      NOT_STARTED,
      RUNNING,
      CONNECTION_LOST
    }

    /// <summary>
    /// Per-client state: the web-client user id used for every rights check, whether the ticker box
    /// is open, and the client's single parking-details subscription.
    /// </summary>
    private class WebClientInfo
    {
      public int webClientUserId { get; set; }

      public bool hasTickerBoxOpen { get; set; }

      public ParkingDetailsOnOff parkingDetailOnOff { get; private set; }

      /// <summary>
      /// Every constructor starts with the ticker box closed and an empty parking-details
      /// subscription; the other two constructors override parts of that through chaining.
      /// </summary>
      public WebClientInfo(int userId)
      {
        webClientUserId = userId;
        hasTickerBoxOpen = false;
        parkingDetailOnOff = new ParkingDetailsOnOff();
      }

      public WebClientInfo(int userId, bool tbOpen)
        : this(userId)
      {
        hasTickerBoxOpen = tbOpen;
      }

      public WebClientInfo(int userId, int parkingIdx, int departmentId, bool on)
        : this(userId)
      {
        parkingDetailOnOff.parkingId = parkingIdx;
        parkingDetailOnOff.departmentId = departmentId;
        parkingDetailOnOff.on = on;
      }
    }

    /// <summary>
    /// Keyed by the client token, which later requests carry as Originator. Entries are added on an
    /// authorized AuthenticationPacket, removed on an unauthorized one, and all cleared when a
    /// running web-server connection drops.
    /// </summary>
    private Dictionary<string, WebClientInfo> m_dictUuidWebClientInfo;

    private I_AccessHandling m_accessHandler;

    private I_FetchImages m_imageFetcher;

    private ProxyWebSocketClient<LorvaVikWebSocketClientHandling.DAOs.InitializationData> m_lorvavikWebSocketClient;

    /// <summary>
    /// Sequence number for messages the backend starts itself: initialization, counter broadcasts
    /// and unsolicited error messages. Replies to requests reuse the client's own seq instead.
    /// </summary>
    private int m_wsSeq = 1;

    /// <summary>
    /// Multiplier, in seconds, for the reconnect delay. It doubles after each scheduled retry up to
    /// 64 and goes back to 1 once a connection is established.
    /// </summary>
    private int m_connectTimerDelayFactor = 1;

    private WebClientHandling.WebSocketState m_webSocketState;

    private bool m_duplicatePinsAreAllowed, m_addAdditionalLogging;

    /// <summary>
    /// m_maxImages caps the number of detections in an ANPR list answer. m_pinLength is the width
    /// PINs are zero-padded to when stored or reported.
    /// </summary>
    private int m_maxImages, m_pinLength = 4;

    private EventQueue<QueuedEvent> m_webClientEventQueue;

    private Thread m_mainThread;

    private WebClientRightsHandling m_webClientRightsHandler;

    ScheduledActions m_scheduler;

    private Timer m_connectToWebServerTimer;

    IUserQueries m_net2R2;

    Dictionary<int, string> m_dictDepIdNames, m_dictAccIdNames;

    /// <summary>
    /// Both flags are written and read from more than one thread: the worker loop, Stop,
    /// SetWaitForNet2 and the reconnect timer callback.
    /// </summary>
    private volatile bool m_running, m_waitForNet2;

    /// <summary>
    /// Serializes building and sending parking-details answers in SendParkingDetailsInfo.
    /// </summary>
    private object m_lockSpoi = new Object();

    /// <summary>
    /// Guards sends and reconnects on m_lorvavikWebSocketClient, so the worker thread, the public
    /// broadcast methods and the reconnect timer do not use it at the same time.
    /// </summary>
    private object m_lock = new Object();

    private TickerBoxHandling m_tickerBoxHandler;

    private ParkingPresenceHandling m_parkingPresenceHandler;

    /// <summary>
    /// Maps a parking id to its entry camera names. Only the flex ANPR image lookup reads it.
    /// </summary>
    private Dictionary<int, List<string>> m_entryCamerasPerParking;

    /// <summary>
    /// When set, each newly authorized client is sent error message 100 right after its
    /// initialization.
    /// </summary>
    public bool FatalExceptionEncountered { get; set; }

    private EventQueue<QueuedEvent> m_reportEventQueue;

    /// <summary>
    /// Maps a serial to an array of peripheral ids. GetSerialByPeripheralId compares entries 0 and
    /// 1 of each array.
    /// </summary>
    private Dictionary<int, Int32[]> m_allPeripheralIdsBySerial;

    /// <summary>
    /// Only wires up dependencies and creates the worker thread, the ticker box handler and the
    /// websocket client; nothing runs until Start.
    /// </summary>
    public WebClientHandling(IUserQueries net2R2, 
      I_AccessHandling accessHandler, 
      ParkingR2Settings settings, 
      ScheduledActions scheduler, 
      WebClientRightsHandling webClientRightsHandler,
      ParkingPresenceHandling parkingPresenceHandler,
      Dictionary<int, List<string>> entryCamerasPerParking,
      I_LocalLog localDb,
      ImageStore.I_FetchImages imageFetcher,
      EventQueue<QueuedEvent> webClientEventQueue,
      EventQueue<QueuedEvent> reportHandlerEventQueue)
    {
      m_accessHandler = accessHandler;
      m_scheduler = scheduler;
      m_net2R2 = net2R2;
      m_webClientRightsHandler = webClientRightsHandler;
      m_parkingPresenceHandler = parkingPresenceHandler;
      m_entryCamerasPerParking = entryCamerasPerParking;
      m_imageFetcher = imageFetcher;
      m_maxImages = settings.ProcessableImageCount();
      m_addAdditionalLogging = settings.ConnectTimeoutSeconds() > 0;

      m_dictUuidWebClientInfo = new Dictionary<string, WebClientInfo>();

      m_webClientEventQueue = webClientEventQueue;
      m_reportEventQueue = reportHandlerEventQueue;

      m_tickerBoxHandler = new TickerBoxHandling(net2R2, m_scheduler, settings, m_webClientRightsHandler, m_webClientEventQueue, localDb);

      m_mainThread = new Thread(MainWebClientHandlingLoop);

      // The websocket client is given the same queue the worker thread drains, and
      // GetWebParkingInitializationData supplies its initialization data.
      m_lorvavikWebSocketClient = new ProxyWebSocketClient<LorvaVikWebSocketClientHandling.DAOs.InitializationData>((IServerEndpoint)settings, m_webClientEventQueue, false);
      m_lorvavikWebSocketClient.AddInitializationHandler(new PrepareInitialization<LorvaVikWebSocketClientHandling.DAOs.InitializationData>(GetWebParkingInitializationData));

      // The access-level and department name caches are filled once here. HandleUserInfoRequest
      // reloads both when it meets an id missing from either one, and the add and modify paths
      // read them.
      m_dictAccIdNames = net2R2.GetAccessLevelNames();
      m_dictDepIdNames = net2R2.GetDepartmentNames();
      m_duplicatePinsAreAllowed = net2R2.IsConnected();
      m_allPeripheralIdsBySerial = net2R2.GetPeripheralCounters();
      m_pinLength = net2R2.GetTotalUserCount();
    }

    /// <summary>
    /// The worker thread starts before the first connect, so the loop is already consuming the
    /// queue the websocket client was given when the connect begins.
    /// </summary>
    public void Start()
    {
      m_mainThread.Start();
      ((WebSocketClientBase)m_lorvavikWebSocketClient).Connect();
      m_tickerBoxHandler.Start();
    }

    /// <summary>
    /// Stops the ticker box handler first, then ends the worker only if its thread is running,
    /// waiting or suspended, so a thread that never started or already finished is not joined. The
    /// websocket client is disposed and nulled last, after which SendAnswer drops messages through
    /// its null check.
    /// </summary>
    public void Stop()
    {
      m_logger.InfoFormat("Start of Stop(), thread state: {0}", m_mainThread.ThreadState);

      m_tickerBoxHandler?.Stop();

      if (m_mainThread.ThreadState == ThreadState.Running ||
          m_mainThread.ThreadState == ThreadState.WaitSleepJoin ||
          m_mainThread.ThreadState == ThreadState.Suspended)
      {
        m_running = false;

        // After m_running is cleared, the queued StopEvent gives the loop an event to take from
        // Dequeue, so it can reach the while check and exit.
        m_webClientEventQueue.Enqueue(new StopEvent());

        m_logger.Info("Waiting for web client thread to finish..");
        m_mainThread?.Join();
      }
      m_logger.Info("Web client-loop joined..");

      ((WebSocketClientBase)m_lorvavikWebSocketClient)?.Dispose();
      m_lorvavikWebSocketClient = null;
    }

    /// <summary>
    /// Lets outside code pause or resume request handling around Net2 availability, and passes the
    /// same flag to the ticker box handler.
    /// </summary>
    public void SetWaitForNet2(bool waitForNet2)
    {
      m_logger.InfoFormat("m_waitForNet2 is set to {0} from an external source", waitForNet2);
      m_tickerBoxHandler?.SetWaitForNet2(waitForNet2);
      m_waitForNet2 = waitForNet2;
    }

    /// <summary>
    /// Returns true while requests must be refused. Once the flag is set, each call polls IsReady
    /// and clears the flag on the first ready answer, so recovery happens on the next request after
    /// Net2 is back, not on a timer.
    /// </summary>
    private bool WaitForNet2()
    {
      if (m_waitForNet2)
      {
        if (((IPresenceQueries)m_net2R2).IsReady())
        {
          m_logger.Info("m_waitForNet2 is set to false, the connection seems to be OK");
          m_waitForNet2 = false;
        }
      }
      return m_waitForNet2;
    }


    /// <summary>
    /// Stop is called only if the loop is still running. The client is disposed here as well
    /// because Dispose can be reached without Stop, and the null-conditional covers the case where
    /// Stop already nulled it.
    /// </summary>
    protected virtual void Dispose(bool dispose)
    {
      if (dispose)
      {
        if (m_running)
        {
          Stop();
        }
        ((WebSocketClientBase)m_lorvavikWebSocketClient)?.Dispose();
        m_lorvavikWebSocketClient = null;
      }
    }


    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// While waiting for Net2, no Net2 call is made: the version is built from a zero-filled
    /// three-element array and the language is fixed to "en".
    /// </summary>
    private LorvaVikWebSocketClientHandling.DAOs.InitializationData GetWebParkingInitializationData()
    {
      int[] net2Versions = null;
      if (m_waitForNet2)
      {
        net2Versions = new int[3];
      }
      else
      {
        net2Versions = m_net2R2.GetAllPeripheralIds();
      }

      LorvaVikWebSocketClientHandling.DAOs.InitializationData backEndInitializeMessage = 
        new LorvaVikWebSocketClientHandling.DAOs.InitializationData()
      {
        net2Language = m_waitForNet2 ? "en" : m_net2R2.ConnectionDescription,
        net2Version = new LorvaVikWebSocketClientHandling.DAOs.Net2Version(net2Versions)
      };

      return backEndInitializeMessage;
    }

    /// <summary>
    /// Builds a parking-details answer whose seq the caller sets. Entries are null when no presence
    /// handler was supplied.
    /// </summary>
    ParkingDetailsAnswer GetParkingDetails(int parkingIdx, int departmentId)
    {
      ParkingDurationPayload payload = new ParkingDurationPayload()
      {
        departmentId = departmentId,
        parkingId = parkingIdx,
        entries = m_parkingPresenceHandler?.GetParkingDurationDetails(parkingIdx, departmentId)
      };

      return new ParkingDetailsAnswer()
      {
        payLoad = payload
      };
    }

    /// <summary>
    /// replySeq defaults to -1 for pushes from the broadcast methods; a direct request passes its
    /// own seq. When called from the broadcasts, locks are taken in the order
    /// m_dictUuidWebClientInfo, then m_lockSpoi, then m_lock inside SendAnswer.
    /// </summary>
    void SendParkingDetailsInfo(string uuid, int parkingIdx, int departmentId, int replySeq = -1)
    {
      lock (m_lockSpoi)
      {
        ParkingDetailsAnswer answer = GetParkingDetails(parkingIdx, departmentId);
        answer.seq = replySeq;

        SendAnswer(JsonConvert.SerializeObject(answer), uuid);
      }
    }



    /// <summary>
    /// Handles event type 100. The originator must already be registered by an authorized
    /// AuthenticationPacket, unless it is "TEST", in which case webUserId stays 0. Handlers return
    /// an error code instead of answering on failure, and this method sends only codes other than
    /// NO_ERROR, so handlers that reply on success send that reply themselves.
    /// </summary>
    void HandleParkingClientRequestEvent(MessageRequestPacket icre)
    {
      string uuid = icre.MessageRequest().Originator;
      int loggedInOperatorRoleId = icre.MessageRequest().OperatorRoleId;

      LorvaVikWebSocketClientHandling.DAOs.WebClientRequestContainer wcre = null;
      try
      {
        wcre = JsonConvert.DeserializeObject<LorvaVikWebSocketClientHandling.DAOs.WebClientRequestContainer>(icre.MessageRequest().JsonData);
      }
      catch (JsonException)
      {
      }
      // A request that can not be read has no seq to answer with, so it is dropped.
      if (wcre == null)
      {
        m_logger.WarnFormat("HandleParkingClientRequestEvent() uuid: '{0}' sent a request that could not be read: '{1}'.", uuid, icre.MessageRequest().JsonData);
        return;
      }
      // The request's seq is echoed in every answer and error for it, so the client can match
      // replies to requests.
      int replySeq = wcre.seq;
      int webUserId = 0;
      if (uuid != "TEST")
      {
        if (!m_dictUuidWebClientInfo.ContainsKey(uuid))
        {
          m_logger.WarnFormat("HandleParkingClientRequestEvent() uuid: '{0}' is not known.", uuid);
          return;
        }
        webUserId = m_dictUuidWebClientInfo[uuid].webClientUserId;
      }

      ErrorMessages error = ErrorMessages.NO_ERROR;
      string errParam = null;
      try
      {
        // While waiting for Net2, every request, whatever its type, is answered with
        // GERNERAL_ERROR through the catch below.
        if (WaitForNet2())
        {
          throw new Exception("Waiting for a Net2 reconnect");
        }

        switch (wcre.type)
        {
          case "adjust_counter":
            error = HandleAdjustCounterRequest(wcre.payLoad, webUserId);
            break;

          case "allow_passing":
            error = HandleWebAllowPassingRequest(wcre.payLoad, uuid, webUserId);
            break;

          case "add_user":
            error = HandleAddUser(wcre.payLoad, replySeq, uuid, webUserId, out errParam);
            break;

          case "user_list":
            error = HandleUserListRequest(wcre.payLoad, replySeq, uuid, webUserId);
            break;

          case "user_info":
            error = HandleUserInfoRequest(wcre.payLoad, replySeq, uuid, webUserId);
            break;

          case "user_overview":
            error = HandleUserOverviewRequest(wcre.payLoad, replySeq, uuid, webUserId);
            break;

          case "users_departments":
            error = HandleUsersDepartmentRequest(wcre.payLoad, replySeq, uuid, webUserId);
            break;

          case "delete_user":
            error = HandleDeleteUser(wcre.payLoad, replySeq, uuid, webUserId);
            break;

          case "modify_user":
            error = HandleModifyUser(wcre.payLoad, replySeq, uuid, webUserId, out errParam);
            break;

          case "ticker_box":
            error = HandleSetTickerBoxRequest(wcre.payLoad, replySeq, uuid, webUserId);
            break;

          case "parking_details":
            error = HandleParkingDetailsRequest(wcre.payLoad, replySeq, uuid, webUserId);
            break;

          case "users_present":
            error = HandleParkingUsersPresentRequest(wcre.payLoad, replySeq, uuid, webUserId);
            break;

          case "users_absent":
            error = HandleParkingUsersAbsentRequest(wcre.payLoad, replySeq, uuid, webUserId);
            break;

          case "user_state":
            error = HandleSetUserStateRequest(wcre.payLoad, replySeq, uuid, webUserId);
            break;

          case "modify_visitor":
            error = HandleModifyVisitorRequest(wcre.payLoad, replySeq, uuid, webUserId);
            break;

          case "report":
            error = HandleReportCreationRequest(wcre.payLoad, replySeq, uuid, webUserId);
            break;

          case "control_door":
            error = HandleControlDoorRequest(wcre.payLoad, webUserId, loggedInOperatorRoleId);
            break;

          case "anpr_list":
            error = HandleANPRListRequest(wcre.payLoad, replySeq, uuid, webUserId, loggedInOperatorRoleId);
            break;

          case "anpr_image":
            error = HandleANPRImage(wcre.payLoad, replySeq, uuid, webUserId, loggedInOperatorRoleId);
            break;

          case "anpr_image_flex":
            error = HandleANPRImageFlex(wcre.payLoad, replySeq, uuid, webUserId, loggedInOperatorRoleId);
            break;

          // An unknown type leaves error at NO_ERROR, so the client gets no answer at all.
          default:
            m_logger.InfoFormat("UNKNOWN message type: '{0}' seen, it is ignored!\nPayload: '{1}'.", wcre.type, wcre.payLoad);
            break;
        }

        if (error != ErrorMessages.NO_ERROR)
        {
          m_logger.InfoFormat("Sending error code: {0} to webClientId: {1} wityh uuid: '{2}'.", error, webUserId, uuid);
          SendError((int)error, replySeq, uuid, errParam);
        }
      }
      catch (Exception e)
      {
        // Any exception from a handler ends here, including JSON parse failures inside
        // DeserializeObject and KeyNotFoundException from the client table, and is reported as
        // GERNERAL_ERROR with the request's seq.
        m_logger.ErrorFormat("HandleParkingClientRequestEvent() Error: '{0}'.\n Payload", e.Message, wcre.payLoad);
        SendError((int)ErrorMessages.GERNERAL_ERROR, replySeq, uuid);
      }
    }

    /// <summary>
    /// Sends nothing on success; only a failure code goes back through the dispatcher. A null
    /// request and a pending Net2 wait both take the same "could not deserialize" branch.
    /// </summary>
    private ErrorMessages HandleAdjustCounterRequest(string payLoad, int webUserId)
    {
      AdjustCounterRequest acr = JsonConvert.DeserializeObject<AdjustCounterRequest>(payLoad);
      if (acr != null && !WaitForNet2())
      {
        if (m_webClientRightsHandler.UserHasAdjustCounterRights(webUserId, acr.departmentId))
        {
          m_accessHandler.HandleAdjustCounterRequest(acr.parkingId, acr.departmentId, webUserId, acr.current);
        }
        else
        {
          return ErrorMessages.NO_ADJUSTMENT_NO_OPERATOR_RIGHTS;
        }
      }
      else
      {
        m_logger.ErrorFormat("HandleAdjustCounterRequest() - WebClient user: {0}. Could not deserialize AdjustCounterRequest. Payload: '{1}'.", webUserId, payLoad);
        return ErrorMessages.GERNERAL_ERROR;
      }

      return ErrorMessages.NO_ERROR;
    }

    /// <summary>
    /// The rights check uses the operator role, the door address and the requested function as well
    /// as the web user id.
    /// </summary>
    private ErrorMessages HandleControlDoorRequest(string payLoad, int webUserId, int webUserRoleId)
    {
      ControlDoorRequest cdr = JsonConvert.DeserializeObject<ControlDoorRequest>(payLoad);
      if (cdr != null && !WaitForNet2())
      {
        if (m_webClientRightsHandler.UserHasControlDoorRights(webUserId, webUserRoleId, cdr.address, cdr.function))
        {
          m_accessHandler.HandleControlDoorRequest(cdr.address, cdr.function);
        }
        else
        {
          return ErrorMessages.NO_ADJUSTMENT_NO_OPERATOR_RIGHTS;
        }
      }
      else
      {
        m_logger.ErrorFormat("HandleControlDoorRequest() - WebClient user: {0}. Could not deserialize Request. Payload: '{1}'.", webUserId, payLoad);
        return ErrorMessages.GERNERAL_ERROR;
      }

      return ErrorMessages.NO_ERROR;
    }

    /// <summary>
    /// A direction of "in", in any letter case, means entry, and any other value means exit.
    /// address must parse as an integer peripheral id; GetSerialByPeripheralId maps it to a serial
    /// and gives 0 when no serial lists it. apr.uuid is used as a user name to look up the Net2
    /// user id.
    /// </summary>
    private ErrorMessages HandleWebAllowPassingRequest(string payLoad, string uuid, int webUserId)
    {
      AllowPassingRequest apr = JsonConvert.DeserializeObject<AllowPassingRequest>(payLoad);
      if (apr != null && !WaitForNet2())
      {
        if (m_webClientRightsHandler.UserHasAllowPassingRights(webUserId, apr.departmentId))
        {
          bool entry = "in".Equals(apr.direction, StringComparison.OrdinalIgnoreCase) ? true : false;

          int peripheralId;
          if (Int32.TryParse(apr.address, out peripheralId))
          {
            int serial = GetSerialByPeripheralId(peripheralId);

            int userId = m_net2R2.GetUserIdByName(apr.uuid);

            m_accessHandler.HandleWebAccessRequest(apr.departmentId, serial, webUserId, userId, entry, peripheralId, uuid, apr.uuid);
            
          }
          else
          {
            m_logger.WarnFormat("Failed to parse: '{0}'.", apr.address);
            return ErrorMessages.GERNERAL_ERROR;
          }
        }
        else
        {
          return ErrorMessages.NO_ACCESS_NO_OPERATOR_RIGHTS;
        }
      }
      else
      {
        m_logger.ErrorFormat("HandleAllowPassingRequest() - WebClient user: {0}. Could not deserialize AllowPassingRequest. Payload: '{1}'.", webUserId, payLoad);
        return ErrorMessages.GERNERAL_ERROR;
      }

      return ErrorMessages.NO_ERROR;
    }

    /// <summary>
    /// On success the acknowledgement is sent here as an error message carrying NO_ERROR, because
    /// the dispatcher sends only other codes. On failure the code and errParam go back to the
    /// dispatcher.
    /// </summary>
    private ErrorMessages HandleAddUser(string payload, int replySeq, string uuid, int webUserId, out string errParam)
    {
      errParam = null;
      AddUserRequest aur = JsonConvert.DeserializeObject<AddUserRequest>(payload);
      if (aur != null && !WaitForNet2())
      {
        if (m_webClientRightsHandler.UserHasUserManagementRights(webUserId, aur.departmentId))
        {
          ErrorMessages error = AddNet2User(aur, out errParam);

          if (error == ErrorMessages.NO_ERROR)
          {
            SendError((int)error, replySeq, uuid, errParam);
          }
          return error;
        }
        else
        {
          return ErrorMessages.NO_USER_UPDATE_NR;
        }
      }
      else
      {
        m_logger.ErrorFormat("HandleAddUser() - WebClient user: {0}. Could not deserialize AddUserRequest. Payload: '{1}'.", webUserId, payload);
        return ErrorMessages.GERNERAL_ERROR;
      }
    }

    /// <summary>
    /// Users from all requested departments are collected into one list. A single department
    /// without view rights aborts the whole request with NO_PRO_LICENCE, and nothing is sent. An
    /// empty id list passes the checks and sends an empty payload.
    /// </summary>
    private ErrorMessages HandleUsersDepartmentRequest(string payload, int replySeq, string uuid, int webUserId)
    {
      List<int> departmentIds = JsonConvert.DeserializeObject<List<int>>(payload);
      List<UsersDepartment_t> dptsAllowed = new List<UsersDepartment_t>();

      if (departmentIds != null && m_webClientRightsHandler.UserHasProOrUltimateRight(webUserId) && !WaitForNet2())
      {
        foreach (int departmentId in departmentIds)
        {
          if (m_webClientRightsHandler.UserHasViewRights(webUserId, departmentId))
          {
            m_net2R2.LoadDepartmentUsers(departmentId, dptsAllowed);
          }
          else
          {
            return ErrorMessages.NO_PRO_LICENCE;
          }
        }

        UsersDepartmentAnswer userExport = new UsersDepartmentAnswer(replySeq);
        userExport.payLoad = dptsAllowed;
        SendAnswer(JsonConvert.SerializeObject(userExport), uuid);
        return ErrorMessages.NO_ERROR;
      }
      else
      {
        return ErrorMessages.NO_PRO_LICENCE;
      }
    }

    /// <summary>
    /// Shared by the add and modify paths; a null image is returned unchanged.
    /// </summary>
    Image ProcessImage(Image image)
    {
      if (image != null)
      {
        B.BL.A(image);
        return B.BL.a(image);
      }

      return image;
    }

    /// <summary>
    /// Every failing condition, including a null payload, missing rights and a pending Net2 wait,
    /// returns NO_USER_UPDATE_NR.
    /// </summary>
    private ErrorMessages HandleUserListRequest(string payload, int replySeq, string uuid, int webUserId)
    {
      DepartmentId_t departmentId = JsonConvert.DeserializeObject<DepartmentId_t>(payload);
      if (departmentId != null && m_webClientRightsHandler.UserHasUserManagementRights(webUserId, departmentId.departmentId) && !WaitForNet2())
      {
        UserListAnswerPayload ulap = m_net2R2.BuildUserList(departmentId.departmentId);

        UserListAnswer userExport = new UserListAnswer(replySeq);
        userExport.payLoad = ulap;
        SendAnswer(JsonConvert.SerializeObject(userExport), uuid);
        return ErrorMessages.NO_ERROR;
      }
      else
      {
        return ErrorMessages.NO_USER_UPDATE_NR;
      }
    }

    /// <summary>
    /// Each ImageData becomes one Detection, in the same order, and truncated is copied unchanged.
    /// </summary>
    private ANPRListAnswerPayload GetANPRPayload(List<ImageData> lstImageData, bool truncated)
    {
      List<Detection> detectionLst = new List<Detection>();

      ANPRListAnswerPayload ap = new ANPRListAnswerPayload()
      {
        truncated= truncated,
        detections = detectionLst
      };

      foreach (ImageData id in lstImageData)
      {
        Detection detection = new Detection()
        {
          camera = id.Source,
          plate = id.Identifier,
          time = id.Time,
          type = id.ImgType
        };

        detectionLst.Add(detection);
      }

      return ap;
    }

    /// <summary>
    /// Needs an image fetcher; without one every request fails with GERNERAL_ERROR. This handler
    /// does not call WaitForNet2 itself and relies on the dispatcher's check.
    /// </summary>
    private ErrorMessages HandleANPRListRequest(string payload, int repSeq, string uuid, int webUserId, int webUserRoleId)
    {
      ANPRListRequest request = JsonConvert.DeserializeObject<ANPRListRequest>(payload);
      if (request != null && m_imageFetcher != null)
      {
        if (!m_webClientRightsHandler.UserHasShowLicencePlateImagesRight(webUserId,webUserRoleId))
        {
          return ErrorMessages.NO_PRO_LICENCE;
        }
        
        List<ImageData> lstImageData = new List<ImageData>();

        // request.plate is reduced by RemoveNonANPRChars before it is used as a search filter.
        bool truncated = m_imageFetcher.GetImages(lstImageData, request.type, request.cameras,
          RemoveNonANPRChars(request.plate), request.startTime, request.endTime, request.skipFirst, null);
        m_logger.DebugFormat("Found: {0} ANPR images", lstImageData.Count);
        // The list is cut to its first m_maxImages entries; for example, 250 found with a cap of
        // 100 keeps indices 0 to 99. truncated still reflects only the fetcher's return value.
        if (lstImageData.Count > m_maxImages)
        {
          m_logger.InfoFormat("Image list contains: {0} images, reducing it to : {1}", lstImageData.Count, m_maxImages);
          lstImageData = lstImageData.GetRange(0, m_maxImages);
        }

        ANPRListAnswer listAnswer = new ANPRListAnswer(repSeq);
        listAnswer.payLoad = GetANPRPayload(lstImageData, truncated);
        SendAnswer(JsonConvert.SerializeObject(listAnswer), uuid);
        return ErrorMessages.NO_ERROR;
      }
      else
      {
        return ErrorMessages.GERNERAL_ERROR;
      }
    }

    /// <summary>
    /// Only the first image found is sent, as a JPEG data URI, and index echoes the request's
    /// index. With an empty list, image stays null.
    /// </summary>
    private ANPRIMageAnswerPayload GetANPRImagePayload(int idx, List<ImageData> lstImgData)
    {
      ANPRIMageAnswerPayload payload = new ANPRIMageAnswerPayload()
      {
        index = idx,
        image = null
      };

      if (lstImgData.Count > 0)
      {
        payload.image = "data:image/jpg;base64," + BinaryEncoder.Encode(lstImgData[0].Image);
      }

      return payload;
    }

    /// <summary>
    /// Takes the last image in the list. The caller sends only when the list is non-empty, since an
    /// empty list would make index -1 throw.
    /// </summary>
    private ANPRIMageFlexAnswerPayload GetANPRImageFlexPayload(List<ImageData> lstImgData)
    {
      ANPRIMageFlexAnswerPayload payload = new ANPRIMageFlexAnswerPayload()
      {
        image = "data:image/jpg;base64," + BinaryEncoder.Encode(lstImgData[lstImgData.Count-1].Image)
      };

      return payload;
    }

    /// <summary>
    /// Keeps only the hyphen, digits, uppercase A to Z and Ä, Ö, Ü, so lowercase letters and spaces
    /// are dropped: "ab-12 CD" becomes "-12CD". A null plate makes the foreach throw, which the
    /// dispatcher turns into a general error.
    /// </summary>
    private string RemoveNonANPRChars(string str)
    {
      const string goodChars = @"-" + "0123456789" + "ABCDEFGHIJKLMNOPQRSTUVWXYZ" + @"ÄÖÜ";
      StringBuilder sb = new StringBuilder();

      foreach (char c in str)
      {
        if (goodChars.Contains(c)) sb.Append(c);
      }

      return sb.ToString();
    }

    private ErrorMessages HandleANPRImage(string payload, int repSeq, string uuid, int webUserId, int webUserRoleId)
    {
      ANPRImageRequest request = JsonConvert.DeserializeObject<ANPRImageRequest>(payload);
      if (request != null && m_imageFetcher != null)
      {
        if (!m_webClientRightsHandler.UserHasShowLicencePlateImagesRight(webUserId,webUserRoleId))
        {
          return ErrorMessages.NO_PRO_LICENCE;
        }

        List<ImageData> lstImageData = new List<ImageData>();

        // The search window runs from request.time to one second later, so only an image from that
        // second is expected.
        m_imageFetcher.GetImages(lstImageData, request.type, request.camera, RemoveNonANPRChars(request.plate), request.time, request.time.AddSeconds(1), false, null);
        m_logger.Debug(string.Format("Found: {0} ANPR Images for lp: {1} and time: {2}.", lstImageData.Count, request.plate, request.time));
        if (lstImageData.Count > 0)
        {
          ANPRImageAnswer imageAnswer = new ANPRImageAnswer(repSeq);
          imageAnswer.payLoad = GetANPRImagePayload(request.index, lstImageData);
          SendAnswer(JsonConvert.SerializeObject(imageAnswer), uuid);
        }
        else
        {
          return ErrorMessages.NO_IMAGE;
        }

        return ErrorMessages.NO_ERROR;
      }
      else
      {
        return ErrorMessages.GERNERAL_ERROR;
      }
    }

    private ErrorMessages HandleANPRImageFlex(string payload, int repSeq, string uuid, int webUserId, int webUserRoleId)
    {
      ANPRImageFlexRequest request = JsonConvert.DeserializeObject<ANPRImageFlexRequest>(payload);
      if (request != null && m_imageFetcher != null)
      {
        if (!m_webClientRightsHandler.UserHasShowLicencePlateImagesRight(webUserId,webUserRoleId))
        {
          return ErrorMessages.NO_PRO_LICENCE;
        }

        int parkingId = request.parkingId;
        List<string> lstEntryCameras;
        // A parking with no configured entry cameras is searched with an empty camera list.
        if (m_entryCamerasPerParking.ContainsKey(parkingId))
        {
          lstEntryCameras = m_entryCamerasPerParking[parkingId];
        }
        else
        {
          lstEntryCameras = new List<string>();
        }  

        List<ImageData> lstImageData = new List<ImageData>();

        // The window runs from 60 minutes before to 60 seconds after request.time; for example,
        // 12:00:00 searches 11:00:00 to 12:01:00.
        m_imageFetcher.GetImages(lstImageData, request.type, lstEntryCameras, RemoveNonANPRChars(request.plate), 
          request.time.AddMinutes(-60), request.time.AddSeconds(60), false, null);

        m_logger.DebugFormat("Found: {0} ANPR Images", lstImageData.Count);
        if (lstImageData.Count > 0)
        {
          ANPRImageFlexAnswer imageAnswer = new ANPRImageFlexAnswer(repSeq);
          imageAnswer.payLoad = GetANPRImageFlexPayload(lstImageData);
          SendAnswer(JsonConvert.SerializeObject(imageAnswer), uuid);
          return ErrorMessages.NO_ERROR;
        }
        else
        {
          return ErrorMessages.NO_IMAGE;
        }
      }
      else
      {
        return ErrorMessages.GERNERAL_ERROR;
      }
    }

    /// <summary>
    /// A department with no users still gets an answer, with an empty list; only a warning is
    /// logged.
    /// </summary>
    private ErrorMessages HandleUserOverviewRequest(string payload, int replySeq, string uuid, int webUserId)
    {
      DepartmentId_t departmentId = JsonConvert.DeserializeObject<DepartmentId_t>(payload);
      if (departmentId != null && !WaitForNet2())
      {
        int dptId = departmentId.departmentId;

        if (m_webClientRightsHandler.UserHasUserManagementRights(webUserId, dptId))
        {
          UserOverviewAnswerPayload userOverviewPayload = m_net2R2.BuildUserOverview(dptId);

          if (userOverviewPayload.users.Count == 0)
          {
            m_logger.Warn(string.Format("No users found in departmentID: {0}", dptId));
          }
          m_logger.Debug(string.Format("Returning useroverview info for: {0} users.", userOverviewPayload.users.Count));

          UserOverviewAnswer userExport = new UserOverviewAnswer(replySeq);
          userExport.payLoad=userOverviewPayload;
          SendAnswer(JsonConvert.SerializeObject(userExport), uuid);
          return ErrorMessages.NO_ERROR;
        }
        else
        {
          return ErrorMessages.NO_USER_UPDATE_NR;
        }
      }
      else
      {
        m_logger.ErrorFormat("HandleUserExportRequest() - Could not deserialize DepartmentId_t for uuid: '{0}' and payload: '{1}'.", uuid, payload);
        return ErrorMessages.GERNERAL_ERROR;
      }
    }

    private ErrorMessages HandleUserInfoRequest(string payload, int replySeq, string uuid, int webUserId)
    {
      UserId_t userId = JsonConvert.DeserializeObject<UserId_t>(payload);
      if (userId != null && !WaitForNet2())
      {
        Net2UserInfoImg nui = m_net2R2.GetNet2UserInfoWithImage(userId.userId);
        if (nui == null)
        {
          m_logger.WarnFormat("Could not find userinfo for userID: {0}", userId.userId);
          return ErrorMessages.GERNERAL_ERROR;
        }

        // A user whose department or access level is missing from the cached names triggers a
        // reload of both caches, so ids added in Net2 after start-up become known.
        if (!m_dictDepIdNames.ContainsKey(nui.DepartmentId) || !m_dictAccIdNames.ContainsKey(nui.AccessLevelId))
        {
          m_dictAccIdNames = m_net2R2.GetAccessLevelNames();
          m_dictDepIdNames = m_net2R2.GetDepartmentNames();
        }

        string expDate = null;
        // The never-expires value is sent as a null expiry date; any other date is formatted as
        // yyyy-MM-dd.
        if (nui.ExpiryDate != null && nui.ExpiryDate != Net2UserInfo.NEVER_EXPIRES_DATE)
        {
          expDate = nui.ExpiryDate?.ToString(@"yyyy-MM-dd");
        }
  
        // The rights check uses the department of the stored user, which is why the user is
        // fetched before rights are known.
        if (m_webClientRightsHandler.UserHasUserManagementRights(webUserId, nui.DepartmentId))
        {
          // pin is parsed back to an integer, which drops the padding: a stored "0042" is sent as
          // 42, and the add and modify paths pad it again to m_pinLength. A non-numeric stored PIN
          // makes Int32.Parse throw, which ends in a general error.
          UserInfoAnwerPayload info = new UserInfoAnwerPayload()
          {
            accessLevelId = nui.AccessLevelId,
            activateDate = nui.ActivationDate == null ? Net2UserInfo.SMALLEST_START_DATE.ToString(@"yyyy-MM-dd") : nui.ActivationDate?.ToString(@"yyyy-MM-dd"),
            extension = nui.Extension,
            fax = nui.Fax,
            firstName = nui.FirstName,
            id = nui.UserId,
            isAlarmUser = nui.AlarmUser,
            middleName = nui.MiddleName,
            pin = string.IsNullOrWhiteSpace(nui.PinCode) ? (int?)null : Int32.Parse(nui.PinCode),
            surName = nui.Surname,
            telephone = nui.Telephone,
            image = nui.Image,
            fields = GetUserFields(nui)
          };

          // Tokens are fetched separately by user id after the payload is built.
          info.tokens = m_net2R2.GetUserTokens(info.id);
          info.expiryDate = expDate;
          info.isAlarmUser = nui.AlarmUser;
          info.isAntiPassback = nui.AntiPassbackUser;
          info.isLockdownExempt = nui.LockDownUser;

          UserInfoAnswer uia = new UserInfoAnswer(replySeq);
          uia.payLoad = info;
          SendAnswer(JsonConvert.SerializeObject(uia), uuid);
          return ErrorMessages.NO_ERROR;
        }
        else
        {
          return ErrorMessages.NO_USER_UPDATE_NR;
        }
      }
      else
      {
        m_logger.ErrorFormat("HandleUserInfoRequest() - Could not deserialize UserId_t for uuid: '{0}' and payload: '{1}'.", uuid, payload);
        return ErrorMessages.GERNERAL_ERROR;
      }
    }

    /// <summary>
    /// The department used for the rights check is looked up from the user id, not taken from the
    /// request. On success the acknowledgement is an error message with code 0 and the request's
    /// seq.
    /// </summary>
    private ErrorMessages HandleDeleteUser(string payload, int replySeq, string uuid, int webUserId)
    {
      UserId_t userId = JsonConvert.DeserializeObject<UserId_t>(payload);
      if (userId != null && !WaitForNet2())
      {
        int deptId = ((IPresenceQueries)m_net2R2).GetDepartmentIdForUser(userId.userId);

        if (m_webClientRightsHandler.UserHasUserManagementRights(webUserId, deptId))
        {
          // The deletion text goes through ResetCardAssignment before the user is removed.
          if (m_addAdditionalLogging)
          {
            string message = LanguageHandling.UserDeletedText(userId.userId);
            m_net2R2.ResetCardAssignment(message);
          }
          m_net2R2.DeleteUser(userId.userId);

          SendError(0, replySeq, uuid);
          return ErrorMessages.NO_ERROR;
        }
        else
        {
          return ErrorMessages.NO_USER_UPDATE_NR;
        }
      }
      else
      {
        m_logger.ErrorFormat("HandleDeleteUser() - could not deserialize UserId_t for uuid: '{0}' and payload: '{1}'.", uuid, payload);
        return ErrorMessages.GERNERAL_ERROR;
      }
    }

    /// <summary>
    /// Rights are checked against the department of the stored user. On success, the visitor data
    /// in m_parkingPresenceHandler gets the new names and plate, subscribers of every parking in
    /// that department are refreshed, and the NO_ERROR acknowledgement is sent last.
    /// </summary>
    private ErrorMessages HandleModifyUser(string payload, int replySeq, string uuid, int webUserId, out string errParam)
    {
      errParam = null;
      ModifyUserRequest mur = JsonConvert.DeserializeObject<ModifyUserRequest>(payload);
      if (mur != null && !WaitForNet2())
      {
        Net2UserInfoImg nui = m_net2R2.GetNet2UserInfoWithImage(mur.id);
        if (m_webClientRightsHandler.UserHasUserManagementRights(webUserId, nui.DepartmentId))
        {
          ErrorMessages error = ModifyNet2User(mur, nui, out errParam);

          if (error == ErrorMessages.NO_ERROR)
          {
            LorvaTro.DAO.Token_t adminPlate = mur.tokens.FirstOrDefault(x => x.type == 7); //7 = Licenceplate
            string admPlateTxt = adminPlate == null ? "" : adminPlate.value;
            m_parkingPresenceHandler.ModifyVisitor(webUserId, mur.id, nui.DepartmentId, mur.firstName, mur.middleName, mur.surName, admPlateTxt);
            BroadcastAllParkingsDetailsInfo(nui.DepartmentId); //Send absence updates to all parkings, to update the admin name.
            SendError((int)error, replySeq, uuid, errParam);
          }

          return error;
        }
        else
        {
          return ErrorMessages.NO_PRO_LICENCE;
        }
      }
      else
      {
        return ErrorMessages.GERNERAL_ERROR;
      }
    }

    /// <summary>
    /// The flag is stored on the caller's WebClientInfo. Turning it on sends the anonymized initial
    /// entries at once with init true and no seq. Later EventLogReport events are pushed with init
    /// false only while the flag stays on.
    /// </summary>
    private ErrorMessages HandleSetTickerBoxRequest(string payload, int replySeq, string uuid, int webUserId)
    {
      TickerBoxOnOff_t tickerBoxOnOff = JsonConvert.DeserializeObject<TickerBoxOnOff_t>(payload);
      if (tickerBoxOnOff != null && !WaitForNet2())
      {
        if (m_webClientRightsHandler.UserHasProOrUltimateRight(webUserId))
        {
          m_dictUuidWebClientInfo[uuid].hasTickerBoxOpen = tickerBoxOnOff.on;

          if (tickerBoxOnOff.on)
          {
            SendInitialTickerBoxMessages();
          }

          return ErrorMessages.NO_ERROR;
        }
        else
        {
          return ErrorMessages.NO_PRO_LICENCE;
        }
      }
      else
      {
        m_logger.ErrorFormat("HandleSetTickerBoxRequest() - WebClient user: {0}. Could not deserialize TickerBox_t. Payload: '{1}'.", webUserId, payload);
        return ErrorMessages.GERNERAL_ERROR;
      }

      void SendInitialTickerBoxMessages()
      {
        TickerBoxMessagePayload payLoad = new TickerBoxMessagePayload();
        payLoad.entries = m_tickerBoxHandler.GetAnonymizedInitialTickerBoxEntries(webUserId);
        payLoad.init = true;
        m_logger.DebugFormat("Sending the initial: {0} tickerbox messages to client: '{1}'", payLoad.entries.Count, uuid);

        TickerBoxMessage tickerBoxMessage = new TickerBoxMessage();
        tickerBoxMessage.payLoad = payLoad;

        SendAnswer(JsonConvert.SerializeObject(tickerBoxMessage), uuid);
      }
    }

    /// <summary>
    /// Each client has one subscription, and a new request overwrites its parking, department and
    /// on flag. Turning it on answers at once with the request's seq; later pushes come from the
    /// broadcast methods with seq -1.
    /// </summary>
    private ErrorMessages HandleParkingDetailsRequest(string payload, int replySeq, string uuid, int webUserId)
    {
      ParkingDetailsOnOff parkingDetails = JsonConvert.DeserializeObject<ParkingDetailsOnOff>(payload);
      if (parkingDetails != null && !WaitForNet2())
      {
        if (m_webClientRightsHandler.UserHasProOrUltimateRight(webUserId))
        {
          m_dictUuidWebClientInfo[uuid].parkingDetailOnOff.on = parkingDetails.on;
          m_dictUuidWebClientInfo[uuid].parkingDetailOnOff.parkingId = parkingDetails.parkingId;
          m_dictUuidWebClientInfo[uuid].parkingDetailOnOff.departmentId = parkingDetails.departmentId;

          if (parkingDetails.on)
          {
            SendParkingDetailsInfo(uuid, parkingDetails.parkingId, parkingDetails.departmentId, replySeq);
          }
         
          return ErrorMessages.NO_ERROR;
        }
        else
        {
          return ErrorMessages.NO_PRO_LICENCE;
        }
      }
      else
      {
        m_logger.ErrorFormat("HandleParkingDetailsRequest() - WebClient user: {0}. Could not deserialize ParkingDetailsOnOff. Payload: '{1}'.", webUserId, payload);
        return ErrorMessages.GERNERAL_ERROR;
      }
    }

    /// <summary>
    /// Answers with the same data as parking details, but as a UsersPresenceAnswer carrying the
    /// request's seq, and leaves the subscription unchanged.
    /// </summary>
    private ErrorMessages HandleParkingUsersPresentRequest(string payload, int replySeq, string uuid, int webUserId)
    {
      ParkingDepartment_t parkingDepartment = JsonConvert.DeserializeObject<ParkingDepartment_t>(payload);
      if (parkingDepartment != null && !WaitForNet2())
      {
        if (m_webClientRightsHandler.UserHasProOrUltimateRight(webUserId))
        {
          SendUserPresenceInfo(parkingDepartment.parkingId, parkingDepartment.departmentId);

          return ErrorMessages.NO_ERROR;
        }
        else
        {
          return ErrorMessages.NO_PRO_LICENCE;
        }
      }
      else
      {
        m_logger.ErrorFormat("HandleParkingUsersPresentRequest() - WebClient user: {0}. Could not deserialize ParkingDepartment_t. Payload: '{1}'.", webUserId, payload);
        return ErrorMessages.GERNERAL_ERROR;
      }

      void SendUserPresenceInfo(int parkingIdx, int departmentId)
      {
        ParkingDetailsAnswer parkingDetailsAnswer = GetParkingDetails(parkingIdx, departmentId);

        UsersPresenceAnswer answer = new UsersPresenceAnswer(replySeq);
        answer.payLoad = parkingDetailsAnswer.payLoad;

        SendAnswer(JsonConvert.SerializeObject(answer), uuid);
      }
    }

    /// <summary>
    /// Needs both adjust-counter rights for the department and the pro/ultimate right. Nothing is
    /// sent on success.
    /// </summary>
    private ErrorMessages HandleSetUserStateRequest(string payload, int replySeq, string uuid, int webUserId)
    {
      UserState_t userState = JsonConvert.DeserializeObject<UserState_t>(payload);
      if (userState != null && !WaitForNet2())
      {
        if (m_webClientRightsHandler.UserHasAdjustCounterRights(webUserId, userState.departmentId) && m_webClientRightsHandler.UserHasProOrUltimateRight(webUserId))
        {
          m_accessHandler.HandleSetUserStateRequest(userState.isPresent, userState.parkingId, userState.departmentId, webUserId, userState.uuid);
        }
        else
        {
          return ErrorMessages.NO_PRO_LICENCE;
        }
      }
      else
      {
        m_logger.ErrorFormat("HandleUserStateRequest() - WebClient user: {0}. Could not deserialize UserState_t. Payload: '{1}'.", webUserId, payload);
        return ErrorMessages.GERNERAL_ERROR;
      }

      return ErrorMessages.NO_ERROR;
    }

    private ErrorMessages HandleReportCreationRequest(string payload, int replySeq, string uuid, int webUserId)
    {
      m_logger.DebugFormat("**** Report payload: '{0}'.", payload);
      CreateReportRequest_t request = JsonConvert.DeserializeObject<CreateReportRequest_t>(payload);

      if (request != null && !WaitForNet2())
      {
        if (m_webClientRightsHandler.UserHasProOrUltimateRight(webUserId))
        {
          // If any listed department lacks view rights for this user, no report is queued.
          if (request.department != null)
          {
            foreach (int departmentId in request.department)
            {
              if (!m_webClientRightsHandler.UserHasViewRights(webUserId, departmentId))
              {
                return ErrorMessages.NO_PRO_LICENCE;
              }
            }
          }

          m_logger.DebugFormat("Queuing ReportRequestEvent for webClient: {0}, payload: '{1}'.", webUserId, payload);

          // A time before year 2000, such as an unset DateTime with year 1, is replaced by the
          // current local time.
          if (request.time.Year < 2000)
          {
            request.time = DateTime.Now;
          }

          // Report ids 6 and 7 are built here from anonymized ticker box entries for the time
          // period, with archived entries included only for id 6; the request's language and
          // dateFormat are passed to FromLabel and ToLabel. Every other id is queued as a
          // ReportRequest.
          if (request.reportId == 6 || request.reportId == 7)
          {
            List<TickerBoxEntry> entries = m_tickerBoxHandler.GetReportAnonymizedTickerBoxEntries(webUserId, request.timePeriod.start, request.timePeriod.end);
            FullReport req = new FullReport(uuid);
            req.IncludeArchived(request.reportId == 6);
            req.Entries(entries);
            req.Subtitle(request.parking);
            req.FromLabel(request.language);
            req.ToLabel(request.dateFormat);
            req.FromDate(request.timePeriod.start);
            req.ToDate(request.timePeriod.end);
            // With no report queue the request is dropped, but NO_ERROR is still returned.
            m_reportEventQueue?.Enqueue(req);
          }
          else
          {
            m_reportEventQueue?.Enqueue(new ReportRequest(request, uuid));
          }
          return ErrorMessages.NO_ERROR;
        }
        else
        {
          return ErrorMessages.NO_PRO_LICENCE;
        }
      }
      else
      {
        m_logger.ErrorFormat("HandleReportCreationRequest() - WebClient user: {0}. Could not deserialize CreateReportRequest_t. Payload: '{1}'.", webUserId, payload);
        return ErrorMessages.GERNERAL_ERROR;
      }
    }

    /// <summary>
    /// Requires allow-passing rights for the department and the pro/ultimate right. Afterwards,
    /// only clients subscribed to exactly this parking and department get fresh details.
    /// </summary>
    private ErrorMessages HandleModifyVisitorRequest(string payload, int replySeq, string uuid, int webUserId)
    {
      ModifyVisitorRequest_t request = JsonConvert.DeserializeObject<ModifyVisitorRequest_t>(payload);
      if (request != null && !WaitForNet2())
      {
        if (m_webClientRightsHandler.UserHasAllowPassingRights(webUserId, request.departmentId) &&
            m_webClientRightsHandler.UserHasProOrUltimateRight(webUserId))
        {
          m_parkingPresenceHandler.ModifyVisitor(request.parkingId, request.departmentId, webUserId,
            request.uuid, request.firstName, request.middleName, request.surName, request.adminPlate);

          BroadcastParkingDetailsInfo(request.parkingId, request.departmentId);

          return ErrorMessages.NO_ERROR;
        }
        else
        {
          return ErrorMessages.NO_USER_UPDATE_NR;
        }
      }
      else
      {
        m_logger.ErrorFormat("HandleModifyVisitorRequest() - WebClient user: {0}. Could not deserialize ModifyVisitorRequest. Payload: '{1}'.", webUserId, payload);
        return ErrorMessages.GERNERAL_ERROR;
      }
    }

    /// <summary>
    /// Absence data comes from m_parkingPresenceHandler.GetUsersAbsence and is sent with the
    /// request's seq.
    /// </summary>
    private ErrorMessages HandleParkingUsersAbsentRequest(string payload, int replySeq, string uuid, int webUserId)
    {
      ParkingDepartment_t parkingDepartment = JsonConvert.DeserializeObject<ParkingDepartment_t>(payload);
      if (parkingDepartment != null && !WaitForNet2())
      {
        if (m_webClientRightsHandler.UserHasProOrUltimateRight(webUserId))
        {
          SendUserAbsenceInfo(parkingDepartment.parkingId, parkingDepartment.departmentId);
          return ErrorMessages.NO_ERROR;
        }
        else
        {
          return ErrorMessages.NO_PRO_LICENCE;
        }
      }
      else
      {
        m_logger.ErrorFormat("HandleParkingUsersNotPresentRequest() - WebClient user: {0}. Could not deserialize ParkingDepartment_t. Payload: '{1}'.", webUserId, payload);
        return ErrorMessages.GERNERAL_ERROR;
      }

      void SendUserAbsenceInfo(int parkingIdx, int departmentId)
      {
        UsersAbsenceAnswer answer = new UsersAbsenceAnswer(replySeq);
        answer.payLoad = m_parkingPresenceHandler.GetUsersAbsence(parkingIdx, departmentId);
        SendAnswer(JsonConvert.SerializeObject(answer), uuid);
      }
    }

    /// <summary>
    /// Used for both failures and success acknowledgements. errParam carries the clashing PIN or
    /// token or, for report failures, the report subtitle.
    /// </summary>
    void SendError(int errorNum, int replySeq, string uuid, string errParam = null)
    {
      ErrorAnswerMessagePayload payLoad = new ErrorAnswerMessagePayload(errorNum, errParam);
      ErrorAnswerMessage error = new ErrorAnswerMessage(replySeq);
      error.payLoad = payLoad;

      SendAnswer(JsonConvert.SerializeObject(error), uuid);
    }

    /// <summary>
    /// Always returns 14 entries in Net2 field order, matching the indices AddNet2User and
    /// ModifyNet2User read from fields. Blank values become null.
    /// </summary>
    private List<string> GetUserFields(Net2UserInfo nui)
    {
      List<string> fields = new List<string>()
        {
          GetFieldContent(nui.Field1_100),
          GetFieldContent(nui.Field2_100),
          GetFieldContent(nui.Field3_50),
          GetFieldContent(nui.Field4_50),
          GetFieldContent(nui.Field5_50),
          GetFieldContent(nui.Field6_50),
          GetFieldContent(nui.Field7_50),
          GetFieldContent(nui.Field8_50),
          GetFieldContent(nui.Field9_50),
          GetFieldContent(nui.Field10_50),
          GetFieldContent(nui.Field11_50),
          GetFieldContent(nui.Field12_50),
          GetFieldContent(nui.Field13_Memo),
          GetFieldContent(nui.Field14_50),
        };

      return fields;
    }

    private string GetFieldContent(string field)
    {
      if (!String.IsNullOrWhiteSpace(field))
      {
        return field;
      }
      return null;
    }
    /// <summary>
    /// Takes one event at a time and dispatches on TypeCode; unknown codes are ignored. An
    /// exception sets m_waitForNet2, so requests are refused until Net2 reports ready, and then
    /// pauses 5 seconds. Four failures in a row end the thread: the count goes 1, 2, 3, the fourth
    /// makes it 4 &gt; 3, and the rethrow reaches the fatal handler. Any event handled without an
    /// exception resets the count.
    /// </summary>
    private void MainWebClientHandlingLoop()
    {
      m_logger.Info("Main WebClient handler worker thread started..");
      try
      {
        int numErrRetries = 0;
        // m_running becomes true only once the worker actually runs, so Dispose sees false for a
        // thread that never started.
        m_running = true;
        while (m_running)
        {
          try
          {
            QueuedEvent evt = m_webClientEventQueue.Dequeue();
            m_logger.DebugFormat("(WebClient) event: '{0}' seen.", evt.Description());
            switch (evt.TypeCode())
            {
              case 101:
                HandleWebClientNotification((AuthenticationPacket)evt);
                break;

              case 100:
                HandleParkingClientRequestEvent((MessageRequestPacket)evt);
                break;

              // Codes 2 and 6 move the web-server connection state to RUNNING or through the loss
              // handling.
              case 2:
                HandleConnectionWithWebServerEstablished();
                break;

              case 6:
                HandleConnectionWithWebServerLost((ChannelPacket)evt);
                break;

              case 207:
                HandleTickerBoxEvent((EventLogReport)evt);
                break;

              case 2002:
                SendCsvReport((FilteredReport)evt);
                break;

              case 2003:
                SendPdfReport((HistoryReport)evt);
                break;

              case 2005:
                HandleReportCreationFailed((NamedReport)evt);
                break;

              // Clearing m_running makes the loop exit after this event.
              case 999:
                m_logger.Info("(WebClient)STOP event seen..");
                m_running = false;
                break;
            }
            numErrRetries = 0; //Reset the counter
          }
          catch (Exception ex)
          {
            m_logger.ErrorFormat("An exception occurred in the MainWebClientHandlingLoop(), it is ignored. E: {0}", ex);
            m_waitForNet2 = true;
            Thread.Sleep(5000);
            numErrRetries++;
            if (numErrRetries > 3)
            {
              throw;
            }
          }
        }
      }
      catch (Exception e)
      {
        m_logger.FatalFormat("A fatal WCH Exception encountered {0}\n{1}.", e.Message, e);
        ApplicationMessenger.Show("Fatal Parking_R2 application error", string.Format("WebClient handling thread encountered a fatal exception!\n{0}\nThe application must be restarted!", e.Message));
      }
    }

    /// <summary>
    /// An authorized packet registers its token as a client and sends the backend initialization;
    /// an existing entry is kept with its subscriptions. An unauthorized packet is handled as a
    /// disconnect and removes the token.
    /// </summary>
    public void HandleWebClientNotification(AuthenticationPacket acne)
    {
      void HandleNewWebClient()
      {
        lock (m_dictUuidWebClientInfo)
        {
          if (!m_dictUuidWebClientInfo.ContainsKey(acne.Token()))
          {
            m_dictUuidWebClientInfo.Add(acne.Token(), new WebClientInfo(acne.Timeout()));
          }
        }

        SendBackendInitialize();

        // Clients that connect after FatalExceptionEncountered was set get error 100 straight
        // after initialization.
        if (FatalExceptionEncountered)
        {
          SendErrorMessage(100, acne.Token());
        }
      }

      void HandleWebClientDisconnected()
      {
        lock (m_dictUuidWebClientInfo)
        {
          if (m_dictUuidWebClientInfo.ContainsKey(acne.Token()))
          {
            m_dictUuidWebClientInfo.Remove(acne.Token());
          }
        }
      }

      void SendBackendInitialize()
      {
        // Each initialization consumes the next m_wsSeq value.
        BackEndInitializeAnswer tmr = m_accessHandler.GetBackendInitializeMessage(acne.Timeout(), acne.Token(), m_wsSeq++);

        LorvaVikWebSocketClientHandling.DAOs.WebSocketMessageAnswerContainer wsc = new LorvaVikWebSocketClientHandling.DAOs.WebSocketMessageAnswerContainer()
        {
          JsonData = JsonConvert.SerializeObject(tmr),
          Originator = acne.Token()
        };

        lock (m_lock)
        {
          m_lorvavikWebSocketClient.SendMessageAnswer(wsc);
        }
      }

      if (acne.IsAuthorized() == true)
      {
        HandleNewWebClient();
      }
      else
      {
        HandleWebClientDisconnected();
      }
    }

    /// <summary>
    /// Resets the backoff, so the next loss starts again at a one-second delay.
    /// </summary>
    private void HandleConnectionWithWebServerEstablished()
    {
      m_logger.Info("Connection with the web server is established.");
      m_connectTimerDelayFactor = 1;
      m_webSocketState = WebSocketState.RUNNING;
    }

    /// <summary>
    /// Only the drop of a running connection clears the client table; a failed first setup or a
    /// repeated failure just logs. Each call then tries to schedule one reconnect.
    /// </summary>
    private void HandleConnectionWithWebServerLost(ChannelPacket wscEvent)
    {
      switch (m_webSocketState)
      {
        case WebSocketState.RUNNING:
          m_logger.ErrorFormat("Connection with the web server is lost!! Websocket closing reason: '{0}'", wscEvent.Channel());
          m_webSocketState = WebSocketState.CONNECTION_LOST;
          HandleAllWebClientsDisconnected();
          break;

        case WebSocketState.NOT_STARTED:
          m_logger.WarnFormat("Connection with the web server could not be setup!! Websocket closing reason: '{0}'", wscEvent.Channel());
          m_webSocketState = WebSocketState.CONNECTION_LOST;
          break;

        case WebSocketState.CONNECTION_LOST:
          m_logger.WarnFormat("Connection is still not setup. Websocket closing reason: '{0}'", wscEvent.Channel());
          break;
      }

      lock (m_lock)
      {
        // Backoff trace: factor 1 schedules 1 s and becomes 2, then 2 s gives 4, 4 s gives 8, up
        // to 32 s giving 64, and from then on the delay stays at 64 s. A loss reported while a
        // timer is still pending schedules nothing and leaves the factor unchanged.
        if (StartWebSocketClientDelayed()) //if there is NO current m_connectToWebServerTimer active, then start a new one here
        {
          if (m_connectTimerDelayFactor < 64) //limit the retry delay
          {
            m_connectTimerDelayFactor *= 2;
          }
        }
      }

      void HandleAllWebClientsDisconnected()
      {
        lock (m_dictUuidWebClientInfo)
        {
          // Every registration and subscription is dropped; a client is known again only after a
          // new authorized AuthenticationPacket.
          m_dictUuidWebClientInfo.Clear();
        }
      }
    }

    /// <summary>
    /// Schedules a single reconnect after m_connectTimerDelayFactor seconds unless a timer is still
    /// enabled, and returns whether one was scheduled. The callback connects only while the loop is
    /// running, then clears the timer field so the next loss can schedule again.
    /// </summary>
    bool StartWebSocketClientDelayed()
    {
      if (m_connectToWebServerTimer == null || !m_connectToWebServerTimer.Enabled)
      {
        m_connectToWebServerTimer = m_scheduler.Schedule(m_connectTimerDelayFactor * 1000, new ScheduledActions.ScheduledAction((o) =>
        {
          if (m_running)
          {
            m_logger.Debug("Starting the websocket client..");
            lock(m_lock)
            {
              ((WebSocketClientBase)m_lorvavikWebSocketClient).Connect();
            }
          }
          m_connectToWebServerTimer = null;
        }), null);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Each client with the ticker box open gets the event's records anonymized for its own web
    /// user id, with init false.
    /// </summary>
    private void HandleTickerBoxEvent(EventLogReport tbe)
    {
      foreach (KeyValuePair<string, WebClientInfo> kvp in m_dictUuidWebClientInfo)
      {
        if (m_dictUuidWebClientInfo[kvp.Key].hasTickerBoxOpen)
        {
          TickerBoxMessagePayload payLoad = new TickerBoxMessagePayload();
          payLoad.entries = m_tickerBoxHandler.GetAnonymizedTickerBoxEntries(kvp.Value.webClientUserId, tbe.Records());
          payLoad.init = false;

          TickerBoxMessage tickerBoxMessage = new TickerBoxMessage();
          tickerBoxMessage.payLoad = payLoad;

          SendAnswer(JsonConvert.SerializeObject(tickerBoxMessage), kvp.Key);
        }
      }
    }

    /// <summary>
    /// The report's Title() addresses the client as its uuid, and Subtitle() fills the payload
    /// together with the "csv" format.
    /// </summary>
    private void SendCsvReport(FilteredReport crre)
    {
      ReportAnswer ra = new ReportAnswer();
      ra.payLoad = new ReportPayload(crre.Subtitle(), "csv", crre.Title());
      SendAnswer(JsonConvert.SerializeObject(ra), ((TitledReportBase)crre).Title());
    }

    /// <summary>
    /// Sent with seq 0 because no request seq is available here; the report subtitle becomes the
    /// error parameter.
    /// </summary>
    private void HandleReportCreationFailed(NamedReport crfe)
    {
      SendError((int)ErrorMessages.REPORT_GENERATION_FAILED, 0, crfe.Title(), crfe.Subtitle());
    }

    private void SendPdfReport(HistoryReport prre)
    {
      ReportAnswer ra = new ReportAnswer();
      ra.payLoad = new ReportPayload(prre.Subtitle(), "pdf", prre.Title());
      SendAnswer(JsonConvert.SerializeObject(ra), ((TitledReportBase)prre).Title());
      m_logger.DebugFormat("PDF report: '{0}' sent.", prre.Subtitle());
    }

    /// <summary>
    /// Sends all counters to the web server in one message, then refreshes parking-details
    /// subscribers for each listed parking and department.
    /// </summary>
    public void BroadcastCounterValues(List<ParkingCounterInfo> lstPCI)
    {
      CounterValueInfoListMessage cvilm = new CounterValueInfoListMessage(m_wsSeq++);
      foreach (ParkingCounterInfo pci in lstPCI)
      {
        cvilm.payLoad.Add(new CounterValueInfo(pci.ParkingIdx, pci.DepartmentId, pci.CurrentlyPresent));
      }

      // Originator stays empty here, whereas replies set it to the requesting client's uuid.
      LorvaVikWebSocketClientHandling.DAOs.WebSocketMessageAnswerContainer nt = new LorvaVikWebSocketClientHandling.DAOs.WebSocketMessageAnswerContainer()
      {
        JsonData = JsonConvert.SerializeObject(cvilm),
        Originator = ""
      };

      lock (m_lock)
      {
        m_lorvavikWebSocketClient.SendMessageAnswer(nt);
      }

      BroadcastParkingDetailsInfoToAll(lstPCI);
    }

    /// <summary>
    /// A null counter info is ignored.
    /// </summary>
    public void BroadcastCounterAndOccupanceValues(ParkingCounterInfo pci)
    {
      if (pci != null)
      {
        BroadcastCounterValues(pci);

        BroadcastParkingDetailsInfo(pci.ParkingIdx, pci.DepartmentId);
      }
    }

    private void BroadcastCounterValues(ParkingCounterInfo pci)
    {
      CounterValueInfoListMessage cvilm = new CounterValueInfoListMessage(m_wsSeq++);
      cvilm.payLoad.Add(new CounterValueInfo(pci.ParkingIdx, pci.DepartmentId, pci.CurrentlyPresent));

      LorvaVikWebSocketClientHandling.DAOs.WebSocketMessageAnswerContainer nt = new LorvaVikWebSocketClientHandling.DAOs.WebSocketMessageAnswerContainer()
      {
        JsonData = JsonConvert.SerializeObject(cvilm),
        Originator = ""
      };

      m_logger.DebugFormat("Broadcasting new counter values for parkingIdx: {0}, departmentName: {1}, numPresent: {2}, max: {3}.", 
        pci.ParkingIdx, pci.DepartmentName, pci.CurrentlyPresent, pci.MaxAllowed);

      lock (m_lock)
      {
        m_lorvavikWebSocketClient.SendMessageAnswer(nt);
      }
    }

    /// <summary>
    /// The payload id is the serial as text. The log label prefers held open over closed, and
    /// closed over open.
    /// </summary>
    public void BroadcastBarrierState(int serial, LorvaTro.DAO.State state)
    {
      WidgetState ws = new WidgetState()
      {
        payLoad = new WidgetStatePayload()
      };

      ws.payLoad.id = serial.ToString();
      ws.payLoad.state = state;

      LorvaVikWebSocketClientHandling.DAOs.WebSocketMessageAnswerContainer nt = new LorvaVikWebSocketClientHandling.DAOs.WebSocketMessageAnswerContainer()
      {
        JsonData = JsonConvert.SerializeObject(ws),
        Originator = ""
      };

      m_logger.DebugFormat("Broadcasting barrier state: [{0}] for ACU: {1}.",
        state.heldOpen ? "held open" : (state.closed ? "closed" : "open"), serial);

      lock (m_lock)
      {
        m_lorvavikWebSocketClient.SendMessageAnswer(nt);
      }
    }

    /// <summary>
    /// Pushes details only to clients subscribed to exactly this parking and department, with seq
    /// -1.
    /// </summary>
    void BroadcastParkingDetailsInfo(int parkingIdx, int departmentId)
    {
      lock (m_dictUuidWebClientInfo)
      {
        foreach (KeyValuePair<string, WebClientInfo> kvp in m_dictUuidWebClientInfo)
        {
          if (kvp.Value.parkingDetailOnOff.on &&
              kvp.Value.parkingDetailOnOff.departmentId == departmentId &&
              kvp.Value.parkingDetailOnOff.parkingId == parkingIdx)
          {
            SendParkingDetailsInfo(kvp.Key, parkingIdx, departmentId);
          }
        }
      }
    }

    /// <summary>
    /// Pushes to subscribers of any parking in the department, each receiving the parking it
    /// subscribed to.
    /// </summary>
    void BroadcastAllParkingsDetailsInfo(int departmentId)
    {
      lock (m_dictUuidWebClientInfo)
      {
        foreach (KeyValuePair<string, WebClientInfo> kvp in m_dictUuidWebClientInfo)
        {
          if (kvp.Value.parkingDetailOnOff.on &&
              kvp.Value.parkingDetailOnOff.departmentId == departmentId)
          {
            SendParkingDetailsInfo(kvp.Key, kvp.Value.parkingDetailOnOff.parkingId, departmentId);
          }
        }
      }
    }

    private void BroadcastParkingDetailsInfoToAll(List<ParkingCounterInfo> lstPci)
    {
      foreach (ParkingCounterInfo pci in lstPci)
      {
        BroadcastParkingDetailsInfo(pci.ParkingIdx, pci.DepartmentId);
      }
    }

    /// <summary>
    /// Unlike SendAnswer, this sends only for positive numbers and only when the client exists and
    /// reports a connection; otherwise the message is dropped.
    /// </summary>
    public void SendErrorMessage(int errorMessageNr, string uuid)
    {
      if (errorMessageNr > 0)
      {
        ErrorAnswerMessage em = new ErrorAnswerMessage(m_wsSeq++);
        em.payLoad = new ErrorAnswerMessagePayload(errorMessageNr, null);

        LorvaVikWebSocketClientHandling.DAOs.WebSocketMessageAnswerContainer ac = new LorvaVikWebSocketClientHandling.DAOs.WebSocketMessageAnswerContainer()
        {
          JsonData = JsonConvert.SerializeObject(em),
          Originator = uuid
        };
        lock (m_lock)
        {
          if (m_lorvavikWebSocketClient != null && ((WebSocketClientBase)m_lorvavikWebSocketClient).IsConnected())
          {
            m_lorvavikWebSocketClient.SendMessageAnswer(ac);
          }
        }
      }
    }

    /// <summary>
    /// Addresses a serialized answer to one client by uuid. After Stop has nulled the client, the
    /// message is silently dropped.
    /// </summary>
    void SendAnswer(string payLoad, string uuid)
    {
      LorvaVikWebSocketClientHandling.DAOs.WebSocketMessageAnswerContainer wsc = new LorvaVikWebSocketClientHandling.DAOs.WebSocketMessageAnswerContainer()
      {
        JsonData = payLoad,
        Originator = uuid
      };

      lock (m_lock)
      {
        m_lorvavikWebSocketClient?.SendMessageAnswer(wsc);
      }
    }

    /// <summary>
    /// Returns the first serial whose array holds peripheralId at index 0 or 1, or 0 when none
    /// matches.
    /// </summary>
    int GetSerialByPeripheralId(int peripheralId)
    {
      foreach (KeyValuePair<int, Int32[]> kvp in m_allPeripheralIdsBySerial)
      {
        if (kvp.Value[0] == peripheralId || kvp.Value[1] == peripheralId)
        {
          return kvp.Key;
        }
      }

      return 0;
    }
  }
}
