/*
 * Receives licence plate readings from cameras through an embedded HTTP server, filters them,
 * stores their images and queues a camera report for each accepted reading. The server raises
 * OnNewANPRData, and HandleNewANPRData processes each reading under one lock. It first prunes
 * expired cache entries, then drops readings with an empty plate, low confidence or an unknown
 * camera. It also drops a plate seen recently by a camera facing the other way. Accepted readings
 * are cached per direction, their images are stored unless the same camera just reported the same
 * plate, and a CameraReport is queued unless SetWaitForNet2 has turned reporting off. The two
 * direction caches and the per-camera last-plate map are shared state guarded by m_lock, which
 * RemoveLicenceplateFromCache also takes.
 */
using ANPRServer;
using ANPRServer.ClientWorkers;
using ANPRServer.DOAs;
using App.Configuration;
using App.Contracts;
using B;
using ImageStore;
using log4net;
using LorvaTro.DAO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorvaTro.Logic
{
    internal class ANPRCameraHandler : IDisposable
    {
        /// <summary>
        /// Queue that receives one CameraReport per reading that passes every filter.
        /// </summary>
        private EventQueue<QueuedEvent> m_eventQueue;
        private ANPRHttpServer m_cameraServer;
        private I_StoreImages m_imageStoreHandler;
        /// <summary>
        /// Maps camera names sent by the server to ACU and reader details; lookups take the first
        /// entry with a matching CameraName.
        /// </summary>
        private List<AcuCameraName> m_lstAcuCameraNames;
        /// <summary>
        /// Seconds during which the same plate from the same camera does not have its images stored
        /// again; it also takes part in cache expiry.
        /// </summary>
        private int m_sameLpImageHoldOffTimeInSec;
        /// <summary>
        /// Seconds during which a plate already seen by an opposite-direction camera is ignored.
        /// </summary>
        private int m_oppositeCameraHoldOffTimeInSec;
        /// <summary>
        /// Readings whose confidence is strictly below this value are dropped; a confidence equal
        /// to it passes.
        /// </summary>
        private int m_confidenceThreshold;
        /// <summary>
        /// Accepted entrance readings, pruned on every new reading; holds at most one entry per
        /// camera and plate pair.
        /// </summary>
        private List<ANPRData> m_ANPREntranceData = new List<ANPRData>();
        private List<ANPRData> m_ANPRExitData = new List<ANPRData>();
        /// <summary>
        /// Last plate and time per camera name, used only to decide whether to store images;
        /// entries are updated in place and never removed.
        /// </summary>
        private Dictionary<string, LastLicencePlateImage> m_dictLicencePlateByCameraName = new Dictionary<string, LastLicencePlateImage>();
        /// <summary>
        /// When true, readings are still cached and their images stored, but no report is queued;
        /// it is written without taking m_lock.
        /// </summary>
        private bool m_waitForNet2;
        /// <summary>
        /// Guards both direction lists and the last-plate dictionary against concurrent camera
        /// callbacks and cache removals.
        /// </summary>
        private object m_lock = new object();

        private static readonly ILog m_logger = LogManager.GetLogger("ACH");

        public ANPRCameraHandler(
            EventQueue<QueuedEvent> eventQueue,
            ParkingR2Settings settings,
            I_StoreImages imageStoreHandler,
            List<AcuCameraName> lstAcuCameraNames)
        {
            m_eventQueue = eventQueue;
            
            m_cameraServer = new ANPRHttpServer((ServerTypeEnum)settings.ParkingAreaCount(), settings.ServerPort(), settings.AccessMode() == AccessMode.Secure);
            // The handler is attached here, but the server is only started at the end of the
            // constructor, after every field the handler reads is set.
            m_cameraServer.OnNewANPRData += HandleNewANPRData;
            if (!string.IsNullOrWhiteSpace(settings.ServiceUserName()))
            {
                m_cameraServer.SetAuthentication(settings.ServiceUserName(), settings.ServicePassword());
            }
            // Server debug output is on only when bit 0x8000 of the configured debug flags is set.
            m_cameraServer.SetDebug((((ConfigBase)settings).DebugFlags() & 0x8000) == 0x8000);

            m_imageStoreHandler = imageStoreHandler;
            m_sameLpImageHoldOffTimeInSec = settings.EntranceHoldoffSeconds();
            m_oppositeCameraHoldOffTimeInSec = settings.CardHoldoffSeconds();
            // The confidence threshold is taken from the PollIntervalSeconds setting.
            m_confidenceThreshold = settings.PollIntervalSeconds();
            m_logger.InfoFormat("Camera brand: '{0}', port: {1}. Root folder: '{2}', image retention time (hours): {3}, " +
                "same licence plate image hold off time: {4} userName and opposite camera hold off time: {5} userName, " +
                "confidence_threshold: {6}.",
                settings.ParkingAreaCount(), settings.ServerPort(), settings.LogFolder(), settings.RetentionHours(), m_sameLpImageHoldOffTimeInSec,
                m_oppositeCameraHoldOffTimeInSec, m_confidenceThreshold);

            m_lstAcuCameraNames = lstAcuCameraNames;
            // Starting last keeps HandleNewANPRData from running while hold-off times, the
            // threshold or the camera list are still unset.
            m_cameraServer.Start();
        }

        public void SetWaitForNet2(bool waitForNet2)
        {
            m_waitForNet2 = waitForNet2;
        }

        /// <summary>
        /// Removes only the first cached entry with this plate in the chosen direction, whatever
        /// camera it came from. Another camera's entry for the same plate can remain and still
        /// suppress opposite-direction readings. If no entry is found, a warning is logged.
        /// </summary>
        public void RemoveLicenceplateFromCache(bool isEntrance, string licencePlate)
        {
            lock (m_lock)
            {
                string txtMode = (isEntrance) ? "entrance-" : "exit-";
                List<ANPRData> lstWork = (isEntrance) ? m_ANPREntranceData : m_ANPRExitData;
                ANPRData work = lstWork.FirstOrDefault(x => x.LicensePlate == licencePlate);
                if (work != null)
                {
                    lstWork.Remove(work);
                    m_logger.Info($"Licence plate: '{licencePlate}' is removed from the {txtMode} cache.");
                }
                else
                {
                    m_logger.Warn($"Licence plate: '{licencePlate}' could NOT be removed from the {txtMode} cache.");
                }
            }
        }

        /// <summary>
        /// Builds a new list on each call, one device per configured camera entry, in the same
        /// order.
        /// </summary>
        public List<AnprDevice> GetAnprDevices()
        {
            List<AnprDevice> anprDevices = new List<AnprDevice>();

            foreach(AcuCameraName acn in m_lstAcuCameraNames)
            {
                AnprDevice device = new AnprDevice
                {
                    address = acn.AcuSerial,
                    camera = acn.CameraName,
                    isEntry = acn.IsEntranceCamera,
                    name = acn.ReaderName
                };
                anprDevices.Add(device);
            }

            return anprDevices;
        }

        /// <summary>
        /// The null check lets Stop run even if the server was never assigned; Dispose also calls
        /// it.
        /// </summary>
        public void Stop()
        {
            m_cameraServer?.Stop();
        }

        private void ClearExpiredANPRDataFromCache()
        {
            //Both entrance and exit list are cleared using the longest withhold time.

            int treshHoldTimeInSec = (m_oppositeCameraHoldOffTimeInSec > m_sameLpImageHoldOffTimeInSec)
                ? m_oppositeCameraHoldOffTimeInSec : m_sameLpImageHoldOffTimeInSec;

            ClearANPRList(m_ANPREntranceData, treshHoldTimeInSec, true);
            ClearANPRList(m_ANPRExitData, treshHoldTimeInSec, false);
        }

        private void ClearANPRList(List<ANPRData> lstData, int tresholdTimeInSec, bool isEntrance)
        {
            // Compares local wall-clock time with each reading's Time, so expiry depends on the
            // camera timestamps matching server time.
            DateTime now = DateTime.Now;
            string txtMode = (isEntrance) ? "entrance" : "exit";
            // Iterates backwards so that RemoveAt does not shift entries that have not yet been
            // checked.
            for (int i = lstData.Count - 1; i >= 0; i--)
            {
                // The comparison is strict: with a threshold of 30, an entry 31 seconds old is
                // removed and one exactly 30 seconds old is kept.
                if (now.Subtract(lstData[i].Time).TotalSeconds > tresholdTimeInSec)
                {
                    m_logger.Debug($"Removing expired licenceplate: '{lstData[i].LicensePlate}' seen at {txtMode} " +
                        $"camera: '{lstData[i].DeviceName}.");
                    lstData.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Looks in the opposite-direction cache for the first entry with the same plate and
        /// measures the new reading's time minus that entry's time. For example, with a hold-off of
        /// 20, an exit sighting at 10:00:05 and an entrance reading at 10:00:15 differ by 10
        /// seconds, so the reading is ignored. A negative difference is also below the hold-off, so
        /// the reading is ignored too.
        /// </summary>
        private bool IsLicenceplateSeenAtOtherDirectionCamera(ANPRData anprData, AcuCameraName acn)
        {
            List<ANPRData> lstCheck = (acn.IsEntranceCamera) ? m_ANPRExitData : m_ANPREntranceData;
            ANPRData check = lstCheck.FirstOrDefault(x => x.LicensePlate == anprData.LicensePlate);
            if (check != null)
            {
                TimeSpan sinceLastSeen = anprData.Time.Subtract(check.Time);
                if (sinceLastSeen.TotalSeconds < m_oppositeCameraHoldOffTimeInSec)
                {
                    m_logger.Info(
                        $"Licence plate: '{anprData.LicensePlate}' is already seen: {sinceLastSeen.TotalSeconds} " +
                        $"seconds ago by camera: '{anprData.DeviceName}' " +
                        $"watching in the *opposite* direction and within 'opposite camera holdoff' time of: " +
                        $"{m_oppositeCameraHoldOffTimeInSec} seconds.\n" +
                        $"This licenceplate: '{anprData.LicensePlate}' will be ignored!"
                        );
                    return true;
                }
                else
                {
                    m_logger.Info(
                        $"Licence  plate: '{anprData.LicensePlate}' *is* seen by camera: '{anprData.DeviceName}' " +
                        $"watching in the *opposite* direction {sinceLastSeen.TotalSeconds} seconds ago. This is " +
                        $"*outside* the 'opposite camera holdoff' time of: {m_oppositeCameraHoldOffTimeInSec} seconds.");
                }
            }
            return false;
        }

        /// <summary>
        /// Only a null, empty or whitespace-only plate is rejected; the plate's format is not
        /// checked.
        /// </summary>
        private bool IsValidANPRData(ANPRData anprData)
        {
            if (string.IsNullOrWhiteSpace(anprData.LicensePlate))
            {
                m_logger.WarnFormat("Camera: '{0}' has sent an 'empty' licence plate.", anprData.DeviceName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// With a threshold of 80, a confidence of 79 is dropped and 80 passes.
        /// </summary>
        private bool IsANPRdataTrustWorthy(ANPRData anprData)
        {
            if (anprData.LicensePlateConfidence < m_confidenceThreshold)
            {
                m_logger.Info(
                    $"Licenceplate: {anprData.LicensePlate} is ignored because the confidence: " +
                    $"{anprData.LicensePlateConfidence} is " +
                    $"below the set threshold of: {m_confidenceThreshold}.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Matches CameraName to the reading's DeviceName with case-sensitive string equality. A
        /// null result makes HandleNewANPRData drop the reading.
        /// </summary>
        private AcuCameraName GetAcuCameraName(ANPRData anprData)
        {
            AcuCameraName lstAcn = m_lstAcuCameraNames
                            .Find(x =>
                                x.CameraName.Equals(anprData.DeviceName)
                            );

            if (lstAcn == null)
            {
                m_logger.WarnFormat("Couldn't find 'AcuCameraName' info for camera: '{0}'.", anprData.DeviceName);
            }

            return lstAcn;
        }

        private void AddToANPRDataList(ANPRData anprData, AcuCameraName acn)
        {
            // Entrance cameras feed the entrance list and all others feed the exit list.
            List<ANPRData> lstWork = (acn.IsEntranceCamera) ? m_ANPREntranceData : m_ANPRExitData;
            ANPRData check = lstWork.FirstOrDefault(x => 
                x.DeviceName == acn.CameraName && x.LicensePlate == anprData.LicensePlate);
            // A repeat sighting from the same camera leaves the first entry and its older Time in
            // place, so expiry counts from the first sighting.
            if (check == null)
            {
                lstWork.Add(anprData);
            }
        }
        
        /// <summary>
        /// Returns false when this camera last reported the same plate within the hold-off, and
        /// refreshes the stored time so the window slides. With a hold-off of 10, for example,
        /// sightings at 0, 8, 17 and 30 seconds store images at 0, skip at 8 and 17 (each within 10
        /// seconds of the previous one), then store at 30. A different plate or an expired window
        /// overwrites the entry and returns true.
        /// </summary>
        private bool MustImagesBeStored(ANPRData anprData)
        {
            if (m_dictLicencePlateByCameraName.ContainsKey(anprData.DeviceName))
            {
                if (m_dictLicencePlateByCameraName[anprData.DeviceName].LicencePlate == anprData.LicensePlate)
                {
                    if ((anprData.Time - m_dictLicencePlateByCameraName[anprData.DeviceName].EventDateTime).TotalSeconds
                        <= m_sameLpImageHoldOffTimeInSec)
                    {
                        //Same ANPR data seen, do NOT store (new) the images.
                        m_dictLicencePlateByCameraName[anprData.DeviceName].EventDateTime = anprData.Time;
                        m_logger.Debug(
                            $"Images of licenceplate: '{anprData.LicensePlate}' are already stored for " +
                            $"camera: '{anprData.DeviceName}'"
                            );
                        return false;
                    }
                }
                m_dictLicencePlateByCameraName[anprData.DeviceName].LicencePlate = anprData.LicensePlate;
                m_dictLicencePlateByCameraName[anprData.DeviceName].EventDateTime = anprData.Time;
            }
            else
            {
                m_dictLicencePlateByCameraName.Add(
                    anprData.DeviceName, new LastLicencePlateImage(anprData.Time, anprData.LicensePlate));
            }
            return true;
        }
        
        /// <summary>
        /// Stores the overview and cutout images independently as jpg, each only when its byte data
        /// is present. A warning is logged when neither image was stored; a missing size or
        /// position only affects logging.
        /// </summary>
        private void CheckAndHandleImageData(ANPRData anprData)
        {
            bool overviewSent = false;
            bool cutoutSent = false;

            if (anprData.OverviewImage != null)
            {
                if (anprData.OverviewImage.ImageSize.HasValue)
                {
                    m_logger.DebugFormat("Overview image size: {0}(w) x {1}(h)",
                        anprData.OverviewImage.ImageSize.Value.Width, anprData.OverviewImage.ImageSize.Value.Height);
                }
                else 
                {
                    m_logger.WarnFormat("Overview image from device: '{0}' is missing the ImageSize.",
                        anprData.DeviceName);
                }

                if (anprData.OverviewImage.ImageData != null)
                {
                    m_imageStoreHandler.StoreImage(
                        ImgTypeEnum.OVERVIEW,
                        anprData.DeviceName,
                        anprData.LicensePlate,
                        anprData.Time, anprData.OverviewImage.ImageData, "jpg");
                    overviewSent = true;
                }
                else
                {
                    m_logger.WarnFormat("Overview image from device: '{0}' doesn't contain a OverviewImage",
                        anprData.DeviceName);
                }
            }
            if (anprData.CutoutImage != null)
            {
                if (anprData.CutoutImage.ImagePosition.HasValue)
                {
                    m_logger.DebugFormat("Cutout image position: {0}(x) x {1}(y)",
                        anprData.CutoutImage.ImagePosition.Value.X, anprData.CutoutImage.ImagePosition.Value.Y);
                }
                if (anprData.CutoutImage.ImageSize.HasValue)
                {
                    m_logger.DebugFormat("Cutout image size: {0}(w) x {1}(h)",
                        anprData.CutoutImage.ImageSize.Value.Width, anprData.CutoutImage.ImageSize.Value.Height);
                }

                if (anprData.CutoutImage.ImageData != null)
                {
                    m_imageStoreHandler.StoreImage(
                        ImgTypeEnum.CUTOUT,
                        anprData.DeviceName,
                        anprData.LicensePlate,
                        anprData.Time,
                        anprData.CutoutImage.ImageData, "jpg");
                    cutoutSent = true;
                }
                else
                {
                    m_logger.WarnFormat("ANPR data from camera: '{0}' doesn't contain a CutoutImage",
                        anprData.DeviceName);
                }
            }
            if (!cutoutSent && !overviewSent)
            {
                m_logger.Warn($"ANPR data from camera: '{anprData.DeviceName}' doesn't contain an overview image nor a cutout image!");
            }
        }

        /// <summary>
        /// Runs on the camera server's callback; the lock serializes it with other callbacks and
        /// with cache removal.
        /// </summary>
        protected void HandleNewANPRData(ANPRData anprData)
        {
            lock (m_lock)
            {
                // Pruning first keeps stale entries from suppressing this reading in the
                // opposite-direction check.
                ClearExpiredANPRDataFromCache();

                if (!IsValidANPRData(anprData))
                {
                    return;
                }

                if (!IsANPRdataTrustWorthy(anprData))
                {
                    return;
                }

                AcuCameraName acn = GetAcuCameraName(anprData);
                if (acn == null)
                {
                    return;
                }

                // This check comes before caching, so a suppressed reading is never added to its
                // own direction's list.
                if (IsLicenceplateSeenAtOtherDirectionCamera(anprData, acn))
                {
                    return;
                }

                AddToANPRDataList(anprData, acn);

                // Images are stored before the Net2 check, so they are kept even when no report is
                // queued.
                if (MustImagesBeStored(anprData))
                {
                    CheckAndHandleImageData(anprData);
                }

                // By this point the reading is already cached, so it still suppresses
                // opposite-direction sightings while reporting is off.
                if (m_waitForNet2)
                {
                    m_logger.WarnFormat("Licenceplate: '{0}' is ignored because the Net2 connection is lost!",
                       anprData.LicensePlate);
                    return;
                }

                // The report carries the matched camera details, the plate and the camera's own
                // timestamp, not the time of receipt.
                m_eventQueue.Enqueue(new CameraReport(acn, anprData.LicensePlate, anprData.Time));
            }
        }

        #region LastLicencePlateImage
        /// <summary>
        /// Holds the most recent plate and its time for one camera; both properties are changed in
        /// place by MustImagesBeStored.
        /// </summary>
        private class LastLicencePlateImage
        {
            public DateTime EventDateTime { get; set; }
            public string LicencePlate { get; set; }
            public LastLicencePlateImage(DateTime eventDT, string lp)
            {
                EventDateTime = eventDT;
                LicencePlate = lp;
            }
        }
        #endregion

        /// <summary>
        /// Disposing only stops the server; the cached readings and the event subscription stay as
        /// they are.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }
    }
}
