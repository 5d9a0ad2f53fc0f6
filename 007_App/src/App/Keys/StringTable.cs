namespace App.Keys
{
    /// <summary>
    /// The add-on's texts: settings keys and their defaults, formats, log texts, event descriptions and the SQL that
    /// the access-control server answers. Entries 27-32 and 34-49 are called by nothing.
    /// </summary>
    public static class StringTable
    {
        public static string GetEntry0() { return "{0}/{1}_{2}{3}"; }
        public static string GetEntry1() { return "{0}/report{1}"; }
        public static string GetEntry2() { return "H"; }
        public static string GetEntry3() { return "_HHmm"; }
        public static string GetEntry4() { return ""; }
        public static string GetEntry5() { return "D"; }
        public static string GetEntry6() { return "d"; }
        public static string GetEntry7() { return "Y"; }
        public static string GetEntry8() { return "y"; }
        public static string GetEntry9() { return "Reports"; }
        public static string GetEntry10() { return ""; }
        public static string GetEntry11() { return "Helvetica"; }
        public static string GetEntry12() { return "Cp1252"; }
        public static string GetEntry13() { return " "; }
        public static string GetEntry14() { return "Helvetica-Bold"; }
        public static string GetEntry15() { return "Helvetica"; }
        public static string GetEntry16() { return "Report"; }
        public static string GetEntry17() { return "App.Configuration.ReportIcons"; }
        public static string GetEntry18() { return "Icon1"; }
        public static string GetEntry19() { return "Icon2"; }
        public static string GetEntry20() { return "Icon3"; }
        public static string GetEntry21() { return "Icon4"; }
        public static string GetEntry22() { return "Icon5"; }
        public static string GetEntry23() { return "Icon6"; }
        public static string GetEntry24() { return "Icon7"; }
        public static string GetEntry25() { return "Icon8"; }
        public static string GetEntry26() { return "Icon9"; }
        public static string GetEntry33() { return "LedScreen"; }
        public static string GetEntry50() { return "Modbus"; }
        public static string GetEntry51() { return ","; }
        public static string GetEntry52() { return "Ticker box export not written: "; }
        public static string GetEntry53() { return "{0} headings, "; }
        public static string GetEntry54() { return "{0} log entries"; }
        public static string GetEntry55() { return ""; }
        public static string GetEntry56() { return "Ticker box export failed: {0}"; }
        public static string GetEntry57() { return "Ticker box report failed: {0}"; }
        public static string GetEntry58() { return "\""; }
        public static string GetEntry59() { return "\r"; }
        public static string GetEntry60() { return "\n"; }
        public static string GetEntry61() { return "{0:0.00}"; }
        public static string GetEntry62() { return ""; }
        public static string GetEntry63() { return ""; }
        public static string GetEntry64() { return "{0}:{1}"; }
        public static string GetEntry65() { return "0"; }
        public static string GetEntry66() { return "1"; }
        public static string GetEntry67() { return "yyyy-MM-dd HH:mm"; }
        public static string GetEntry68() { return "Report columns do not match: {0} columns, {1} headers"; }
        public static string GetEntry69() { return "{0:0"; }
        public static string GetEntry70() { return "."; }
        public static string GetEntry71() { return "}"; }
        public static string GetEntry72() { return "A row has more cells than the report has headers"; }
        public static string GetEntry73() { return "Local database cleanup"; }
        public static string GetEntry74() { return "Report failed"; }
        public static string GetEntry75() { return "CSV report ready"; }
        public static string GetEntry76() { return "Loop state"; }
        public static string GetEntry77() { return "Fire door"; }
        public static string GetEntry78() { return "I/O module error"; }
        public static string GetEntry79() { return "Licence plate read"; }
        public static string GetEntry80() { return "Plate {0} at ACU {1} reader {2} camera '{3}' ({4}) at {5}"; }
        public static string GetEntry81() { return "exit"; }
        public static string GetEntry82() { return "entrance"; }
        public static string GetEntry83() { return "Access-control server connected"; }
        public static string GetEntry84() { return "PDF report ready"; }
        public static string GetEntry85() { return "Ticker box report request"; }
        public static string GetEntry86() { return "Report request"; }
        public static string GetEntry87() { return "Parking counters reset"; }
        public static string GetEntry88() { return "Setup after reconnect"; }
        public static string GetEntry89() { return "Ticker box entries"; }
        public static string GetEntry90() { return "Parking_R2"; }
        public static string GetEntry91() { return "Parking_R2"; }
        public static string GetEntry92() { return "ServiceSecret"; }
        public static string GetEntry93() { return "ServerAddress"; }
        public static string GetEntry94() { return "Parking"; }
        public static string GetEntry95() { return "UseSsl"; }
        public static string GetEntry96() { return "ParkingAreaCount"; }
        public static string GetEntry97() { return "AreaName"; }
        public static string GetEntry98() { return ""; }
        public static string GetEntry99() { return "AccessMode"; }
        public static string GetEntry100() { return "ServicePassword"; }
        public static string GetEntry101() { return "ServiceUserName"; }
        public static string GetEntry102() { return "LogFolder"; }
        public static string GetEntry103() { return "Images"; }
        public static string GetEntry104() { return "ServerPort"; }
        public static string GetEntry105() { return "webapp"; }
        public static string GetEntry106() { return "ExitHoldoffSeconds"; }
        public static string GetEntry107() { return "EntranceHoldoffSeconds"; }
        public static string GetEntry108() { return "RetentionHours"; }
        public static string GetEntry109() { return "RelayOpenSeconds"; }
        public static string GetEntry110() { return "CardHoldoffSeconds"; }
        public static string GetEntry111() { return "PollIntervalSeconds"; }
        public static string GetEntry112() { return "ACR"; }
        public static string GetEntry113() { return "OpenTime"; }
        public static string GetEntry114() { return "00:00"; }
        public static string GetEntry115() { return "LocalParking.sdf"; }
        public static string GetEntry116() { return "ProcessableImageCount"; }
        public static string GetEntry117() { return "ConnectTimeoutSeconds"; }
        public static string GetEntry118() { return "Net2EntryEnabled"; }
        public static string GetEntry119() { return "MultipleExitsProhibited"; }
        public static string GetEntry120() { return "AutoAddGuests"; }
        public static string GetEntry121() { return "SuppressWarnings"; }
        public static string GetEntry122() { return "OpenSimulationMinutes"; }
        public static string GetEntry123() { return "HoldoffSeconds"; }
        public static string GetEntry124() { return "UserHoldoffSeconds"; }
        public static string GetEntry125() { return "AntiPassbackEntrance"; }
        public static string GetEntry126() { return "AntiPassbackExit"; }
        public static string GetEntry127() { return "FloorPlanSupport"; }
        public static string GetEntry128() { return "GuestField"; }
        public static string GetEntry129() { return ""; }
        public static string GetEntry130() { return "GuestMarker"; }
        public static string GetEntry131() { return ""; }
        public static string GetEntry132() { return "UNREG_{0}"; }
        public static string GetEntry133() { return "UnregulatedAccess"; }
        public static string GetEntry134() { return "ReadDataEnabled"; }
        public static string GetEntry135() { return "NetworkEnabled"; }
        public static string GetEntry136() { return "BaseFolder"; }
        public static string GetEntry137() { return "FloorPlans"; }
        public static string GetEntry138() { return "CameraPollSeconds"; }
        public static string GetEntry139() { return "ProcessThreads"; }
        public static string GetEntry140() { return "ImageRetentionLimit"; }
        public static string GetEntry141() { return "LoadTimeoutMs"; }
        public static string GetEntry142() { return "ParkingFloorCount"; }
        public static string GetEntry143() { return "FireDoorHandlingDisabled"; }
        public static string GetEntry144() { return "ExitCount"; }
        public static string GetEntry145() { return "AutoCloseEnabled"; }
        public static string GetEntry146() { return "C"; }
        public static string GetEntry147() { return "EntranceCount"; }
        public static string GetEntry148() { return "ENT_{0}_{1}"; }
        public static string GetEntry149() { return "EXT_{0}_{1}"; }
        public static string GetEntry150() { return "Parking {0}"; }
        public static string GetEntry151() { return "PN"; }
        public static string GetEntry152() { return "PN_{0}"; }
        public static string GetEntry153() { return "CAM"; }
        public static string GetEntry154() { return "DAL_{0}_{1}"; }
        public static string GetEntry155() { return "R"; }
        public static string GetEntry156() { return "L"; }
        public static string GetEntry157() { return "MON"; }
        public static string GetEntry158() { return "MMON"; }
        public static string GetEntry159() { return "ICPL"; }
        public static string GetEntry160() { return "ICPD"; }
        public static string GetEntry161() { return "CAMMAP"; }
        public static string GetEntry162() { return "ZIO"; }
        public static string GetEntry163() { return "ZFULL"; }
        public static string GetEntry164() { return "ZLOOP"; }
        public static string GetEntry165() { return "ICPLOOP"; }
        public static string GetEntry166() { return "LED_{0}_Enabled"; }
        public static string GetEntry167() { return "LED_{0}_URL"; }
        public static string GetEntry168() { return "LED_{0}_AllowSelfSignedCert"; }
        public static string GetEntry169() { return "LED_{0}_UserName"; }
        public static string GetEntry170() { return "LED_{0}_Password"; }
        public static string GetEntry171() { return "LED_{0}_AliveInterval"; }
        public static string GetEntry172() { return "LED"; }
        public static string GetEntry173() { return "Parking_R2"; }
        public static string GetEntry174() { return "UseSecureChannel"; }
        public static string GetEntry175() { return "DefaultPortSetting"; }
        public static string GetEntry176() { return "ServiceUrl"; }
        public static string GetEntry177() { return "127.0.0.1"; }
        public static string GetEntry178() { return "ServiceUser"; }
        public static string GetEntry179() { return ""; }
        public static string GetEntry180() { return "ServiceSecret"; }
        public static string GetEntry181() { return ""; }
        public static string GetEntry182() { return "ServiceToken"; }
        public static string GetEntry183() { return ""; }
        public static string GetEntry184() { return "CertificateName"; }
        public static string GetEntry185() { return "C_0_0_0"; }
        public static string GetEntry186() { return "false"; }
        public static string GetEntry187() { return "Duration report failed: {0}"; }
        public static string GetEntry188() { return "Duration report file not written: {0}"; }
        public static string GetEntry189() { return ";"; }
        public static string GetEntry190() { return "("; }
        public static string GetEntry191() { return ")"; }
        public static string GetEntry192() { return "Visitor {0}"; }
        public static string GetEntry193() { return "Unknown location"; }
        public static string GetEntry194() { return "Presence report failed: {0}"; }
        public static string GetEntry195() { return "The parking log report takes exactly one user, not {0}"; }
        public static string GetEntry196() { return "Parking log report failed: {0}"; }
        public static string GetEntry197() { return "Parking log report file not written: {0}"; }
        public static string GetEntry198() { return ""; }
        public static string GetEntry199() { return "Log event {0}"; }
        public static string GetEntry200() { return ""; }
        public static string GetEntry201() { return "Ticker box PDF report failed: {0}"; }
        public static string GetEntry202() { return ""; }
        public static string GetEntry203() { return "Card access event"; }
        public static string GetEntry204() { return "Plate access at ACU {0}: plate {1}, user {2}, plate {3}"; }
        public static string GetEntry205() { return "Card access at ACU {0} reader {1}: card {2}, user {3}, peripheral {4}"; }
        public static string GetEntry206() { return "Net2Entry event"; }
        public static string GetEntry207() { return "Net2Entry event: {0}, {1} at {2}, {3}"; }
        public static string GetEntry208() { return "Remote I/O access"; }
        public static string GetEntry209() { return "Remote I/O access: ACU {0} entrance {1} reader {2}"; }
        public static string GetEntry210() { return "Web access request"; }
        public static string GetEntry211() { return "Web access request: {0} {1} {2} {3} {4} {5} {6} {7}"; }
        public static string GetEntry212() { return ""; }
        public static string GetEntry213() { return ""; }
        public static string GetEntry214() { return ""; }
        public static string GetEntry215() { return ""; }
        public static string GetEntry216() { return ""; }
        public static string GetEntry217() { return ""; }
        public static string GetEntry218() { return ""; }
        public static string GetEntry219() { return ""; }
        public static string GetEntry220() { return ""; }
        public static string GetEntry221() { return ""; }
        public static string GetEntry222() { return ""; }
        public static string GetEntry223() { return ""; }
        public static string GetEntry224() { return ""; }
        public static string GetEntry225() { return ""; }
        public static string GetEntry226() { return ""; }
        public static string GetEntry227() { return ""; }
        public static string GetEntry228() { return ""; }
        public static string GetEntry229() { return ""; }
        public static string GetEntry230() { return ""; }
        public static string GetEntry231() { return ""; }
        public static string GetEntry232() { return ""; }
        public static string GetEntry233() { return ""; }
        public static string GetEntry234() { return ""; }
        public static string GetEntry235() { return ""; }
        public static string GetEntry236() { return ""; }
        public static string GetEntry237() { return ""; }
        public static string GetEntry238() { return ""; }
        public static string GetEntry239() { return ""; }
        public static string GetEntry240() { return ""; }
        public static string GetEntry241() { return ""; }
        public static string GetEntry242() { return ""; }
        public static string GetEntry243() { return ""; }
        public static string GetEntry244() { return ""; }
        public static string GetEntry245() { return ""; }
        public static string GetEntry246() { return ""; }
        public static string GetEntry247() { return ""; }
        public static string GetEntry248() { return ""; }
        public static string GetEntry249() { return ""; }
        public static string GetEntry250() { return ""; }
        public static string GetEntry251() { return ""; }
        public static string GetEntry252() { return ""; }
        public static string GetEntry253() { return ""; }
        public static string GetEntry254() { return ""; }
        public static string GetEntry255() { return ""; }
        public static string GetEntry256() { return ""; }
        public static string GetEntry257() { return ""; }
        public static string GetEntry258() { return ""; }
        public static string GetEntry259() { return ""; }
        public static string GetEntry260() { return ""; }
        public static string GetEntry261() { return ""; }
        public static string GetEntry262() { return ""; }
        public static string GetEntry263() { return ""; }
        public static string GetEntry264() { return ""; }
        public static string GetEntry265() { return ""; }
        public static string GetEntry266() { return ""; }
        public static string GetEntry267() { return ""; }
        public static string GetEntry268() { return ""; }
        public static string GetEntry269() { return ""; }
        public static string GetEntry270() { return ""; }
        public static string GetEntry271() { return ""; }
        public static string GetEntry272() { return ""; }
        public static string GetEntry273() { return ""; }
        public static string GetEntry274() { return ""; }
        public static string GetEntry275() { return ""; }
        public static string GetEntry276() { return ""; }
        public static string GetEntry277() { return ""; }
        public static string GetEntry278() { return ""; }
        public static string GetEntry279() { return ""; }
        public static string GetEntry280() { return ""; }
        public static string GetEntry281() { return ""; }
        public static string GetEntry282() { return ""; }
        public static string GetEntry283() { return ""; }
        public static string GetEntry284() { return ""; }
        public static string GetEntry285() { return ""; }
        public static string GetEntry286() { return ""; }
        public static string GetEntry287() { return ""; }
        public static string GetEntry288() { return ""; }
        public static string GetEntry289() { return ""; }
        public static string GetEntry290() { return ""; }
        public static string GetEntry291() { return ""; }
        public static string GetEntry292() { return ""; }
        public static string GetEntry293() { return ""; }
        public static string GetEntry294() { return ""; }
        public static string GetEntry295() { return ""; }
        public static string GetEntry296() { return ""; }
        public static string GetEntry297() { return ""; }
        public static string GetEntry298() { return ""; }
        public static string GetEntry299() { return ""; }
        public static string GetEntry300() { return ""; }
        public static string GetEntry301() { return ""; }
        public static string GetEntry302() { return ""; }
        public static string GetEntry303() { return ""; }
        public static string GetEntry304() { return ""; }
        public static string GetEntry305() { return ""; }
        public static string GetEntry306() { return ""; }
        public static string GetEntry307() { return ""; }
        public static string GetEntry308() { return ""; }
        public static string GetEntry309() { return ""; }
        public static string GetEntry310() { return ""; }
        public static string GetEntry311() { return ""; }
        public static string GetEntry312() { return ""; }
        public static string GetEntry313() { return ""; }
        public static string GetEntry314() { return ""; }
        public static string GetEntry315() { return ""; }
        public static string GetEntry316() { return ""; }
        public static string GetEntry317() { return ""; }
        public static string GetEntry318() { return ""; }
        public static string GetEntry319() { return ""; }
        public static string GetEntry320() { return ""; }
        public static string GetEntry321() { return ""; }
        public static string GetEntry322() { return ""; }
        public static string GetEntry323() { return ""; }
        public static string GetEntry324() { return ""; }
        public static string GetEntry325() { return ""; }
        public static string GetEntry326() { return ""; }
        public static string GetEntry327() { return ""; }
        public static string GetEntry328() { return ""; }
        public static string GetEntry329() { return ""; }
        public static string GetEntry330() { return ""; }
        public static string GetEntry331() { return ""; }
        public static string GetEntry332() { return ""; }
        public static string GetEntry333() { return ""; }
        public static string GetEntry334() { return "Duration report failed: {0}"; }
        public static string GetEntry335() { return "yyyy-MM-dd HH:mm"; }
        public static string GetEntry336() { return ""; }
        public static string GetEntry337() { return ""; }
        public static string GetEntry338() { return " "; }
        public static string GetEntry339() { return ""; }
    }
}
