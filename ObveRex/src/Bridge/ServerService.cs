using log4net;
using Resources.Strings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Bridge
{
	/// <summary>
	///     Logic of the process
	/// </summary>
	internal class ServerService : Net2SrvBase.BaseLogic<ServiceSettings>
	{
		/// <summary>
		///     Global logger
		/// </summary>
		private static readonly ILog _log = LogManager.GetLogger(StringTable.StringSlot255());

		/// <summary>
		///     server for the apps / infoterminals
		/// </summary>
		private WebServerHost m_appServer;

		/// <summary>
		///     websocket server for the webclients
		/// </summary>
		private WebHost m_webClientServer;

		/// <summary>
		///     helper class
		/// </summary>
		private ConfigWatcher m_configWatcher;

		/// <summary>
		///     registered modules
		/// </summary>
		private Dictionary<string, WebSocketSession2> sm_app = new Dictionary<string, WebSocketSession2>();

		private NetworkGateway shared_service_controller;

		private DatabaseLink shared_notification_webserver;

        public ServerService() : base()
		{
			// Runs in the constructor so that relative paths used later resolve against the
			// assembly folder, not the process start directory.
			SetWorkingDirectory();
		}

        /// <summary>
        ///     needed by the general framework logic
        ///     property to detect if we are to be started or not
        /// </summary>
        /// <returns></returns>
        protected override bool IsStartOfNet2Required()
        {
            return m_settings.R();
        }

        /// <summary>
        ///     set current working directory as base for all additional resources.
        /// </summary>
        private void SetWorkingDirectory()
		{
			var current_dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			// This changes the working directory for the whole process.
			Directory.SetCurrentDirectory(current_dir);
			_log.DebugFormat(StringTable.StringSlot213(), current_dir);
		}

		/// <summary>
		///     check licence (mandatory procedure after service specialisation)
		///     so far we do not need that.
		/// </summary>
		protected override void TestLicence()
		{
			m_licenceType = global::a.LicenceType.Infoterminal;
		}

        /// <summary>
        ///     in case the app start fails, the start is disabled in the settings
        ///     for a known cause, so the process is not restarted again and again.
        /// </summary>
        /// <param name="errorMessage">error message of the failed start</param>
        protected override void OnFailedToStart(string errorMessage)
        {
            // Only a message containing the known cause disables the start and then calls X(). Any
            // other failure leaves the settings as they are.
            if (errorMessage != null && errorMessage.Contains(StringTable.StringSlot214()))
            {
                m_settings.D(false);
                m_settings.X();
                _log.Warn(StringTable.StringSlot215());
            }
        }

        /// <summary>
        ///     does the service stuff
        ///     there are two user accessible services, one providing websockets for the WebClient (browsers), another to communicate
        ///     with the apps.
        /// </summary>
        protected override void CustomStart()
		{
			_log.Info(StringTable.StringSlot216());

			m_configWatcher = new ConfigWatcher(m_settings);
			m_configWatcher.A();

			try
			{
				// The early return leaves every server field null. CustomStop relies on its null
				// checks for this case.
				if (!m_settings.R())
				{
					_log.Info(StringTable.StringSlot217());
					_log.Info(StringTable.StringSlot218());
					_log.Info(StringTable.StringSlot217());
					return;
				}

				// Built before StartWebClientServer, which passes it to AuthenticationService.
				shared_service_controller = new NetworkGateway(m_net2XS);

				_log.Info(StringTable.StringSlot219());
				_log.Info(StringTable.StringSlot220());
                _log.InfoFormat(StringTable.StringSlot221(), m_settings.v());

                _log.InfoFormat(StringTable.StringSlot222(), m_settings.aJ());
                _log.InfoFormat(StringTable.StringSlot223(), m_settings.ad());

				if (m_settings.aj())
				{
					if (m_settings.ak() >= 0)
					{
						_log.DebugFormat(StringTable.StringSlot224(), m_settings.ak());
					}
					else
					{
						_log.DebugFormat(StringTable.StringSlot225(), m_settings.aL());
					}
					var secure_text = m_settings.aK() ? StringTable.StringSlot040() : StringTable.StringSlot226();
					_log.Info(StringTable.StringSlot227() + secure_text + StringTable.StringSlot228());
				}
				else
				{
					_log.Info(StringTable.StringSlot229());
				}

				_log.InfoFormat(StringTable.StringSlot230(), m_settings.al());
				_log.InfoFormat(StringTable.StringSlot231(), m_settings.aM());

				_log.InfoFormat(StringTable.StringSlot232(), m_settings.aE());

				if (m_settings.ad())
				{
					if (m_settings.aF())
					{
						_log.InfoFormat(StringTable.StringSlot233(), m_settings.af());
					}
					else
					{
						_log.Info(StringTable.StringSlot234());
					}
					_log.InfoFormat(StringTable.StringSlot235(), m_settings.aI());
				}

				_log.InfoFormat(StringTable.StringSlot236(), m_settings.am());

				_log.InfoFormat(StringTable.StringSlot237());

                // Must run before StartWebClientServer, so that socket behaviors created for the
                // new server read the flag.
                if (m_settings.am())
				{
					WebSocketSession2.SetIgnoreExtensions(true);
					ClientSocketBehavior.SetIgnoreExtensions(true);
				}

				// the services exchange information, so we need to establish the distribution 
				// system first, as both, however, are started later, this is no problem.
				StartWebClientServer();

				StartAppServer();

				StartNotificationServer();
			}
			catch (Exception exception)
			{
				// Any start error disables the start in the settings, calls X(), and rethrows to
				// the framework.
				global::a.EventLogger.A(StringTable.StringSlot238(), StringTable.StringSlot239() + exception.Message);

				m_settings.D(false);
				m_settings.X();

				_log.Warn(StringTable.StringSlot240());
				_log.Fatal(StringTable.StringSlot241(), exception);

				throw exception;
			}

			_log.Debug(StringTable.StringSlot242());
		}

		/// <summary>
		///     stops all servers and the helper class
		/// </summary>
		protected override void CustomStop()
		{
			_log.Debug(StringTable.StringSlot243());

			try
			{
				// Each server may be null if CustomStart returned early or threw partway, hence
				// the separate checks.
				if (m_webClientServer != null)
				{
					m_webClientServer.Stop();
				}

				if (m_appServer != null)
				{
					m_appServer.Stop();
				}

				if (m_configWatcher != null)
				{
					m_configWatcher.a();
				}

				if (shared_notification_webserver != null)
				{
					shared_notification_webserver.E();
				}
			}
			catch (Exception exception)
			{
				_log.Error(StringTable.StringSlot244() + exception.Message);
			}

			_log.Debug(StringTable.StringSlot245());
		}

		/// <summary>
		///     starts a Webserver ot inform webclients, that notification are ready
		/// </summary>
		private void StartNotificationServer()
		{
			if (m_settings.ac())
			{
				int webserverPort = m_settings.aa();
				string webserverIp = m_settings.aB();
				string webserverWebroot = m_settings.ab();
				string certificateThumbprint = m_settings.Z();
				string appMgrIP = m_settings.z();
				bool verbose = m_settings.aA();
				bool useSecureChannel = m_settings.aK();

				_log.DebugFormat(StringTable.StringSlot246(), webserverPort, webserverIp, m_settings.Z(), m_settings.z(), m_settings.aA());

				shared_notification_webserver = new DatabaseLink(webserverIp, webserverPort, webserverWebroot, certificateThumbprint, appMgrIP, verbose, useSecureChannel);
				// A false result from a() throws into CustomStart, which then disables the start.
				if (!shared_notification_webserver.a())
				{
					throw new Exception(StringTable.StringSlot247());
				}
			}
			else
			{
				_log.Debug(StringTable.StringSlot248());
			}
		}

		/// <summary>
		///     starts necessary services
		/// </summary>
		private void StartWebClientServer()
		{
			if (m_settings.ad())
			{
				System.Security.Cryptography.X509Certificates.X509Certificate2 cert = null;

				if (m_settings.aF())
				{
					// by fingerprint selection
					cert = global::B.CertificateLoader.A(m_settings.af(), m_settings.aH());
				}
				else
				{
					// by cert friendlyname
					cert = global::B.CertificateLoader.A(m_settings.aI());
				}

				// Both lookup paths can return null. The message quotes the friendly name even
				// when the fingerprint path was used.
				if (cert == null)
				{
					throw new Exception(StringTable.StringSlot249() + m_settings.aI() + StringTable.StringSlot250());
				}
				m_webClientServer = new WebHost(m_settings.v(), m_settings.ae(), shared_service_controller, cert, m_settings.aG(), 0, null, null);
			}
			else
			{
				m_webClientServer = new WebHost(m_settings.v(), m_settings.ae(), shared_service_controller);
			}

            m_webClientServer.SetHideOperatorNames(m_settings.al());

            m_webClientServer.SetExcludedOperatorIds(m_settings.aM());

			// Read by RequestHandler.HandleRequest for its request-logging bit.
			RequestHelper.DebugFlags = m_settings.C();

            if (m_settings.aj())
			{
				// A negative ak() selects the aL() variant. Zero or more is passed to A() and then
				// e() is called.
				if (m_settings.ak() < 0)
				{
					m_webClientServer.SetRoleId(m_settings.aL());
				}
				else
				{
					m_webClientServer.SetOperatorId(m_settings.ak());
					m_webClientServer.RefreshOperator();
				}
			}

			if (m_webClientServer.Start())
			{
				if (m_settings.ad())
				{
					_log.DebugFormat(StringTable.StringSlot251(), m_settings.v());
				}
				else
				{
					_log.DebugFormat(StringTable.StringSlot252(), m_settings.v());
				}
			}
			else
			{
				// Throwing here makes CustomStart disable the start and rethrow.
				throw new Exception(StringTable.StringSlot253());
			}
		}

		/// <summary>
		///     starts a Websocket Server, that the apps can process messages
		///     from other apps through the web server.
		/// </summary>
		private void StartAppServer()
		{
			if (m_settings.aE())
			{
				System.Security.Cryptography.X509Certificates.X509Certificate2 cert = global::B.CertificateLoader.A(m_settings.ag(), m_settings.ah());
				this.m_appServer = new WebServerHost(m_settings.aJ(), StringTable.StringSlot141(), cert, m_settings.aD(), m_settings.o());
			}
			else
			{
				this.m_appServer = new WebServerHost(m_settings.aJ(), StringTable.StringSlot141(), m_settings.aD(), m_settings.o());
			}

			if (m_appServer.Start())
			{
				if (m_settings.aE())
				{
					_log.DebugFormat(StringTable.StringSlot251(), m_settings.aJ());
				}
				else
				{
					_log.DebugFormat(StringTable.StringSlot252(), m_settings.aJ());
				}
			}
			else
			{
				// Same failure path as the web client server: CustomStart disables the start and
				// rethrows.
				throw new Exception(StringTable.StringSlot254());
			}
		}

	}
}
