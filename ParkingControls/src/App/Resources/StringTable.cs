// The setup program's string table (App.Resources.StringTable). The project's own table is not in the repo: each
// entry holds the plainest value its callers need: a control's name (also used as its design-time text, which the
// pages replace with Lang texts), resource names, a font family, formats with the placeholders the callers pass, and
// the SQL that the access-control server stand-in answers.
namespace App.Resources
{
	/// <summary>
	/// Each getter returns a string literal, so every call yields the same interned instance.
	/// Callers reach an entry by its number, so renumbering or reusing a number changes what every
	/// caller of that number receives.
	/// </summary>
	public static class StringTable
	{
		/// <summary>
		/// This name and the other Icon and Bitmap names below must match entries in that resource
		/// set exactly as stored.
		/// </summary>
		public static string GetString0() { return "Icon01"; }
		public static string GetString4() { return "ParkingControls.ImageResources"; }
		public static string GetString5() { return "Bitmap01"; }
		public static string GetString6() { return "Bitmap02"; }
		public static string GetString7() { return "Bitmap03"; }
		public static string GetString8() { return "OK"; }
		public static string GetString9() { return "Bitmap05"; }
		public static string GetString10() { return "Bitmap06"; }
		public static string GetString11() { return "Bitmap07"; }
		public static string GetString12() { return "Bitmap08"; }
		public static string GetString13() { return "Icon02"; }
		public static string GetString14() { return "Bitmap09"; }
		/// <summary>
		/// GetString23 returns the same text. One of the pair is used as the control's name and the
		/// other as its design-time text, and they are kept apart so that either can change without
		/// touching the other. The same holds for the other neighbouring pairs with equal values
		/// below.
		/// </summary>
		public static string GetString15() { return "Bitmap10"; }
		public static string GetString16() { return "Bitmap11"; }
		public static string GetString17() { return "Bitmap12"; }
		public static string GetString18() { return "Bitmap13"; }
		public static string GetString19() { return ""; }
		/// <summary>
		/// This font family name must be spelled exactly as the installed family, including the
		/// spaces.
		/// </summary>
		public static string GetString20() { return "tableLayoutPanel"; }
		public static string GetString21() { return "valueTextBox"; }
		/// <summary>
		/// {0} takes the index that did not map to a brand, for example 7 gives "Unknown camera
		/// brand index 7".
		/// </summary>
		public static string GetString22() { return "captionLabel"; }
		public static string GetString23() { return "captionLabel"; }
		public static string GetString24() { return "directionLabel"; }
		public static string GetString25() { return "directionLabel"; }
		public static string GetString26() { return "enabledCheckBox"; }
		public static string GetString27() { return "Microsoft Sans Serif"; }
		/// <summary>
		/// The seven camera brand names run through GetString41. They are the texts offered for
		/// choosing a brand, and "Hikvision2" is listed separately from "Hikvision".
		/// </summary>
		public static string GetString28() { return "EntryDirectionPanel"; }
		public static string GetString29() { return "Unknown camera brand index {0}"; }
		public static string GetString30() { return "panPreAL"; }
		public static string GetString31() { return "lblHeader"; }
		public static string GetString32() { return "lblHeader"; }
		public static string GetString33() { return "gbxCameraBrand"; }
		public static string GetString34() { return "gbxCameraBrand"; }
		public static string GetString35() { return "Avutec"; }
		public static string GetString36() { return "Axis"; }
		public static string GetString37() { return "Dahua"; }
		public static string GetString38() { return "Hikvision"; }
		public static string GetString39() { return "Hikvision2"; }
		public static string GetString40() { return "Nedap Lumo"; }
		public static string GetString41() { return "Tattile"; }
		public static string GetString42() { return "cmbCameraBrand"; }
		public static string GetString43() { return "gbxAcu"; }
		public static string GetString44() { return "gbxAcu"; }
		public static string GetString45() { return "tlpAcuHeader"; }
		public static string GetString46() { return "lblAcuName"; }
		public static string GetString47() { return "lblDirection"; }
		public static string GetString48() { return "lblDirection"; }
		public static string GetString49() { return "lblCameraName"; }
		public static string GetString50() { return "lblCameraName"; }
		public static string GetString51() { return "pnlAcuScroll"; }
		public static string GetString52() { return "pnlAcuRows"; }
		public static string GetString53() { return "cbxEnableAnpr"; }
		public static string GetString54() { return "cbxEnableAnpr"; }
		public static string GetString55() { return "gbxGeneralCameraSettings"; }
		public static string GetString56() { return "gbxGeneralCameraSettings"; }
		public static string GetString57() { return "lblOppositeCameraInfo"; }
		public static string GetString58() { return "lblOppositeCameraInfo"; }
		public static string GetString59() { return "nudOppositeIgnoreTime"; }
		public static string GetString60() { return "lblOppositeIgnoreTime"; }
		public static string GetString61() { return "lblOppositeIgnoreTime"; }
		public static string GetString62() { return "nudConfidenceThreshold"; }
		public static string GetString63() { return "lblConfidenceThreshold"; }
		public static string GetString64() { return "lblConfidenceThreshold"; }
		/// <summary>
		/// The name given here differs from the text in GetString73, unlike the neighbouring pairs.
		/// </summary>
		public static string GetString65() { return "nudIgnoreTime"; }
		public static string GetString66() { return "lblIgnoreTime"; }
		public static string GetString67() { return "lblIgnoreTime"; }
		public static string GetString68() { return "passwordTextBox"; }
		public static string GetString69() { return "lblPassword"; }
		public static string GetString70() { return "lblPassword"; }
		public static string GetString71() { return "userNameTextBox"; }
		public static string GetString72() { return "userNameLabel"; }
		public static string GetString73() { return "lblUserName"; }
		public static string GetString74() { return "nudTcpPort"; }
		public static string GetString75() { return "lblTcpPort"; }
		public static string GetString76() { return "lblTcpPort"; }
		public static string GetString77() { return "nudImageRetainTime"; }
		public static string GetString78() { return "lblImageRetainTime"; }
		public static string GetString79() { return "lblImageRetainTime"; }
		public static string GetString80() { return "btnImageFolder"; }
		public static string GetString81() { return "btnImageFolder"; }
		public static string GetString82() { return "lblImageFolder"; }
		public static string GetString83() { return "baseFolderLabel"; }
		public static string GetString84() { return "CameraSettingsPanel"; }
		public static string GetString85() { return "pnlRootContainer"; }
		public static string GetString94() { return "headerLabel"; }
		public static string GetString114() { return "grpIOContainer"; }
		public static string GetString115() { return "pnlContainer"; }
		public static string GetString116() { return "panMain"; }
		public static string GetString121() { return "HH:mm"; }
		public static string GetString122() { return "gbMain"; }
		public static string GetString123() { return "panRow"; }
		public static string GetString124() { return "dtpRow"; }
		public static string GetString125() { return "checkBoxTemplatePassingAll"; }
		public static string GetString126() { return "labelTemplateOperatorName"; }
		public static string GetString127() { return "lbTitle"; }
		public static string GetString128() { return "lbTitle"; }
		public static string GetString129() { return "DepartmentTimeEditor"; }
		public static string GetString130() { return "lbDepALsel"; }
		public static string GetString131() { return "lbDepALsel"; }
		public static string GetString132() { return "panelOperatorList"; }
		public static string GetString133() { return "lbTitle"; }
		public static string GetString134() { return "lbTitle"; }
		public static string GetString135() { return "AccessLevelSelector"; }
		public static string GetString136() { return "txtParkingName"; }
		public static string GetString137() { return "btnOk"; }
		public static string GetString138() { return "btnCancel"; }
		public static string GetString139() { return "btnCancel"; }
		public static string GetString140() { return "ParkingNameDialog"; }
		public static string GetString141() { return "ParkingNameDialog"; }
		public static string GetString145() { return "lblSec"; }
		public static string GetString158() { return "lblMarkerExpireUnits"; }
		public static string GetString195() { return "labelRights"; }
		/// <summary>
		/// This is a .NET custom date and time format: a 24-hour clock with two-digit hours and
		/// minutes. 7:05 in the evening shows as "19:05" and 7:05 in the morning as "07:05".
		/// Parsing with this format rejects seconds and AM/PM markers.
		/// </summary>
		public static string GetString198() { return "lblHdrANPRCameraSupport"; }
		public static string GetString199() { return "gbxGuests"; }
		public static string GetString200() { return "gbxGuests"; }
		public static string GetString201() { return "cbxAutoAddGuest"; }
		public static string GetString202() { return "cbxAutoAddGuest"; }
		public static string GetString203() { return "lblMarkerField"; }
		public static string GetString204() { return "lblMarkerField"; }
		public static string GetString205() { return "txtUserMarker"; }
		public static string GetString206() { return "lblMarkerExpire"; }
		public static string GetString207() { return "lblMarkerExpire"; }
		public static string GetString208() { return "numMarkerExpire"; }
		public static string GetString209() { return "lblUsersMarker"; }
		public static string GetString210() { return "lblUsersMarker"; }
		public static string GetString211() { return "cbxFreeExit"; }
		public static string GetString212() { return "lblFreeExit"; }
		public static string GetString213() { return "lblFreeExit"; }
		public static string GetString214() { return "cbxMarketField"; }
		public static string GetString215() { return "gbxUsers"; }
		public static string GetString216() { return "gbxUsers"; }
		/// <summary>
		/// This value serves both as the name of the dialog and as its design-time text.
		/// </summary>
		public static string GetString217() { return "cbxAssignLP"; }
		public static string GetString218() { return "cbxAssignLP"; }
		public static string GetString219() { return "lblAddUserLpTimeout"; }
		public static string GetString220() { return "lblAddUserLpTimeout"; }
		public static string GetString221() { return "numAddUserLpTimeout"; }
		public static string GetString222() { return "lblAddUserLpTimeoutUnits"; }
		public static string GetString223() { return "lblAddUserLpTimeoutUnits"; }
		public static string GetString224() { return "GuestSettingsPanel"; }
		public static string GetString262() { return "crnrHeader"; }
		public static string GetString263() { return "crnrHeader"; }
		public static string GetString264() { return "LampSettingsPanel"; }
		public static string GetString265() { return " - "; }
		public static string GetString266() { return "lblIntercomEmailSmtp"; }
		public static string GetString267() { return "lblIntercomEmailSmtp"; }
		public static string GetString268() { return "IoBoardMappingPanel"; }
		public static string GetString269() { return "pSettingContainer"; }
		public static string GetString270() { return "titleLabel"; }
		public static string GetString271() { return "ParkingLEDSettingControl"; }
		public static string GetString272() { return "titleLabel"; }
		public static string GetString273() { return "titleLabel"; }
		public static string GetString274() { return "settingsGroupBox"; }
		public static string GetString275() { return "settingsGroupBox"; }
		public static string GetString276() { return "passwordLabel"; }
		public static string GetString277() { return "passwordLabel"; }
		public static string GetString278() { return "userNameLabel"; }
		public static string GetString279() { return "allowSelfSignedCertCheckBox"; }
		public static string GetString280() { return "allowSelfSignedCertCheckBox"; }
		public static string GetString281() { return "secondsLabel"; }
		public static string GetString282() { return "secondsLabel"; }
		public static string GetString283() { return "aliveIntervalNumeric"; }
		public static string GetString284() { return "urlTextBox"; }
		public static string GetString285() { return "aliveIntervalLabel"; }
		public static string GetString286() { return "aliveIntervalLabel"; }
		public static string GetString287() { return "urlLabel"; }
		public static string GetString288() { return "urlLabel"; }
		public static string GetString289() { return "enableLedCheckBox"; }
		public static string GetString290() { return "enableLedCheckBox"; }
		public static string GetString291() { return "LedScreenSettingsView"; }
		public static string GetString292() { return "lblHeader"; }
		public static string GetString293() { return "LedScreenConfigEditor"; }
		public static string GetString294() { return "gbxParkingData"; }
		public static string GetString295() { return "gbxParkingData"; }
		public static string GetString296() { return "lblRemark"; }
		public static string GetString297() { return "lblRemark"; }
		public static string GetString298() { return "lblCheckOn"; }
		public static string GetString299() { return "lblCheckOn"; }
		public static string GetString300() { return "lblDays"; }
		public static string GetString301() { return "lblDays"; }
		public static string GetString302() { return "lblLocalDbRetentionTime"; }
		public static string GetString303() { return "lblLocalDbRetentionTime"; }
		public static string GetString304() { return "nudLocalDBRetentionTime"; }
		public static string GetString305() { return "gbxRetentionTime"; }
		public static string GetString306() { return "gbxRetentionTime"; }
		public static string GetString307() { return "cbxEnable"; }
		public static string GetString308() { return "cbxEnable"; }
		public static string GetString309() { return "nudRetentionTime"; }
		public static string GetString310() { return "lblRetentionTime"; }
		public static string GetString311() { return "lblRetentionTime"; }
		public static string GetString312() { return "lblHeader"; }
		public static string GetString313() { return "lblHeader"; }
		public static string GetString314() { return "RetentionSettingsControl"; }
		public static string GetString346() { return "checkBoxTemplateAdjustAll"; }
		public static string GetString349() { return "checkBoxTemplateUserManagementAll"; }
		public static string GetString364() { return ""; }
		public static string GetString365() { return "labelAllowWebApplication"; }
		public static string GetString366() { return "labelAllowWebApplication"; }
		public static string GetString367() { return "checkBoxAllowWebClients"; }
		public static string GetString368() { return "groupBoxOperatorRights"; }
		public static string GetString369() { return "groupBoxOperatorRights"; }
		public static string GetString370() { return "panelOperatorTemplate"; }
		public static string GetString371() { return "checkBoxTemplateUserManagement"; }
		public static string GetString372() { return "labelTemplateUserManagement"; }
		public static string GetString373() { return "labelTemplateUserManagement"; }
		public static string GetString374() { return "checkBoxTemplateView"; }
		public static string GetString375() { return "labelTemplateOperatorName"; }
		public static string GetString376() { return "labelTemplateDepartmentName"; }
		public static string GetString377() { return "labelTemplateDepartmentName"; }
		public static string GetString378() { return "labelTemplateCompany"; }
		public static string GetString379() { return "labelTemplateCompany"; }
		public static string GetString380() { return "labelTemplateAdjustCounter"; }
		public static string GetString381() { return "labelTemplateAdjustCounter"; }
		public static string GetString382() { return "labelTemplateProvideAccess"; }
		public static string GetString383() { return "labelTemplateProvideAccess"; }
		public static string GetString384() { return "labelTemplateAllow"; }
		public static string GetString385() { return "labelTemplateAllow"; }
		public static string GetString386() { return "labelTemplateOperatorCaption"; }
		public static string GetString387() { return "labelTemplateOperatorCaption"; }
		public static string GetString388() { return "checkBoxTemplateAdjustCounter"; }
		public static string GetString389() { return "checkBoxTemplatePassing"; }
		public static string GetString390() { return "labelRights"; }
		public static string GetString391() { return "checkBoxTemplateViewAll"; }
		public static string GetString392() { return "checkBoxTemplateViewAll"; }
		public static string GetString393() { return "checkBoxTemplateUserManagementAll"; }
		public static string GetString394() { return "OperatorRightsControl"; }
		public static string GetString395() { return "OperatorRightsControl"; }
		public static string GetString396() { return "headerLabel"; }
		public static string GetString397() { return "baseFolderGroupBox"; }
		public static string GetString398() { return "baseFolderGroupBox"; }
		public static string GetString399() { return "changeButton"; }
		public static string GetString400() { return "changeButton"; }
		public static string GetString401() { return "baseFolderLabel"; }
		public static string GetString402() { return "enableCheckBox"; }
		public static string GetString403() { return "enableCheckBox"; }
		public static string GetString404() { return "FloorPlanPanel"; }
		public static string GetString405() { return "I/O board"; }
		public static string GetString406() { return "SELECT AccessLevelID, AccessLevelName FROM AccessLevels ORDER BY AccessLevelID"; }
		public static string GetString407() { return "Reading the access levels failed: {0}"; }
		public static string GetString408() { return "unnamed"; }
		public static string GetString409() { return "SELECT DepartmentID, DepartmentName FROM Departments ORDER BY DepartmentID"; }
		public static string GetString410() { return "Reading the departments failed: {0}"; }
		public static string GetString411() { return "SELECT Keypad FROM Readers WHERE PeripheralID = {0}"; }
		public static string GetString412() { return "Reading the reader keypad failed: {0}"; }
		public static string GetString413() { return "SELECT AlarmInput FROM ACUs WHERE SerialNumber = {0}"; }
		public static string GetString414() { return "Reading the alarm integration failed: {0}"; }
		public static string GetString415() { return "SELECT r.AreaID, r.ReaderName, r.SerialNumber, r.Direction, r.PeripheralID, r.DefaultMode, r.ReaderAction, r.SignalStrength, ar.AreaName, CASE WHEN a.IsNano = 1 THEN 1 ELSE -1 END FROM Readers r JOIN ACUs a ON a.SerialNumber = r.SerialNumber LEFT JOIN Areas ar ON ar.AreaID = r.AreaID ORDER BY r.SerialNumber, r.SubAddress"; }
		public static string GetString416() { return "Reading the readers failed"; }
		public static string GetString417() { return "ACU"; }
	}
}
