/*
 * Reads and writes the parking server's settings as keyed entries through the inherited
 * configuration base, using StringTable entries as the keys. Most scalar getters pass a key to
 * base.j and parse the result; any exception returns a fixed fallback instead. Each matching
 * setter writes under the same key with base.A. Lists are stored one item per indexed key,
 * followed by an end marker. Dictionary sections call k before writing their pairs. The explicit
 * interface members at the end build the server endpoint from the Service*, DefaultPortSetting and
 * SourceName accessors.
 */
using App.Contracts;
using App.Keys;
using LorvaTro.DAO;
using System;
using System.Collections.Generic;


namespace App.Configuration {

	/// <summary>
	/// Each setting is a getter and setter overload pair that share one StringTable key, so
	/// changing the entry number in one half without the other breaks the round trip.
	/// </summary>
	public class ParkingR2Settings : B.ConfigBase, IParkingSettings, IServerEndpoint, IParkingAccessPolicy, IWebSettings {

		/// <summary>
		/// A new list is built on every call, so a caller may change it without affecting later
		/// calls. The three levels are fixed here and never come from what the setter was given.
		/// </summary>
		public override List<global::a.AccessLevel> AllowedAccessLevels() {
			return new List<global::a.AccessLevel> { global::a.AccessLevel.Administrator, global::a.AccessLevel.Operator, global::a.AccessLevel.Supervisor };
		}
		/// <summary>
		/// Passes the list straight to base.A; the getter above never reads it back.
		/// </summary>
		public override void AllowedAccessLevels(List<global::a.AccessLevel> levels) {
			base.A(levels);
		}

		/// <summary>
		/// These constants are plain literals, while ApplicationName and ProductName read
		/// StringTable entries, so editing a constant does not change those methods' results.
		/// </summary>
		public const string AppIdentifier = "Parking_R2";
		public const string ServerDisplayName = "Parking_R2 Server";
		public const string AppDescription = "Offers counted parking access for Net2";
		public const string WebServerName = "ObveRex";

		public override string ApplicationName() {
			return StringTable.GetEntry90();
		}

		public override string ProductName() {
			return StringTable.GetEntry91();
		}

		/// <summary>
		/// A one-element array holding the entry-92 key; it is handed to the base class through
		/// this override.
		/// </summary>
		protected override string[] ProtectedKeys() {
			return new string[] { StringTable.GetEntry92() };
		}

		/// <summary>
		/// Typical getter shape: a failed lookup and a bad value both end in the catch, so callers
		/// always get a string and never an exception.
		/// </summary>
		public string ServerAddress() {
			try {
				return base.j(StringTable.GetEntry93());
			} catch {
				return StringTable.GetEntry94();
			}
		}

		/// <summary>
		/// Writes under entry 93, the same key the getter reads; both halves must keep using the
		/// same entry.
		/// </summary>
		public void ServerAddress(string value) {
			base.A(StringTable.GetEntry93(), value);
		}

		/// <summary>
		/// bool.Parse accepts only "True" or "False" in any letter case, with surrounding
		/// whitespace allowed. Null, other text or a throwing lookup all end in the catch and give
		/// false.
		/// </summary>
		public bool UseSsl() {
			try {
				return bool.Parse(base.j(StringTable.GetEntry95()));
			} catch {
				return false;
			}
		}

		public void UseSsl(bool value) {
			base.A(StringTable.GetEntry95(), value);
		}

		/// <summary>
		/// Non-numeric text, null, or a number outside Int32 (for example "2147483648") throws in
		/// int.Parse, so this returns 0.
		/// </summary>
		public int ParkingAreaCount() {
			try {
				return int.Parse(base.j(StringTable.GetEntry96()));
			} catch {
				return 0;
			}
		}

		public void ParkingAreaCount(int value) {
			base.A(StringTable.GetEntry96(), value);
		}

		public string AreaName() {
			try {
				return base.j(StringTable.GetEntry97());
			} catch {
				return StringTable.GetEntry98();
			}
		}

		public void AreaName(string value) {
			base.A(StringTable.GetEntry97(), value);
		}

		/// <summary>
		/// The parsed integer is cast without a range check, so a stored number with no matching
		/// member comes back as that raw enum value. Only a failed lookup or parse gives Default.
		/// </summary>
		public AccessMode AccessMode() {
			try {
				return (AccessMode)int.Parse(base.j(StringTable.GetEntry99()));
			} catch {
				return App.Configuration.AccessMode.Default;
			}
		}

		/// <summary>
		/// Stored as the enum's integer, which is the form the getter's int.Parse expects.
		/// </summary>
		public void AccessMode(AccessMode value) {
			base.A(StringTable.GetEntry99(), (int)value);
		}

		/// <summary>
		/// The stored text goes through PasswordCipher.a. If either the lookup or that call throws,
		/// GetEntry4 is returned.
		/// </summary>
		public string ServicePassword() {
			try {
				return global::A.PasswordCipher.a(base.j(StringTable.GetEntry100()));
			} catch {
				return StringTable.GetEntry4();
			}
		}

		/// <summary>
		/// Written through PasswordCipher.A with true, the counterpart that the getter pairs with
		/// PasswordCipher.a.
		/// </summary>
		public void ServicePassword(string value) {
			base.A(StringTable.GetEntry100(), global::A.PasswordCipher.A(value, true));
		}

		public string ServiceUserName() {
			try {
				return base.j(StringTable.GetEntry101());
			} catch {
				return StringTable.GetEntry4();
			}
		}

		public void ServiceUserName(string value) {
			base.A(StringTable.GetEntry101(), value);
		}

		public string LogFolder() {
			try {
				return base.j(StringTable.GetEntry102());
			} catch {
				return StringTable.GetEntry103();
			}
		}

		public void LogFolder(string value) {
			base.A(StringTable.GetEntry102(), value);
		}

		/// <summary>
		/// Falls back to 8090. This is separate from DefaultPortSetting, which is what
		/// IServerEndpoint.getServerPort returns.
		/// </summary>
		public int ServerPort() {
			try {
				return int.Parse(base.j(StringTable.GetEntry104()));
			} catch {
				return 8090;
			}
		}

		public void ServerPort(int value) {
			base.A(StringTable.GetEntry104(), value);
		}

		/// <summary>
		/// No stored value and no fallback: the result is always entry 105. getWebAppPath combines
		/// it with DataFolder.
		/// </summary>
		public string DocumentRoot() {
			return StringTable.GetEntry105();
		}

		public int ExitHoldoffSeconds() {
			try {
				return int.Parse(base.j(StringTable.GetEntry106()));
			} catch {
				return 60;
			}
		}

		public void ExitHoldoffSeconds(int value) {
			base.A(StringTable.GetEntry106(), value);
		}

		public int EntranceHoldoffSeconds() {
			try {
				return int.Parse(base.j(StringTable.GetEntry107()));
			} catch {
				return 30;
			}
		}

		public void EntranceHoldoffSeconds(int value) {
			base.A(StringTable.GetEntry107(), value);
		}

		/// <summary>
		/// Falls back to 720 when the value is missing or unparsable. The setter stores any int,
		/// including zero or negative values, without checking.
		/// </summary>
		public int RetentionHours() {
			try {
				return int.Parse(base.j(StringTable.GetEntry108()));
			} catch {
				return 720;
			}
		}

		public void RetentionHours(int value) {
			base.A(StringTable.GetEntry108(), value);
		}

		public int RelayOpenSeconds() {
			try {
				return int.Parse(base.j(StringTable.GetEntry109()));
			} catch {
				return 20;
			}
		}

		public void RelayOpenSeconds(int value) {
			base.A(StringTable.GetEntry109(), value);
		}

		public int CardHoldoffSeconds() {
			try {
				return int.Parse(base.j(StringTable.GetEntry110()));
			} catch {
				return 60;
			}
		}

		public void CardHoldoffSeconds(int value) {
			base.A(StringTable.GetEntry110(), value);
		}

		public int PollIntervalSeconds() {
			try {
				return int.Parse(base.j(StringTable.GetEntry111()));
			} catch {
				return 0;
			}
		}

		public void PollIntervalSeconds(int value) {
			base.A(StringTable.GetEntry111(), value);
		}

		/// <summary>
		/// A single-pair dictionary that ServerOptions returns when the stored section is null or
		/// empty. The same instance is returned each time, so a caller's change to it persists in
		/// this object.
		/// </summary>
		private readonly Dictionary<string, string> defaultServerOptions = new Dictionary<string, string> {
			{ StringTable.GetEntry185() , StringTable.GetEntry186()}
		};
		/// <summary>
		/// Returns whatever base.L gives for the section key. Unlike ServerOptions, there is no
		/// fallback here for null or empty.
		/// </summary>
		public Dictionary<string, string> ControllerMap() {
			return base.L(StringTable.GetEntry112());
		}

		/// <summary>
		/// k runs on the section key before any pair is written. Each pair is then written under
		/// its own key, not combined with the section key. A null argument throws in the foreach
		/// only after k has already run.
		/// </summary>
		public void ControllerMap(Dictionary<string, string> values) {
			k(StringTable.GetEntry112());
			foreach (KeyValuePair<string, string> entry in values) {
				base.A(entry.Key, entry.Value);
			}
		}

		/// <summary>
		/// The fallback also goes through StrToTime, with entry 114. If that parse throws, the
		/// exception leaves the method, because the catch block itself is not guarded.
		/// </summary>
		public Net2Base.DAO.Time OpenTime() {
			try {
				return Net2Base.DAO.Time.StrToTime(base.j(StringTable.GetEntry113()));
			} catch {
				return Net2Base.DAO.Time.StrToTime(StringTable.GetEntry114());
			}
		}

		/// <summary>
		/// Stored as value.ToString(), so the round trip relies on StrToTime reading that text. A
		/// null value throws.
		/// </summary>
		public void OpenTime(Net2Base.DAO.Time value) {
			base.A(StringTable.GetEntry113(), value.ToString());
		}

		/// <summary>
		/// A null DataFolder is replaced with GetEntry4, because Path.Combine throws on a null
		/// argument.
		/// </summary>
		public string ScheduleText() {
			return System.IO.Path.Combine(DataFolder ?? StringTable.GetEntry4(), StringTable.GetEntry115());
		}

		public int ProcessableImageCount() {
			try {
				return int.Parse(base.j(StringTable.GetEntry116()));
			} catch {
				return 200;
			}
		}

		public void ProcessableImageCount(int value) {
			base.A(StringTable.GetEntry116(), value);
		}

		public int ConnectTimeoutSeconds() {
			try {
				return int.Parse(base.j(StringTable.GetEntry117()));
			} catch {
				return 600;
			}
		}

		public void ConnectTimeoutSeconds(int value) {
			base.A(StringTable.GetEntry117(), value);
		}

		public bool Net2EntryEnabled() {
			try {
				return bool.Parse(base.j(StringTable.GetEntry118()));
			} catch {
				return false;
			}
		}

		public void Net2EntryEnabled(bool value) {
			base.A(StringTable.GetEntry118(), value);
		}

		public bool MultipleExitsProhibited() {
			try {
				return bool.Parse(base.j(StringTable.GetEntry119()));
			} catch {
				return false;
			}
		}

		public void MultipleExitsProhibited(bool value) {
			base.A(StringTable.GetEntry119(), value);
		}

		public bool AutoAddGuests() {
			try {
				return bool.Parse(base.j(StringTable.GetEntry120()));
			} catch {
				return false;
			}
		}

		public void AutoAddGuests(bool value) {
			base.A(StringTable.GetEntry120(), value);
		}

		public bool SuppressWarnings() {
			try {
				return bool.Parse(base.j(StringTable.GetEntry121()));
			} catch {
				return false;
			}
		}

		public void SuppressWarnings(bool value) {
			base.A(StringTable.GetEntry121(), value);
		}

		public int OpenSimulationMinutes() {
			try {
				return int.Parse(base.j(StringTable.GetEntry122()));
			} catch {
				return 0;
			}
		}

		public void OpenSimulationMinutes(int value) {
			base.A(StringTable.GetEntry122(), value);
		}

		public int HoldoffSeconds() {
			try {
				return int.Parse(base.j(StringTable.GetEntry123()));
			} catch {
				return 60;
			}
		}

		public void HoldoffSeconds(int value) {
			base.A(StringTable.GetEntry123(), value);
		}

		public int UserHoldoffSeconds() {
			try {
				return int.Parse(base.j(StringTable.GetEntry124()));
			} catch {
				return 30;
			}
		}

		public void UserHoldoffSeconds(int value) {
			base.A(StringTable.GetEntry124(), value);
		}

		public bool AntiPassbackEntrance() {
			try {
				return bool.Parse(base.j(StringTable.GetEntry125()));
			} catch {
				return false;
			}
		}

		public void AntiPassbackEntrance(bool value) {
			base.A(StringTable.GetEntry125(), value);
		}

		public bool AntiPassbackExit() {
			try {
				return bool.Parse(base.j(StringTable.GetEntry126()));
			} catch {
				return false;
			}
		}

		public void AntiPassbackExit(bool value) {
			base.A(StringTable.GetEntry126(), value);
		}

		public bool FloorPlanSupport() {
			try {
				return bool.Parse(base.j(StringTable.GetEntry127()));
			} catch {
				return false;
			}
		}

		public void FloorPlanSupport(bool value) {
			base.A(StringTable.GetEntry127(), value);
		}

		public string GuestField() {
			try {
				return base.j(StringTable.GetEntry128());
			} catch {
				return StringTable.GetEntry129();
			}
		}

		public void GuestField(string value) {
			base.A(StringTable.GetEntry128(), value);
		}

		public string GuestMarker() {
			try {
				return base.j(StringTable.GetEntry130());
			} catch {
				return StringTable.GetEntry131();
			}
		}

		public void GuestMarker(string value) {
			base.A(StringTable.GetEntry130(), value);
		}

		public List<string> AreaNames() {
			return ReadStringList(StringTable.GetEntry132());
		}

		public void AreaNames(List<string> values) {
			WriteStringList(StringTable.GetEntry132(), values);
		}

		public bool UnregulatedAccess() {
			try {
				return bool.Parse(base.j(StringTable.GetEntry133()));
			} catch {
				return false;
			}
		}

		public void UnregulatedAccess(bool value) {
			base.A(StringTable.GetEntry133(), value);
		}

		/// <summary>
		/// Defaults to true. Most boolean flags here default to false; UseSecureChannel also
		/// defaults to true.
		/// </summary>
		public bool ReadDataEnabled() {
			try {
				return bool.Parse(base.j(StringTable.GetEntry134()));
			} catch {
				return true;
			}
		}

		public void ReadDataEnabled(bool value) {
			base.A(StringTable.GetEntry134(), value);
		}

		/// <summary>
		/// The value comes from base.l rather than bool.Parse on base.j; an exception still gives
		/// false.
		/// </summary>
		public bool NetworkEnabled() {
			try {
				return base.l(StringTable.GetEntry135());
			} catch {
				return false;
			}
		}

		public void NetworkEnabled(bool value) {
			base.A(StringTable.GetEntry135(), value);
		}

		public string BaseFolder() {
			try {
				return base.j(StringTable.GetEntry136());
			} catch {
				return StringTable.GetEntry137();
			}
		}

		public void BaseFolder(string value) {
			base.A(StringTable.GetEntry136(), value);
		}

		public int CameraPollSeconds() {
			try {
				return int.Parse(base.j(StringTable.GetEntry138()));
			} catch {
				return 20;
			}
		}

		public void CameraPollSeconds(int value) {
			base.A(StringTable.GetEntry138(), value);
		}

		public int ProcessThreads() {
			try {
				return int.Parse(base.j(StringTable.GetEntry139()));
			} catch {
				return 6;
			}
		}

		public void ProcessThreads(int value) {
			base.A(StringTable.GetEntry139(), value);
		}

		public int ImageRetentionLimit() {
			try {
				return int.Parse(base.j(StringTable.GetEntry140()));
			} catch {
				return 10000;
			}
		}

		public void ImageRetentionLimit(int value) {
			base.A(StringTable.GetEntry140(), value);
		}

		public int LoadTimeoutMs() {
			try {
				return int.Parse(base.j(StringTable.GetEntry141()));
			} catch {
				return 2000;
			}
		}

		public void LoadTimeoutMs(int value) {
			base.A(StringTable.GetEntry141(), value);
		}

		public int ParkingFloorCount() {
			try {
				return int.Parse(base.j(StringTable.GetEntry142()));
			} catch {
				return 1;
			}
		}

		public void ParkingFloorCount(int value) {
			base.A(StringTable.GetEntry142(), value);
		}

		public bool FireDoorHandlingDisabled() {
			try {
				return bool.Parse(base.j(StringTable.GetEntry143()));
			} catch {
				return false;
			}
		}

		public void FireDoorHandlingDisabled(bool value) {
			base.A(StringTable.GetEntry143(), value);
		}

		public int ExitCount() {
			try {
				return int.Parse(base.j(StringTable.GetEntry144()));
			} catch {
				return 0;
			}
		}

		public void ExitCount(int value) {
			base.A(StringTable.GetEntry144(), value);
		}

		public bool AutoCloseEnabled() {
			try {
				return bool.Parse(base.j(StringTable.GetEntry145()));
			} catch {
				return false;
			}
		}

		public void AutoCloseEnabled(bool value) {
			base.A(StringTable.GetEntry145(), value);
		}

		/// <summary>
		/// Falls back when the stored section is either null or empty, so an empty saved section
		/// still yields defaultServerOptions.
		/// </summary>
		public Dictionary<string, string> ServerOptions() {
			var options = base.L(StringTable.GetEntry146());
			if (options != null && options.Count != 0) {
				return options;
			}
			return defaultServerOptions;
		}

		public void ServerOptions(Dictionary<string, string> values) {
			k(StringTable.GetEntry146());
			foreach (var entry in values) {
				base.A(entry.Key, entry.Value);
			}
		}

		/// <summary>
		/// Counts consecutive area-name keys from index 0. For example, with names stored at 0, 1
		/// and 2 but not 3, index goes 1, 2, 3, the read at 3 gives null, and the result is 3.
		/// </summary>
		public int EntranceCount() {
			var index = 0;
			string name;
			do {
				name = ReadAreaName(index);
				// With no name at index 0, the count comes from the separate entry-147 value
				// instead, or 0 if that is missing or unparsable.
				if (index == 0 && name == null) {
					try {
						return int.Parse(base.j(StringTable.GetEntry147()));
					} catch (Exception) {
						return 0;
					}
				}
				// At index 0 the name is known to be non-null by this point. After that, index
				// advances only while names keep appearing, so the null read that ends the loop is
				// not counted.
				if (index == 0 || name != null) {
					index++;
				}
			} while (name != null);
			return index;
		}

		/// <summary>
		/// Formats entry 152 with the area index, the same key format AreaNames(Dictionary) writes.
		/// A read failure gives null rather than an exception.
		/// </summary>
		private String ReadAreaName(int area) {
			var key = string.Format(StringTable.GetEntry152(), area);
			return ReadOrNull(key);
		}

		/// <summary>
		/// Stored as an indexed list under entry 148, formatted with both the area and the item
		/// index. Reading stops at the end marker written by WriteIntList.
		/// </summary>
		public List<int> AreaEntranceControllers(int area) {
			return ReadIntList(StringTable.GetEntry148(), area);
		}

		public void AreaEntranceControllers(int area, List<int> controllers) {
			WriteIntList(StringTable.GetEntry148(), area, controllers);
		}

		public List<int> AreaExitControllers(int area) {
			return ReadIntList(StringTable.GetEntry149(), area);
		}

		/// <summary>
		/// A missing, empty or whitespace name is replaced by entry 150 formatted with area + 1, so
		/// area 0 is formatted with 1.
		/// </summary>
		public string AreaNameFor(int area) {
			var name = ReadAreaName(area);
			if (string.IsNullOrWhiteSpace(name)) {
				name = string.Format(StringTable.GetEntry150(), area + 1);
			}
			return name;
		}

		/// <summary>
		/// Calls k on entry 151, then writes each name under entry 152 formatted with its
		/// dictionary key. This is a different key family from the List overload, which uses entry
		/// 132.
		/// </summary>
		public void AreaNames(Dictionary<int, string> values) {
			k(StringTable.GetEntry151());
			foreach (var entry in values) {
				base.A(string.Format(StringTable.GetEntry152(), entry.Key), entry.Value);
			}
		}

		public Dictionary<string, string> CameraSettings() {
			return base.L(StringTable.GetEntry153());
		}

		public void CameraSettings(Dictionary<string, string> values) {
			k(StringTable.GetEntry153());
			foreach (var entry in values) {
				base.A(entry.Key, entry.Value);
			}
		}

		/// <summary>
		/// Reads keys formatted with the area and 0, 1, 2 and so on, stopping at the first missing,
		/// empty or whitespace value. For example, "3", "7", "" gives [3, 7]. Non-numeric text
		/// throws from int.Parse out of the method.
		/// </summary>
		public List<int> ExitControllers(int area) {
			var controllers = new List<int>();
			var index = 0;
			do {
				// The postfix index++ formats the key with the old index, then advances for the
				// next pass.
				var key = string.Format(StringTable.GetEntry154(), area, index++);
				var text = ReadOrNull(key);
				if (string.IsNullOrWhiteSpace(text)) {
					break;
				}
				controllers.Add(int.Parse(text));
			} while (true);
			return controllers;
		}

		/// <summary>
		/// Writes items at indices 0 to n-1. Any entries left beyond that by an older, longer list
		/// stay stored but are never read, because the end marker stops the reader.
		/// </summary>
		public void ExitControllers(int area, List<int> controllers) {
			string key;
			for (var index = 0; index < controllers.Count; index++) {
				key = string.Format(StringTable.GetEntry154(), area, index);
				base.A(key, controllers[index]);
			}
			// The end marker goes at index controllers.Count. With an empty list it lands at index
			// 0, so ExitControllers returns an empty list.
			key = string.Format(StringTable.GetEntry154(), area, controllers.Count);
			base.A(key, StringTable.GetEntry4());
		}

		public void AreaExitControllers(int area, List<int> controllers) {
			WriteIntList(StringTable.GetEntry149(), area, controllers);
		}

		public Dictionary<string, string> RelaySettings() {
			return base.L(StringTable.GetEntry155());
		}

		public void RelaySettings(Dictionary<string, string> values) {
			k(StringTable.GetEntry155());
			foreach (var entry in values) {
				base.A(entry.Key, entry.Value);
			}
		}

		public Dictionary<string, string> OverrideSettings() {
			return base.L(StringTable.GetEntry156());
		}

		public void OverrideSettings(Dictionary<string, string> values) {
			k(StringTable.GetEntry156());
			foreach (var entry in values) {
				base.A(entry.Key, entry.Value);
			}
		}

		public Dictionary<string, string> CardReaderSettings() {
			return base.L(StringTable.GetEntry157());
		}

		public Dictionary<string, string> ExitSettings() {
			return base.L(StringTable.GetEntry158());
		}

		public void CardReaderSettings(Dictionary<string, string> values) {
			k(StringTable.GetEntry157());
			foreach (var entry in values) {
				base.A(entry.Key, entry.Value);
			}
		}

		public Dictionary<string, string> EntranceSettings() {
			return base.L(StringTable.GetEntry159());
		}

		public void EntranceSettings(Dictionary<string, string> values) {
			k(StringTable.GetEntry159());
			foreach (var entry in values) {
				base.A(entry.Key, entry.Value);
			}
		}

		public Dictionary<string, string> LprSettings() {
			return base.L(StringTable.GetEntry160());
		}

		public void LprSettings(Dictionary<string, string> values) {
			k(StringTable.GetEntry160());
			foreach (var entry in values) {
				base.A(entry.Key, entry.Value);
			}
		}

		public Dictionary<string, string> CameraSettingsMap() {
			return base.L(StringTable.GetEntry161());
		}

		public void CameraSettingsMap(Dictionary<string, string> values) {
			k(StringTable.GetEntry161());
			foreach (var entry in values) {
				base.A(entry.Key, entry.Value);
			}
		}

		public Dictionary<string, string> DisplaySettings() {
			return base.L(StringTable.GetEntry162());
		}

		public void DisplaySettings(Dictionary<string, string> values) {
			k(StringTable.GetEntry162());
			foreach (var entry in values) {
				base.A(entry.Key, entry.Value);
			}
		}

		public Dictionary<string, string> NotificationSettings() {
			return base.L(StringTable.GetEntry163());
		}

		public void NotificationSettings(Dictionary<string, string> values) {
			k(StringTable.GetEntry163());
			foreach (var entry in values) {
				base.A(entry.Key, entry.Value);
			}
		}

		public Dictionary<string, string> SecuritySettings() {
			return base.L(StringTable.GetEntry164());
		}

		public Dictionary<string, string> ShiftSettings() {
			return base.L(StringTable.GetEntry165());
		}

		public void ShiftSettings(Dictionary<string, string> values) {
			k(StringTable.GetEntry165());
			foreach (var entry in values) {
				base.A(entry.Key, entry.Value);
			}
		}

		public void SecuritySettings(Dictionary<string, string> values) {
			k(StringTable.GetEntry164());
			foreach (var entry in values) {
				base.A(entry.Key, entry.Value);
			}
		}

		/// <summary>
		/// Each field has its own try, so one missing or bad field falls back alone while the
		/// others still load. Every key is an entry formatted with the screen number.
		/// </summary>
		public LedScreenConfigType LedScreenConfig(int screen) {
			var config = new LedScreenConfigType();
			try {
				config.Enabled = bool.Parse(base.j(string.Format(StringTable.GetEntry166(), screen)));
			} catch (Exception) {
				config.Enabled = false;
			}
			try {
				config.URL = base.j(string.Format(StringTable.GetEntry167(), screen));
			} catch (Exception) {
				config.URL = StringTable.GetEntry4();
			}
			try {
				config.AllowSelfSignedCert = bool.Parse(base.j(string.Format(StringTable.GetEntry168(), screen)));
			} catch (Exception) {
				config.AllowSelfSignedCert = false;
			}
			try {
				config.UserName = base.j(string.Format(StringTable.GetEntry169(), screen));
			} catch (Exception) {
				config.UserName = StringTable.GetEntry4();
			}
			try {
				// Goes through PasswordCipher.a, the same way ServicePassword does.
				config.Password = global::A.PasswordCipher.a(base.j(string.Format(StringTable.GetEntry170(), screen)));
			} catch (Exception) {
				config.Password = StringTable.GetEntry4();
			}
			try {
				config.AliveInterval = int.Parse(base.j(string.Format(StringTable.GetEntry171(), screen)));
			} catch (Exception) {
				// AliveInterval falls back to 300 when missing or unparsable.
				config.AliveInterval = 300;
			}
			return config;
		}

		/// <summary>
		/// Writes all six fields, passing the password through PasswordCipher.A with true so that
		/// LedScreenConfig's PasswordCipher.a read matches it.
		/// </summary>
		public void LedScreenConfig(int screen, LedScreenConfigType config) {
			base.A(string.Format(StringTable.GetEntry166(), screen), config.Enabled);
			base.A(string.Format(StringTable.GetEntry167(), screen), config.URL);
			base.A(string.Format(StringTable.GetEntry168(), screen), config.AllowSelfSignedCert);
			base.A(string.Format(StringTable.GetEntry169(), screen), config.UserName);
			base.A(string.Format(StringTable.GetEntry170(), screen), global::A.PasswordCipher.A(config.Password, true));
			base.A(string.Format(StringTable.GetEntry171(), screen), config.AliveInterval);
		}

		/// <summary>
		/// Passes entry 172 to k. This is a separate key from the per-screen formats, entries 166
		/// to 171.
		/// </summary>
		public void ClearLedScreens() {
			k(StringTable.GetEntry172());
		}

		public string SourceName() {
			return StringTable.GetEntry173();
		}

		public bool UseSecureChannel() {
			try {
				return bool.Parse(base.j(StringTable.GetEntry174()));
			} catch {
				return true;
			}
		}

		public void UseSecureChannel(bool value) {
			base.A(StringTable.GetEntry174(), value);
		}

		/// <summary>
		/// This, not ServerPort, is what IServerEndpoint.getServerPort returns. It falls back to
		/// 55580.
		/// </summary>
		public int DefaultPortSetting() {
			try {
				return int.Parse(base.j(StringTable.GetEntry175()));
			} catch {
				return 55580;
			}
		}

		public void DefaultPortSetting(int value) {
			base.A(StringTable.GetEntry175(), value);
		}

		public string ServiceUrl() {
			try {
				return base.j(StringTable.GetEntry176());
			} catch {
				return StringTable.GetEntry177();
			}
		}

		public void ServiceUrl(string value) {
			base.A(StringTable.GetEntry176(), value);
		}

		public string ServiceUser() {
			try {
				return base.j(StringTable.GetEntry178());
			} catch {
				return StringTable.GetEntry179();
			}
		}

		public void ServiceUser(string value) {
			base.A(StringTable.GetEntry178(), value);
		}

		public string ServiceSecret() {
			try {
				return base.j(StringTable.GetEntry180());
			} catch {
				return StringTable.GetEntry181();
			}
		}

		public void ServiceSecret(string value) {
			base.A(StringTable.GetEntry180(), value);
		}

		public string ServiceToken() {
			try {
				return base.j(StringTable.GetEntry182());
			} catch {
				return StringTable.GetEntry183();
			}
		}

		public void ServiceToken(string value) {
			base.A(StringTable.GetEntry182(), value);
		}

		public string CertificateName() {
			try {
				return base.j(StringTable.GetEntry184());
			} catch {
				return StringTable.GetEntry4();
			}
		}

		public void CertificateName(string value) {
			base.A(StringTable.GetEntry184(), value);
		}

		/// <summary>
		/// For ["A", "B"], writes "A" at index 0 and "B" at index 1, then the GetEntry4 marker at
		/// index 2. ReadStringList then returns both items and stops at the marker.
		/// </summary>
		private void WriteStringList(string keyFormat, List<string> values) {
			string endKey;
			for (var index = 0; index < values.Count; index++) {
				var key = string.Format(keyFormat, index);
				base.A(key, values[index]);
			}
			endKey = string.Format(keyFormat, values.Count);
			base.A(endKey, StringTable.GetEntry4());
		}

		/// <summary>
		/// Stops at a null read or at text equal to the GetEntry4 marker, so a stored item equal to
		/// that marker ends the list early.
		/// </summary>
		private List<string> ReadStringList(string keyFormat) {
			var values = new List<string>();
			var index = 0;
			do {
				var key = string.Format(keyFormat, index);
				var text = ReadOrNull(key);
				if (text == null || StringTable.GetEntry4().Equals(text)) {
					break;
				}
				values.Add(text);
				index++;
			} while (true);
			return values;
		}

		/// <summary>
		/// Same layout as WriteStringList, but each key is formatted with the area as its first
		/// argument and the item index as its second.
		/// </summary>
		private void WriteIntList(string keyFormat, int area, List<int> values) {
			string endKey;
			for (var index = 0; index < values.Count; index++) {
				var key = string.Format(keyFormat, area, index);
				base.A(key, values[index]);
			}
			endKey = string.Format(keyFormat, area, values.Count);
			base.A(endKey, StringTable.GetEntry4());
		}

		/// <summary>
		/// The same stop rule as ReadStringList. int.Parse is not guarded here, so non-numeric text
		/// in any item throws to the caller.
		/// </summary>
		private List<int> ReadIntList(string keyFormat, int area) {
			var values = new List<int>();
			var index = 0;
			do {
				var key = string.Format(keyFormat, area, index);
				var text = ReadOrNull(key);
				if (text == null || StringTable.GetEntry4().Equals(text)) {
					break;
				}
				var value = int.Parse(text);
				values.Add(value);
				index++;
			} while (true);
			return values;
		}

		/// <summary>
		/// Any exception from base.j becomes null, so callers cannot tell a missing key from a
		/// failing lookup.
		/// </summary>
		private string ReadOrNull(string key) {
			try {
				return base.j(key);
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Explicit interface members pass straight through to the base class's endpoint accessors,
		/// separate from the ServerAddress and ServerPort settings above.
		/// </summary>
		/// <summary>
		/// The licence level comes from the framework's licence check (LicenceLevel), not from the stored settings.
		/// </summary>
		global::a.LicenceType IParkingAccessPolicy.UseSecureChannel() {
			// This shares its name with the public bool UseSecureChannel above but does not clash,
			// being an explicit interface member. It returns the base LicenceLevel, not a stored
			// flag.
			return LicenceLevel;
		}

		/// <summary>
		/// The endpoint comes from ServiceUrl, DefaultPortSetting, UseSecureChannel, ServiceUser
		/// and ServiceSecret, not from ServerAddress, ServerPort or UseSsl.
		/// </summary>
		string IServerEndpoint.getServerAddress() { return ServiceUrl(); }
		int IServerEndpoint.getServerPort() { return DefaultPortSetting(); }
		bool IServerEndpoint.useSecure() { return UseSecureChannel(); }
		string IServerEndpoint.getUsername() { return ServiceUser(); }
		string IServerEndpoint.getPassword() { return ServiceSecret(); }
		/// <summary>
		/// Same null handling as ScheduleText: a null DataFolder becomes GetEntry4 before it is
		/// combined with DocumentRoot.
		/// </summary>
		string IServerEndpoint.getWebAppPath() { return System.IO.Path.Combine(DataFolder ?? StringTable.GetEntry4(), DocumentRoot()); }
		/// <summary>
		/// getSerialNumber and getProxyId both return SourceName, so they always give the same
		/// value.
		/// </summary>
		string IServerEndpoint.getSerialNumber() { return SourceName(); }
		/// <summary>
		/// DebugFlags comes from the base class; no setting here stores it.
		/// </summary>
		int IServerEndpoint.getDebugMode() { return DebugFlags(); }
		string IServerEndpoint.getProxyId() { return SourceName(); }
	}

}
