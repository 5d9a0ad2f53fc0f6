/*
 * Supplies the user-facing, log and report texts of a parking access system in Dutch, French and
 * German, with English as the fallback for any other language code. Each method picks its text
 * with a string switch, which uses ordinal, case-sensitive equality, so codes such as "NL" or
 * "nl-BE" land in the English branch. The message methods take an optional language code and, when
 * it is null, use the shared static LanguageStr, which starts as "nl". The report, column-label
 * and removal-reason methods switch on their argument alone, so a null code there yields English.
 * The report file-name helpers call the title methods, so a file name always matches the report
 * title in the same language.
 */
using System;

namespace LorvaTro.Logic
{
    /// <summary>
    /// Provides localized string resources for multi-language support (nl, fr, de, and English as default).
    /// </summary>
    public static class LanguageHandling
    {
        /// <summary>
        /// Gets or sets the current application language (e.g. "nl", "fr", "de", or "" for English).
        /// </summary>
        public static string LanguageStr { get; set; } = "nl";

        /// <summary>
        /// Returns the denial message when access is denied because the loop is not occupied.
        /// </summary>
        public static string AccesDeniedLoopNotOccupiedText(string lang = null)
        {
            // The ?? operator replaces only null. An empty string is kept and falls to the English
            // default, while a null lang picks up whatever LanguageStr holds at call time.
            // LanguageStr is a settable static shared by every caller, so assigning it changes the
            // language of every later call that omits lang, across the whole process.
            switch (lang ?? LanguageStr)
            {
                // Only the exact lowercase codes "nl", "fr" and "de" select a translation. Adding
                // a language means adding a case to every switch in this class, or the new code
                // silently falls through to English.
                case "nl":
                    return "De toegang geweigerd, de lus is niet bezet";
                case "fr":
                    return "Accès refusé, la boucle n'est pas occupée";
                case "de":
                    return "Zugang verweigert, die Ringleitung ist nicht belegt";
                default:
                    // Ends here for any unmatched code, including "", "en", an uppercase code, and
                    // a null LanguageStr combined with a null lang, because a switch on a null
                    // string matches no case and takes the default.
                    return "Access denied, the loop is not occupied";
            }
        }

        /// <summary>
        /// Returns the subtitle for the tickerbox entries report showing the date range.
        /// </summary>
        public static string TickerBoxEntriesReportSubTitle(string lang, DateTime dtReportStart, DateTime dtReporEnd)
        {
            // lang has no default value here, so callers must pass it explicitly; passing null
            // still falls back to LanguageStr.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    // The start date is rendered with DateTime.ToString and the current culture.
                    // In the pattern the hyphens are literal, and ':' is the custom time-separator
                    // specifier, so the culture's time separator appears between hours and
                    // minutes. The text is built with +, as prefix, start, connector word, end and
                    // a closing full stop.
                    return "Tickerbox gebeurtenissen tussen: " + dtReportStart.ToString("dd-MM-yyyy HH:mm") + " en " + dtReporEnd.ToString("dd-MM-yyy HH:mm") + ".";
                case "fr":
                    return "Événements Tickerbox entre : " + dtReportStart.ToString("dd-MM-yyyy HH:mm") + " et " + dtReporEnd.ToString("dd-MM-yyy HH:mm") + ".";
                case "de":
                    return "Tickerbox Ereignisse zwischen: " + dtReportStart.ToString("dd-MM-yyyy HH:mm") + " und " + dtReporEnd.ToString("dd-MM-yyy HH:mm") + ".";
                default:
                    // The English branch uses the same date patterns as the translated branches,
                    // so switching language changes only the surrounding words and never the date
                    // layout.
                    return "Tickerbox events between: " + dtReportStart.ToString("dd-MM-yyyy HH:mm") + " and " + dtReporEnd.ToString("dd-MM-yyy HH:mm") + ".";
            }
        }

        /// <summary>
        /// Returns the title for the tickerbox entries report.
        /// </summary>
        public static string TickerBoxEntriesReportTitle(string lang)
        {
            // Pairs with TickerBoxEntriesReportSubTitle; both resolve a null lang through
            // LanguageStr, so a report built with the same lang argument gets its title and
            // subtitle in one language.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Tickerbox gebeurtenissen rapport";
                case "fr":
                    return "Rapport d'événements Tickerbox";
                case "de":
                    return "Tickerbox-Ereignisbericht";
                default:
                    return "Tickerbox events report";
            }
        }

        /// <summary>
        /// Returns a log message when access is granted for a specific department via counter mode.
        /// </summary>
        public static string LogCounterAccessText(string department, bool isEntrance, int currentlyPresent, int maxAllowed, string lang = null)
        {
            // Placeholders map as follows: {0} is a direction word chosen from isEntrance, {1} is
            // the department in single quotes, {2} is currentlyPresent and {3} is maxAllowed. The
            // counts are printed as given, so zero, negative or present-above-max values appear
            // unchanged in the log.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    // In Dutch, isEntrance true gives "binnen" and false gives "buiten", placed
                    // after "naar" so the sentence reads as passage inward or outward.
                    return string.Format("Doorgang naar {0} verleend voor afdeling: '{1}', aanwezig: {2}, max: {3}", isEntrance ? "binnen" : "buiten", department, currentlyPresent, maxAllowed);
                case "fr":
                    return string.Format("Passage à l'{0} accordé du département: '{1}', présent: {2}, max: {3}", isEntrance ? "intérieur" : "extérieur", department, currentlyPresent, maxAllowed);
                case "de":
                    return string.Format("Passage nach {0} gewährt für Abteilung: '{1}', Präsent: {2}, max: {3}", isEntrance ? "innen" : "außen", department, currentlyPresent, maxAllowed);
                default:
                    // English uses a noun in place of a direction phrase. For example, department
                    // "Sales" with isEntrance true, 3 present and max 10 gives "Access granted for
                    // department: 'Sales', present: 3, max: 10". With isEntrance false the text
                    // starts with "Exit".
                    return string.Format("{0} granted for department: '{1}', present: {2}, max: {3}", isEntrance ? "Access" : "Exit", department, currentlyPresent, maxAllowed);
            }
        }

        /// <summary>
        /// Returns a log message when web/remote access is granted for a specific department via counter mode.
        /// </summary>
        public static string LogCounterRemoteWebText(string department, bool isEntrance, int currentlyPresent, int maxAllowed, string lang = null)
        {
            // Same four placeholders and argument order as LogCounterAccessText. The text differs
            // only by the "Web/remote" prefix, which lets log readers tell the request channel
            // apart.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("Web/remote doorgang naar {0} verleend voor afdeling: '{1}', aanwezig: {2}, max: {3}", isEntrance ? "binnen" : "buiten", department, currentlyPresent, maxAllowed);
                case "fr":
                    return string.Format("Web/remote passage à l'{0} accordé du département: '{1}', présent: {2}, max: {3}", isEntrance ? "intérieur" : "extérieur", department, currentlyPresent, maxAllowed);
                case "de":
                    // In German the whole noun phrase for the direction goes into {0}, and the
                    // verb comes after the department. The argument order stays the same even
                    // though the sentence order changes.
                    return string.Format("Web/remote {0} für die Abteilung: '{1}' gewährt, Präsent: {2}, max: {3}", isEntrance ? "Innerer Durchgang" : "Passage nach außen", department, currentlyPresent, maxAllowed);
                default:
                    // English example: department "Sales", isEntrance false, 4 present, max 10
                    // gives "Web/remote exit granted for department: 'Sales', present: 4, max:
                    // 10".
                    return string.Format("Web/remote {0} granted for department: '{1}', present: {2}, max: {3}", isEntrance ? "access" : "exit", department, currentlyPresent, maxAllowed);
            }
        }

        /// <summary>
        /// Returns a log message when Net2Entry access is granted for a specific department via counter mode.
        /// </summary>
        public static string LogCounterNet2EntryText(string department, bool isEntrance, int currentlyPresent, int maxAllowed, string lang = null)
        {
            // Mirrors LogCounterRemoteWebText word for word except for the "Net2Entry" prefix.
            // Changing one of these three counter log methods usually means changing the other two
            // to keep the log lines aligned.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("Net2Entry doorgang naar {0} verleend voor afdeling: '{1}', aanwezig: {2}, max: {3}", isEntrance ? "binnen" : "buiten", department, currentlyPresent, maxAllowed);
                case "fr":
                    return string.Format("Net2Entry passage à l'{0} accordé du département: '{1}', présent: {2}, max: {3}", isEntrance ? "intérieur" : "extérieur", department, currentlyPresent, maxAllowed);
                case "de":
                    return string.Format("Net2Entry {0} für die Abteilung: '{1}' gewährt, Präsent: {2}, max: {3}", isEntrance ? "Innerer Durchgang" : "Passage nach außen", department, currentlyPresent, maxAllowed);
                default:
                    return string.Format("Net2Entry {0} granted for department: '{1}', present: {2}, max: {3}", isEntrance ? "access" : "exit", department, currentlyPresent, maxAllowed);
            }
        }

        /// <summary>
        /// Returns a message indicating that a user has left the car park.
        /// </summary>
        public static string UserHasAsLeftText(string fullName, string lang = null)
        {
            // string.Format renders a null argument as an empty string, so a null fullName gives
            // empty quotes, for example "User: '' has left the parking", rather than throwing.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("Gebruiker: '{0}' heeft de parkeerplaats verlaten", fullName);
                case "fr":
                    return string.Format("l'utilisateur: '{0}' a quitté le parking", fullName);
                case "de":
                    return string.Format("Benutzer: '{0}' hat das Parkplatz verlassen", fullName);
                default:
                    return string.Format("User: '{0}' has left the parking", fullName);
            }
        }

        /// <summary>
        /// Returns a message indicating that a user was already present and re-entered.
        /// </summary>
        public static string AlreadyPresentUserEnteredAgain(string fullName, string lang = null)
        {
            // Built with + instead of string.Format; a null fullName is also rendered as empty
            // here. The sentence itself tells the log reader that the occupancy count was left
            // unchanged for this re-entry.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Gebruiker: '" + fullName + "' is het parkeerterrein opgekomen terwijl deze daar al als aanwezig gemarkeerd stond. Het aantal aanwezige gebruikers is NIET aangepast";
                case "fr":
                    return "l'utilisateur: '" + fullName + "' est entré dans le parking alors qu'il y était déjà inscrit comme présent. Le nombre d'utilisateurs présents n'est PAS ajusté";
                case "de":
                    return "Benutzer: '" + fullName + "' betrat den Parkplatz, obwohl er dort bereits als anwesend gekennzeichnet war. Die Anzahl der anwesenden Benutzer wird NICHT angepasst";
                default:
                    return "User: '" + fullName + "' entered the car park while already marked there as present. The number of users present has NOT been adjusted";
            }
        }

        /// <summary>
        /// Returns a message indicating that a user has entered the car park.
        /// </summary>
        public static string UserHasAsEnteredText(string fullName, string lang = null)
        {
            // Counterpart of UserHasAsLeftText with the same quoting of fullName, so entry and
            // exit lines for one user show an identical name in the log.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("Gebruiker: '{0}' is de parkeerplaats binnengekomen", fullName);
                case "fr":
                    return string.Format("L'utilisateur : '{0}' est entré dans le parking", fullName);
                case "de":
                    return string.Format("Benutzer: '{0}' hat den Parkplatz betreten", fullName);
                default:
                    return string.Format("User: '{0}' has entered the parking", fullName);
            }
        }

        /// <summary>
        /// Returns a message indicating that a user has been marked as present.
        /// </summary>
        public static string UserMarkedAsPresentText(string fullName, string lang = null)
        {
            // Uses the same quoting pattern as the entry and exit texts. The present and absent
            // wording differs from entry and exit so log readers can tell a status change from a
            // physical passage.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("Gebruiker: '{0}' als aanwezig gemarkeerd", fullName);
                case "fr":
                    return string.Format("Utilisateur : '{0}' marqué comme présent", fullName);
                case "de":
                    return string.Format("Benutzer: '{0}' als anwesend markiert", fullName);
                default:
                    return string.Format("User: '{0}' marked as present", fullName);
            }
        }

        /// <summary>
        /// Returns a message indicating that a user has been marked as absent.
        /// </summary>
        public static string UserMarkedAsAbsentText(string fullName, string lang = null)
        {
            // The English default gives, for fullName "X", the text "User: 'X' marked as absent".
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("Gebruiker: '{0}' als afwezig gemarkeerd", fullName);
                case "fr":
                    return string.Format("Utilisateur : '{0}' marqué comme absent", fullName);
                case "de":
                    return string.Format("Benutzer: '{0}' als abwesend markiert", fullName);
                default:
                    return string.Format("User: '{0}' marked as absent", fullName);
            }
        }

        /// <summary>
        /// Returns the default guest (visitor) name.
        /// </summary>
        public static string GetGuestName(string lang = null)
        {
            // Returns a bare word with no brackets; VisitorFieldValue further down returns a
            // bracketed form for report cells.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Bezoeker";
                case "fr":
                    return "Visiteur";
                case "de":
                    return "Besucher";
                default:
                    return "Visitor";
            }
        }

        /// <summary>
        /// Returns a time-based surname string using the current date/time.
        /// </summary>
        public static string GetTimeBasedSurname(string lang = null)
        {
            // All four branches produce the same text: "@" followed by the local current time as
            // year-month-day and hours:minutes:seconds. The result therefore does not depend on
            // the language, and two calls within the same second return equal strings.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    // The composite item {0:...} applies the custom pattern to DateTime.Now using
                    // the current culture. Hyphens stay literal, and each ':' becomes the
                    // culture's time separator.
                    return string.Format("@{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                case "fr":
                    return string.Format("@{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                case "de":
                    return string.Format("@{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                default:
                    return string.Format("@{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
            }
        }

        /// <summary>
        /// Returns a formatted date/time string.
        /// </summary>
        public static string GetDateString(DateTime dt, string lang = null)
        {
            // Formats dt as day-month-year with 24-hour hours and minutes, using the current
            // culture for the time separator. For example, a time part of 09:05 prints as "09:05"
            // after the date.
            return string.Format("{0:dd-MM-yyyy HH:mm}", dt);
        }

        /// <summary>
        /// Returns the localized message type name for the given message type identifier (1-9).
        /// </summary>
        public static string GetMessageType(int messageType, string lang = null)
        {
            // An outer switch chooses a per-language table, and an inner switch maps the numeric
            // type to its label. The same numbers 1 to 9 are used in every table, so a new message
            // type has to be added to all four inner switches.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    // Each case returns directly, which is why no break is needed between the
                    // outer cases.
                    switch (messageType)
                    {
                        case 1: return "Inrit gebeurtenis";
                        case 2: return "Ongeldige toegangsaanvraag";
                        case 3: return "Uitrit gebeurtenis";
                        case 4: return "Informatie";
                        case 5: return "Systeem gebeurtenis";
                        case 6: return "Waarschuwing";
                        case 7: return "Alarm gebeurtenis";
                        case 8: return "Lock-down gebeurtenis";
                        case 9: return "Parking R2 gebeurtenis";
                        // Any type outside 1 to 9, such as 0, a negative number or 10, returns an
                        // English text in every language table; for example 10 gives "Unknown
                        // message type: 10.".
                        default: return string.Format("Unknown message type: {0}.", messageType);
                    }
                case "fr":
                    switch (messageType)
                    {
                        case 1: return "Événement d'entrée";
                        case 2: return "Demande d'accès non valide";
                        case 3: return "Événement de sortie";
                        case 4: return "l'information";
                        case 5: return "Événement de système";
                        case 6: return "Avertissement";
                        case 7: return "Événement d'alarme";
                        case 8: return "Lock-down événement";
                        case 9: return "Parking R2 événement";
                        default: return string.Format("Unknown message type: {0}.", messageType);
                    }
                case "de":
                    switch (messageType)
                    {
                        case 1: return "Eingangsveranstaltung";
                        case 2: return "Ongeldige toegangsaanvraag";
                        case 3: return "Ausgangsereignis";
                        case 4: return "Informationen";
                        case 5: return "Systemereignis";
                        case 6: return "Warnung";
                        case 7: return "Alarmereignis";
                        case 8: return "Lock-down Veranstaltung";
                        case 9: return "Parking R2 Veranstaltung";
                        default: return string.Format("Unknown message type: {0}.", messageType);
                    }
                default:
                    // The English table covers languages outside nl, fr and de, and also a null
                    // lang combined with a null LanguageStr.
                    switch (messageType)
                    {
                        case 1: return "Access event";
                        case 2: return "Invalid access event";
                        case 3: return "Exit event";
                        case 4: return "Information event";
                        case 5: return "System event";
                        case 6: return "Warning event";
                        case 7: return "Alarm event";
                        case 8: return "Lock-down event";
                        case 9: return "Parking R2 event";
                        // Same out-of-range behaviour as the translated tables, so callers can
                        // rely on a non-null string for any int.
                        default: return string.Format("Unknown message type: {0}.", messageType);
                    }
            }
        }

        /// <summary>
        /// Returns the "Message" label in the specified language.
        /// </summary>
        public static string Message(string lang = null)
        {
            // Label used next to MessageType and ShortMessageType; all three resolve a null lang
            // through LanguageStr.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Melding";
                case "fr":
                    return "Rapport";
                case "de":
                    return "Bericht";
                default:
                    return "Message";
            }
        }

        /// <summary>
        /// Returns the abbreviated "Type" label in the specified language.
        /// </summary>
        public static string ShortMessageType(string lang = null)
        {
            // Short form of the type label; only German differs, with "Typ", and the other three
            // branches return the same word.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Type";
                case "fr":
                    return "Type";
                case "de":
                    return "Typ";
                default:
                    return "Type";
            }
        }

        /// <summary>
        /// Returns the full "Message type" label in the specified language.
        /// </summary>
        public static string MessageType(string lang = null)
        {
            // Full form of the label shortened by ShortMessageType, for places with enough room
            // for the longer text.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Bericht type";
                case "fr":
                    return "Type de message";
                case "de":
                    return "Nachrichtentyp";
                default:
                    return "Message type";
            }
        }

        /// <summary>
        /// Returns a message for a new administrative visitor addition.
        /// </summary>
        public static string NewAdjustmentVisitorText(string fullName, string lang = null)
        {
            // fullName is inserted unchanged inside single quotes; null becomes empty quotes
            // through string.Format.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("Nieuwe bezoeker: '{0}' (administratief) toegevoegd", fullName);
                case "fr":
                    return string.Format("Nouvel visiteur : '{0}' (administrative) ajouté", fullName);
                case "de":
                    return string.Format("Neuer Besucher: '{0}' (administrativ) hinzugefügt", fullName);
                default:
                    return string.Format("New visitor: '{0}' (administrative) added", fullName);
            }
        }

        /// <summary>
        /// Returns a message for a modified visitor.
        /// </summary>
        public static string ModifiedVisitorText(string fullName, string lang = null)
        {
            // Uses the same quoting as NewAdjustmentVisitorText so the addition and modification
            // lines for one visitor show the same name.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("Bezoeker: '{0}' gewijzigd", fullName);
                case "fr":
                    return string.Format("Visiteur: '{0}' modifié", fullName);
                case "de":
                    return string.Format("GBesucher: '{0}' geändert", fullName);
                default:
                    return string.Format("Visitor: '{0}' modified", fullName);
            }
        }

        /// <summary>
        /// Returns a message for a new guest (visitor) record created.
        /// </summary>
        public static string GuestCreatedText(string lp, string lang = null)
        {
            // The language is resolved once into l before the plate check, so the switch below
            // sees the same value that the fallback produced.
            string l = lang ?? LanguageStr;
            // Only null or "" is replaced by the fixed marker "<unknown>", which is not
            // translated. A whitespace-only plate such as "  " is kept and printed inside the
            // quotes.
            string lpDisplay = string.IsNullOrEmpty(lp) ? "<unknown>" : lp;
            switch (l)
            {
                case "nl":
                    return string.Format("Nieuwe bezoeker aangemaakt met kenteken: '{0}'", lpDisplay);
                case "fr":
                    return string.Format("Nouveau visiteur créé avec le plaque du véhicule: '{0}'", lpDisplay);
                case "de":
                    return string.Format("Neuer Besucher mit Autokennzeichen: '{0}' angelegt", lpDisplay);
                default:
                    // For example, lp "AB-12" gives "New visitor created with licence plate:
                    // 'AB-12'", and lp null gives "New visitor created with licence plate:
                    // '<unknown>'".
                    return string.Format("New visitor created with licence plate: '{0}'", lpDisplay);
            }
        }

        /// <summary>
        /// Returns a text stating the given licence plate.
        /// </summary>
        public static string LicencePlateText(string licencePlate, string lang = null)
        {
            // Plain concatenation with no substitution for missing plates: string concatenation
            // treats null as empty, so a null plate gives "Licence plate: ." in English.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Kenteken: '" + licencePlate + ".";
                case "fr":
                    return "Plaque du véhicule: " + licencePlate + ".";
                case "de":
                    return "Autokennzeichen: " + licencePlate + ".";
                default:
                    return "Licence plate: " + licencePlate + ".";
            }
        }

        /// <summary>
        /// Returns a message for a guest (visitor) record removed.
        /// </summary>
        public static string GuestRemovedText(string lp, string lang = null)
        {
            // Follows the same steps as GuestCreatedText: resolve the language once, then swap a
            // null or empty plate for "<unknown>".
            string l = lang ?? LanguageStr;
            string lpDisplay = string.IsNullOrEmpty(lp) ? "<unknown>" : lp;
            switch (l)
            {
                case "nl":
                    return string.Format("Bezoeker met kenteken: '{0}' is verwijderd", lpDisplay);
                case "fr":
                    return string.Format("Visteur avec le numéro d'enregistrement: '{0}' a été supprimé", lpDisplay);
                case "de":
                    return string.Format("Besucher mit dem Autokennzeichen: '{0}' wurde gelöscht", lpDisplay);
                default:
                    // English example: lp "AB-12" gives "Visitor with licence plate: 'AB-12' has
                    // been removed".
                    return string.Format("Visitor with licence plate: '{0}' has been removed", lpDisplay);
            }
        }

        /// <summary>
        /// Returns a message for access denied due to insufficient rights.
        /// </summary>
        public static string AccessDeniedNoRightsText(string fullName, string lang = null)
        {
            // fullName is concatenated into the sentence; a null name leaves the quotes empty
            // instead of throwing.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "De toegang is geweigerd aan gebruiker: '" + fullName + "' wegens onvoldoende toegangsrechten";
                case "fr":
                    return "Accès refusé à l'utilisateur : '" + fullName + "' en raison de droits d'accès insuffisants";
                case "de":
                    return "Der Zugriff wurde dem Benutzer '" + fullName + "' aufgrund unzureichender Zugriffsrechte verweigert";
                default:
                    return "Access denied to user: ‘" + fullName + "’ due to insufficient access rights";
            }
        }

        /// <summary>
        /// Returns a message that the pass-through has been cancelled.
        /// </summary>
        public static string GetPassThrougCancelledText(bool isEntrance, string lang = null)
        {
            // The direction word is chosen from isEntrance and then placed into the language's
            // sentence.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("De doorgang naar {0} is geannuleerd", isEntrance ? "binnen" : "buiten");
                case "fr":
                    return string.Format("Accès vers {0} a été annulé", isEntrance ? "l'intérieur" : "l'extérieur");
                case "de":
                    // German forms one compound word by putting "innen" or "außen" directly before
                    // "durchgang" with no space.
                    return string.Format("Der {0}durchgang wurde gestrichen", isEntrance ? "innen" : "außen");
                default:
                    // English example: isEntrance true gives "The inward passage has been
                    // cancelled".
                    return string.Format("The {0} passage has been cancelled", isEntrance ? "inward" : "outward");
            }
        }

        /// <summary>
        /// Returns a message that access is denied because the parking is full.
        /// </summary>
        public static string AccessDeniedParkingFullText(string lang = null)
        {
            // This and the following denial texts take no arguments; each names only its reason
            // for refusal, so callers that need the user or plate must append that text
            // themselves.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Toegang geweigerd, alle plaatsen zijn bezet";
                case "fr":
                    return "Accès refusé, toutes les places sont occupées";
                case "de":
                    return "Zugang verweigert, alle Sitze besetzt";
                default:
                    return "Access denied, all places are occupied";
            }
        }

        /// <summary>
        /// Returns a message that too many exits have been registered.
        /// </summary>
        public static string AccessDeniedTooManyExits(string lang = null)
        {
            // A fixed sentence with no counts; the caller decides when exits are considered too
            // many.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "De toegang geweigerd, er zijn teveel uitritten geregistreerd";
                case "fr":
                    return "Accès refusé, trop de sorties enregistrées";
                case "de":
                    return "Zugang verweigert, zu viele Ausfahrten registriert";
                default:
                    return "Access denied, too many exits registered";
            }
        }

        /// <summary>
        /// Returns a message that the user is unknown.
        /// </summary>
        public static string AccessDeniedUnknownUser(string lang = null)
        {
            // Used when the requester cannot be matched to a user; unlike AccessDeniedNoRightsText
            // it carries no name.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "De toegang geweigerd, de gebruiker is onbekend";
                case "fr":
                    return "Accès refusé, l'utilisateur est inconnu";
                case "de":
                    return "Zugriff verweigert, der Benutzer ist unbekannt";
                default:
                    return "Access denied, the user is unknown";
            }
        }

        /// <summary>
        /// Returns a message that the access request is within the blocking time.
        /// </summary>
        public static string AccessDeniedWithinBlockTime(string lang = null)
        {
            // A fixed reason text; the blocking period itself is not part of the message.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "De toegang geweigerd, de aanvraag valt binnen de blokkeertijd";
                case "fr":
                    return "Accès refusé, la demande est dans le délai de blocage";
                case "de":
                    return "Zugriff verweigert, die Anfrage befindet sich innerhalb der Sperrzeit";
                default:
                    return "Access refused, the access request is within the blocking time";
            }
        }

        /// <summary>
        /// Returns a message that the exit is denied because the user has been present too long.
        /// </summary>
        public static string ExitDeniedTooLongPresent(string lang = null)
        {
            // Worded as a refused passage rather than refused access, which matches an exit being
            // blocked.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "De doorgang is geweigerd, de gebruiker is te lang aanwezig";
                case "fr":
                    return "Passage refusé, l'utilisateur est présent depuis trop longtemps";
                case "de":
                    return "Durchgang verweigert, Benutzer war zu lange anwesend";
                default:
                    return "Passage denied, user has been present for too long";
            }
        }

        /// <summary>
        /// Returns a message that access was denied due to an error.
        /// </summary>
        public static string AccessDeniedDueToErrorText(string lang = null)
        {
            // Generic reason text with no error details; callers log any details separately.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Omdat er een fout is opgetreden is de toegang geweigerd.";
                case "fr":
                    return "En raison d'une erreur, l'accès a été refusé.";
                case "de":
                    return "Da ein Fehler aufgetreten ist, wurde der Zugriff verweigert";
                default:
                    return "Because an error has occurred, access has been denied";
            }
        }

        /// <summary>
        /// Returns a message that access was denied due to an active alarm status.
        /// </summary>
        public static string AccessDeniedAlarmStatus(string lang = null)
        {
            // A fixed sentence; the alarm state is checked by the caller and only reported here.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Omdat de alarmstatus actief is, is de toegang geweigerd";
                case "fr":
                    return "Parce que l'état d'alarme est actif, l'accès a été refusé";
                case "de":
                    return "Denn der Alarmstatus aktiv ist, wurde der Zugriff verweigert";
                default:
                    return "Because the alarm status is active, access has been denied";
            }
        }

        /// <summary>
        /// Returns a message that access was granted via I/O board.
        /// </summary>
        public static string RemoteIOAccessGrantedText(bool isEntrance, string lang = null)
        {
            // Starts the family of grant texts that share the inward or outward wording. Only the
            // named channel differs: I/O board here, then ACU, the Net2Entry module and the web
            // interface.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("Toegang naar {0} verleend via I/O board", isEntrance ? "binnen" : "buiten");
                case "fr":
                    return string.Format("Accès vers {0} donné via Conseil E/S", isEntrance ? "l'intérieur" : "l'extérieur");
                case "de":
                    return string.Format("Zugang nach {0} über E/A-Platine gewährt", isEntrance ? "innen" : "außen");
                default:
                    // English capitalises the direction adjective because it opens the sentence;
                    // for example isEntrance false gives "Outward access granted via I/O board".
                    return string.Format("{0} access granted via I/O board", isEntrance ? "Inward" : "Outward");
            }
        }

        /// <summary>
        /// Returns a message that access was granted via ACU.
        /// </summary>
        public static string AccessGrantedText(bool isEntrance, string lang = null)
        {
            // Same shape as RemoteIOAccessGrantedText; isEntrance true in Dutch gives "Toegang
            // naar binnen verleend via ACU".
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("Toegang naar {0} verleend via ACU", isEntrance ? "binnen" : "buiten");
                case "fr":
                    return string.Format("Accès vers {0} donné via ACU", isEntrance ? "l'intérieur" : "l'extérieur");
                case "de":
                    return string.Format("Zugang nach {0} über ACU gewährt", isEntrance ? "innen" : "außen");
                default:
                    return string.Format("{0} access granted via ACU", isEntrance ? "Inward" : "Outward");
            }
        }

        /// <summary>
        /// Returns a message that access was granted via Net2Entry.
        /// </summary>
        public static string Net2EntryAccessGrantedText(bool isEntrance, string lang = null)
        {
            // Names the Net2Entry module as the channel; the text is otherwise built like the
            // other grant texts.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("Toegang naar {0} verleend via de Net2Entry module", isEntrance ? "binnen" : "buiten");
                case "fr":
                    return string.Format("Accès vers {0} donné via l'module Net2Entry", isEntrance ? "l'intérieur" : "l'extérieur");
                case "de":
                    return string.Format("Zugang nach {0} über die Net2Entry module gewährt", isEntrance ? "innen" : "außen");
                default:
                    return string.Format("{0} access granted via the Net2Entry module", isEntrance ? "Inward" : "Outward");
            }
        }

        /// <summary>
        /// Returns a message that access was granted via web remote.
        /// </summary>
        public static string RemoteWebAccessGrantedText(bool isEntrance, string lang = null)
        {
            // The web-interface variant; English uses "provided" where the other English grant
            // texts use "granted".
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("Toegang naar {0} verleend via de webinterface", isEntrance ? "binnen" : "buiten");
                case "fr":
                    return string.Format("Accès vers {0} donné via l'interface web", isEntrance ? "l'intérieur" : "l'extérieur");
                case "de":
                    return string.Format("Zugang nach {0} über Web-Schnittstelle gewährt", isEntrance ? "innen" : "außen");
                default:
                    return string.Format("{0} access provided via the web interface", isEntrance ? "Inward" : "Outward");
            }
        }

        /// <summary>
        /// Returns a message that the counting values have been reset to 0.
        /// </summary>
        public static string ResetCountersText(string lang = null)
        {
            // A fixed text with no values; the zero is part of the text and is not read from any
            // counter.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Tel-waarden op 0 gezet";
                case "fr":
                    return "Valeurs de comptage fixées à 0";
                case "de":
                    return "Zählwerte auf 0 gesetzt";
                default:
                    return "Counting values set to 0";
            }
        }

        /// <summary>
        /// Returns a message that the parking full lamp has been activated.
        /// </summary>
        public static string FullLampActivatedText(string lang = null)
        {
            // Forms a pair with FullLampDeActivatedText; both resolve a null lang through
            // LanguageStr, so a matched on and off log line shares one language.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Terrein vol lamp geactiveerd.";
                case "fr":
                    return "Lampe de stationnement pleine activée";
                case "de":
                    return "Parkplatz-Vollleuchte aktiviert";
                default:
                    return "Parking full lamp activated";
            }
        }

        /// <summary>
        /// Returns a message that the parking full lamp has been deactivated.
        /// </summary>
        public static string FullLampDeActivatedText(string lang = null)
        {
            // Deactivation counterpart of FullLampActivatedText.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Terrein vol lamp gedeactiveerd";
                case "fr":
                    return "Lampe de stationnement pleine deactivée";
                case "de":
                    return "Parkplatz-Vollleuchte deaktiviert";
                default:
                    return "Parking full lamp deactivated";
            }
        }

        /// <summary>
        /// Returns a message that the counter has been adjusted from one value to another.
        /// </summary>
        public static string AdjustCounterText(int last, int current, string lang = null)
        {
            // last is the count before the change and current the count after it; both are printed
            // as given. For example, last 5 and current 7 give "Number of occupied lots adjusted
            // from: 5 to: 7".
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("Aantal bezette plaatsen aangepast van: {0} naar: {1}", last, current);
                case "fr":
                    return string.Format("Nombre de lots occupés corrigé à partir de: {0} à: {1}", last, current);
                case "de":
                    return string.Format("Anzahl der besetzten Lose angepasst von: {0} bis: {1}", last, current);
                default:
                    return string.Format("Number of occupied lots adjusted from: {0} to: {1}", last, current);
            }
        }

        /// <summary>
        /// Returns a message that the counter has been adjusted (without specifying old/new values).
        /// </summary>
        public static string AdjustCounterTextNoParams(string lang = null)
        {
            // For callers that do not have the previous and new counts; otherwise
            // AdjustCounterText gives the fuller line.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Aantal bezette plaatsen aangepast";
                case "fr":
                    return "Nombre de lots occupés corrigé";
                case "de":
                    return "Anzahl der besetzten Lose angepasst";
                default:
                    return "Number of occupied lots adjusted";
            }
        }

        /// <summary>
        /// Returns a message that an employee left the car park without being marked as present.
        /// </summary>
        public static string UnknownUserLeftTheParking(string lang = null)
        {
            // A fixed sentence with no name; the caller uses it when the leaving person was not
            // recorded as present.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Een medewerker verliet het parkeerterrein waarvan niet bekend was dat deze daar aanwezig was. Het aantal aanwezige gebruikers is NIET aangepast";
                case "fr":
                    return "Un employé a quitté le parking dont il ne connaissait pas l'existence. Le nombre d'utilisateurs présents n'est PAS ajusté";
                case "de":
                    return "Ein Mitarbeiter verließ den Parkplatz, von dem nicht bekannt war, dass er dort war. Die Anzahl der anwesenden Benutzer wird NICHT angepasst";
                default:
                    return "An employee has left the parking which was not known to be present. The number of users present has NOT been adjusted";
            }
        }

        /// <summary>
        /// Returns a string containing the user's full name from a log record.
        /// </summary>
        public static string GetUserNameText(Net2Base.DAO.Net2LogRecord nlr, string lang = null)
        {
            // Resolves the language first, then builds the name text independently of it.
            string l = lang ?? LanguageStr;
            // A null, empty or whitespace-only first name becomes "", which the later checks use
            // to decide whether a separating space is needed. nlr itself must not be null, because
            // its members are read without a check.
            string firstName = string.IsNullOrWhiteSpace(nlr.FirstName) ? "" : nlr.FirstName;
            // Each later part is added only if it has non-whitespace content, and a single space
            // is placed before it only when something is already collected. This avoids leading or
            // doubled spaces when earlier parts are blank.
            if (!string.IsNullOrWhiteSpace(nlr.MiddleName))
            {
                if (!"".Equals(firstName))
                {
                    firstName = firstName + " ";
                }
                // Parts that pass the check are appended unchanged, so any leading or trailing
                // spaces they hold themselves remain.
                firstName = firstName + nlr.MiddleName;
            }
            if (!string.IsNullOrWhiteSpace(nlr.Surname))
            {
                if (!"".Equals(firstName))
                {
                    firstName = firstName + " ";
                }
                // Example: FirstName blank, MiddleName "van", Surname "Dijk" gives "van Dijk".
                // With all three parts blank, the name is "", and the output still shows the label
                // with empty quotes.
                firstName = firstName + nlr.Surname;
            }
            switch (l)
            {
                case "nl":
                    // Every branch starts with "; " so the result can be appended directly to
                    // another log message as an extra field.
                    return string.Format("; Gebruikersnaam: '{0}'", firstName);
                case "fr":
                    return string.Format("; Nom d'utilisateur: '{0}'", firstName);
                case "de":
                    return string.Format("; Benutzername: '{0}'", firstName);
                default:
                    return string.Format("; Username: '{0}'", firstName);
            }
        }

        /// <summary>
        /// Returns a string containing the card number from a log record.
        /// </summary>
        public static string GetCardNumberText(Net2Base.DAO.Net2LogRecord nlr, string lang = null)
        {
            string l = lang ?? LanguageStr;
            // The card number is read through CardNumber.Value and converted with ToString before
            // the language branch, so every language shows the same digits.
            string cardNrStr = nlr.CardNumber.Value.ToString();
            switch (l)
            {
                case "nl":
                    // Also begins with "; " so it can be chained after the output of
                    // GetUserNameText in one log line.
                    return "; Kaartnummer: " + cardNrStr;
                case "fr":
                    return "; Numéro de carte: " + cardNrStr;
                case "de":
                    return "; Kartennummer: " + cardNrStr;
                default:
                    return "; Card number: " + cardNrStr;
            }
        }

        /// <summary>
        /// Returns a message indicating a new user has been created.
        /// </summary>
        public static string NewUserCreatedText(string lang = null)
        {
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Nieuwe gebruiker aangemaakt";
                case "fr":
                    return "Nouvel utilisateur créé";
                case "de":
                    return "Neuer Benutzer angelegt";
                default:
                    return "New user created";
            }
        }

        /// <summary>
        /// Returns a message indicating a user has been deleted with the given ID.
        /// </summary>
        public static string UserDeletedText(int userId, string lang = null)
        {
            // userId is printed with the current culture's integer formatting.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("Gebruiker met ID: {0} verwijderd", userId);
                case "fr":
                    return string.Format("Utilisateur avec ID: {0} supprimé", userId);
                case "de":
                    return string.Format("Benutzer mit ID: {0} gelöscht", userId);
                default:
                    return string.Format("User with ID: {0} deleted", userId);
            }
        }

        /// <summary>
        /// Returns a message indicating a user has been modified.
        /// </summary>
        public static string UserMoodifiedText(string lang = null)
        {
            // A fixed text with no user details; callers can append GetUserNameText or
            // GetCardNumberText for detail.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return "Gebruiker gewijzigd";
                case "fr":
                    return "Changement d'utilisateur";
                case "de":
                    return "Benutzer geändert";
                default:
                    return "User is modified";
            }
        }

        /// <summary>
        /// Returns a string containing the ACU name.
        /// </summary>
        public static string GetACUName(string acuName, string lang = null)
        {
            // acuName is quoted unchanged; null gives empty quotes through string.Format.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("ACU naam: '{0}'", acuName);
                case "fr":
                    return string.Format("Nom de l'ACU: '{0}'", acuName);
                case "de":
                    return string.Format("Bezeichnung ACU: '{0}'", acuName);
                default:
                    return string.Format("ACU name: '{0}'", acuName);
            }
        }

        /// <summary>
        /// Returns a string containing the peripheral (card reader) name from a log record.
        /// </summary>
        public static string GetPeripheralNameText(Net2Base.DAO.Net2LogRecord nlr, string lang = null)
        {
            // Reads PeripheralName straight from the log record, so nlr must not be null. A null
            // name gives empty quotes.
            switch (lang ?? LanguageStr)
            {
                case "nl":
                    return string.Format("Naam kaartlezer: '{0}'", nlr.PeripheralName);
                case "fr":
                    return string.Format("Lecteur de carte d'identité: '{0}'", nlr.PeripheralName);
                case "de":
                    return string.Format("Name Kartenleser: '{0}'", nlr.PeripheralName);
                default:
                    return string.Format("Name card reader: '{0}'", nlr.PeripheralName);
            }
        }

        /// <summary>
        /// Returns the "Parking duration" label in the specified language.
        /// </summary>
        public static string ParkingDuration(string ls)
        {
            // From here on the methods switch on their argument with no LanguageStr fallback, so
            // the caller must pass the code each time, and null gives English.
            switch (ls)
            {
                case "nl":
                    return "Parkeerduur";
                case "fr":
                    return "Durée de stationnement";
                case "de":
                    return "Parkdauer";
                default:
                    return "Parking duration";
            }
        }

        /// <summary>
        /// Returns the "Presence" label in the specified language.
        /// </summary>
        public static string ParkingPresence(string ls)
        {
            // Report-type label; pairs with ParkingDuration and the other report-type labels that
            // follow.
            switch (ls)
            {
                case "nl":
                    return "Aanwezigheid";
                case "fr":
                    return "Présence";
                case "de":
                    return "Präsenz";
                default:
                    return "Presence";
            }
        }

        /// <summary>
        /// Returns the "User events" label in the specified language.
        /// </summary>
        public static string UserEvents(string ls)
        {
            // Label for the user-events report type; its report title comes from
            // CsvUserEventsReportTitle.
            switch (ls)
            {
                case "nl":
                    return "Gebruikersgebeurtenissen";
                case "fr":
                    return "Événements de l'utilisateur";
                case "de":
                    return "Benutzerereignisse";
                default:
                    return "User events";
            }
        }

        /// <summary>
        /// Returns the "Tickerbox events" label in the specified language.
        /// </summary>
        public static string TickerBoxEvents(string ls)
        {
            // Label for the tickerbox report type; its titles come from TickerBoxReportTitle and
            // TickerBoxEntriesReportTitle.
            switch (ls)
            {
                case "nl":
                    return "Tickerbox-gebeurtenissen";
                case "fr":
                    return "Événements Tickerbox";
                case "de":
                    return "Tickerbox-Ereignisse";
                default:
                    return "Tickerbox events";
            }
        }

        /// <summary>
        /// Returns the "Parking occupation" label in the specified language.
        /// </summary>
        public static string ParkingOcupation(string ls)
        {
            // The label describes a point-in-time occupancy, which matches OccupancyReportSubTitle
            // with its single date placeholder.
            switch (ls)
            {
                case "nl":
                    return "Bezetting op een bepaald moment";
                case "fr":
                    return "Occupation à un moment donné";
                case "de":
                    return "Besetzung zu einem bestimmten Zeitpunkt";
                default:
                    return "Occupation at given moment";
            }
        }

        /// <summary>
        /// Returns the "Company" column label.
        /// </summary>
        public static string CompanyColumnName(string lang)
        {
            // Column headers for reports; "nl" and "de" share the same word here.
            switch (lang)
            {
                case "nl":
                    return "Firma";
                case "fr":
                    return "Société";
                case "de":
                    return "Firma";
                default:
                    return "Company";
            }
        }

        /// <summary>
        /// Returns the "First name" column label.
        /// </summary>
        public static string FirstNameColumnName(string lang)
        {
            // The English header is "Given name"; the German and French branches use their usual
            // terms for a first name.
            switch (lang)
            {
                case "nl":
                    return "Voornaam";
                case "fr":
                    return "Prénom";
                case "de":
                    return "Vorname";
                default:
                    return "Given name";
            }
        }

        /// <summary>
        /// Returns the "Middle name" column label.
        /// </summary>
        public static string MiddleNameColumnName(string lang)
        {
            // The Dutch header names the name-particle field; this matches the middle-name part
            // that GetUserNameText places between the first name and the surname.
            switch (lang)
            {
                case "nl":
                    return "Tussenvoegsel";
                case "fr":
                    return "Deuxième prénom";
                case "de":
                    return "Mittlerer Name";
                default:
                    return "Middle name";
            }
        }

        /// <summary>
        /// Returns the "Surname" column label.
        /// </summary>
        public static string SurnameColumnName(string lang)
        {
            // Last of the name column headers, in the same order as GetUserNameText joins the
            // parts.
            switch (lang)
            {
                case "nl":
                    return "Achternaam";
                case "fr":
                    return "Nom de famille";
                case "de":
                    return "Familienname";
                default:
                    return "Surname";
            }
        }

        /// <summary>
        /// Returns the "ACU" column label.
        /// </summary>
        public static string ACUColumnName(string lang)
        {
            // Returns the same text in every language; the switch keeps the method in the same
            // shape as the other labels.
            switch (lang)
            {
                case "nl":
                    return "ACU";
                case "fr":
                    return "ACU";
                case "de":
                    return "ACU";
                default:
                    return "ACU";
            }
        }

        /// <summary>
        /// Returns a message indicating the user was removed administratively.
        /// </summary>
        public static string UserRemovedAdministratively(string lang)
        {
            // One of several removal or change reasons; like the column labels it uses only the
            // passed code.
            switch (lang)
            {
                case "nl":
                    return "Gebruiker is administratief verwijderd";
                case "fr":
                    return "Utilisateur supprimé administrativement";
                case "de":
                    return "Benutzer administrativ gelöscht";
                default:
                    return "User has been administratively removed";
            }
        }

        /// <summary>
        /// Returns a message indicating a guest's details have been changed.
        /// </summary>
        public static string GuestModified(string lang)
        {
            // Reason text for a changed visitor record; it carries no name, unlike
            // ModifiedVisitorText.
            switch (lang)
            {
                case "nl":
                    return "De gegevens van een bezoeker zijn gewijzigd";
                case "fr":
                    return "Les coordonnées d'un visiteur ont été modifiées";
                case "de":
                    return "Die Daten eines Besuchers wurden geändert";
                default:
                    return "A visitor's details have been changed";
            }
        }

        /// <summary>
        /// Returns a message indicating a visitor has been removed.
        /// </summary>
        public static string GuestDeleted(string lang)
        {
            // Short reason text with no plate; GuestRemovedText gives the version that includes
            // the licence plate.
            switch (lang)
            {
                case "nl":
                    return "Er is een bezoeker verwijderd";
                case "fr":
                    return "Un visiteur a été supprimé";
                case "de":
                    return "Ein Besucher wurde entfernt";
                default:
                    return "A visitor has been removed";
            }
        }

        /// <summary>
        /// Returns a message indicating a new visitor has been created.
        /// </summary>
        public static string NewGuestCreated(string lang)
        {
            // No plate in this text; GuestCreatedText gives the version that includes the licence
            // plate.
            switch (lang)
            {
                case "nl":
                    return "Er is een nieuwe bezoeker aangemaakt";
                case "fr":
                    return "Un nouveau visiteur a été créé";
                case "de":
                    return "Es wurde ein neuer Besucher erstellt";
                default:
                    return "A new visitor has been created";
            }
        }

        /// <summary>
        /// Returns a message indicating a user was administratively added.
        /// </summary>
        public static string AdministrativeEntrance(string lang)
        {
            // Reason text for a manual addition; NewAdjustmentVisitorText gives the named form for
            // visitors.
            switch (lang)
            {
                case "nl":
                    return "Een gebruiker is administratief toegevoegd";
                case "fr":
                    return "L'utilisateur a été ajouté administrativement";
                case "de":
                    return "Der Benutzer wurde administrativ hinzugefügt";
                default:
                    return "The user has been administratively added";
            }
        }

        /// <summary>
        /// Returns a message indicating a user was removed due to a count value adjustment.
        /// </summary>
        public static string ParkingNumberModification(string lang)
        {
            // Reason used when a change of the count value removed a user; compare ClearParking
            // for the automatic reset.
            switch (lang)
            {
                case "nl":
                    return "De gebruiker is verwijderd als gevolg van een telwaarde aanpassing";
                case "fr":
                    return "L'utilisateur a été supprimé à la suite d'un ajustement de la valeur du compte";
                case "de":
                    return "Der Benutzer wird aufgrund einer Zählwertanpassung gelöscht";
                default:
                    return "User is removed due to a count value adjustment";
            }
        }

        /// <summary>
        /// Returns a message indicating a user was removed due to an automatic reset.
        /// </summary>
        public static string ClearParking(string lang)
        {
            // The automatic-reset counterpart of ParkingNumberModification, so reports can tell a
            // manual count change from an automatic one.
            switch (lang)
            {
                case "nl":
                    return "De gebruiker is verwijderd als gevolg van een automatische telwaarde reset";
                case "fr":
                    return "L'utilisateur a été supprimé à la suite d'une réinitialisation automatique de la valeur de comptage.";
                case "de":
                    return "Der Benutzer wurde aufgrund einer automatischen Zählwertrücksetzung gelöscht";
                default:
                    return "User has been removed due to an automatic counting value reset";
            }
        }

        /// <summary>
        /// Returns the "Details" column label.
        /// </summary>
        public static string DetailsColumnName(string lang)
        {
            // "Details" is the same in Dutch and English.
            switch (lang)
            {
                case "nl":
                    return "Details";
                case "fr":
                    return "Détails";
                case "de":
                    return "Einzelheiten";
                default:
                    return "Details";
            }
        }

        /// <summary>
        /// Returns the "Inward" column label.
        /// </summary>
        public static string IsEntranceColumnName(string lang)
        {
            // Header for the direction column of a report; the row values can come from Yes,
            // ExcelTrueValue or ExcelFalseValue.
            switch (lang)
            {
                case "nl":
                    return "Inkomend";
                case "fr":
                    return "Vers l'intérieur";
                case "de":
                    return "Einwärts";
                default:
                    return "Inwards";
            }
        }

        /// <summary>
        /// Returns the "Licence plate" column label.
        /// </summary>
        public static string LicencePlateColumnName(string lang)
        {
            // Matches the plate wording that LicencePlateText and GuestCreatedText use in each
            // language.
            switch (lang)
            {
                case "nl":
                    return "Kenteken";
                case "fr":
                    return "Plaque du véhicule";
                case "de":
                    return "Autokennzeichen";
                default:
                    return "Licence plate";
            }
        }

        /// <summary>
        /// Returns the "Parking start time" column label.
        /// </summary>
        public static string ParkingStartTimeColumnName(string lang)
        {
            // Start-time column; pairs with ParkingEndTimeColumnName and ParkingTimeColumnName for
            // duration rows.
            switch (lang)
            {
                case "nl":
                    return "Parkeer starttijd";
                case "fr":
                    return "Heure de début du stationnement";
                case "de":
                    return "Parkplatz Startzeit";
                default:
                    return "Parking start time";
            }
        }

        /// <summary>
        /// Returns the "Parking end time" column label.
        /// </summary>
        public static string ParkingEndTimeColumnName(string lang)
        {
            // End-time column header, the counterpart of ParkingStartTimeColumnName.
            switch (lang)
            {
                case "nl":
                    return "Parkeer eindtijd";
                case "fr":
                    return "Heure de fin de stationnement";
                case "de":
                    return "Parkende Endzeit";
                default:
                    return "Parking end time";
            }
        }

        /// <summary>
        /// Returns the "Parking time" column label.
        /// </summary>
        public static string ParkingTimeColumnName(string lang)
        {
            // The French and German texts match those of ParkingDuration, so the column and report
            // labels read alike.
            switch (lang)
            {
                case "nl":
                    return "Parkeertijd";
                case "fr":
                    return "Durée de stationnement";
                case "de":
                    return "Parkdauer";
                default:
                    return "Parking time";
            }
        }

        /// <summary>
        /// Returns the "Time" column label.
        /// </summary>
        public static string EventTimeColumnName(string lang)
        {
            // Time column header for event rows.
            switch (lang)
            {
                case "nl":
                    return "Tijdstip";
                case "fr":
                    return "Temps";
                case "de":
                    return "Zeitpunkt";
                default:
                    return "Time";
            }
        }

        /// <summary>
        /// Returns the "Overlapping presence detected" column label.
        /// </summary>
        public static string OverlappingEntriesColumnName(string lang)
        {
            // Header for a column that flags overlapping stays.
            switch (lang)
            {
                case "nl":
                    return "Overlappende aanwezigheid gedetecteerd";
                case "fr":
                    return "Présence chevauchante détectée";
                case "de":
                    return "Überlappende Anwesenheit festgestellt";
                default:
                    return "Overlapping presence detected";
            }
        }

        /// <summary>
        /// Returns the "Visitor" display string.
        /// </summary>
        public static string VisitorFieldValue(string lang)
        {
            // The bracketed form separates a visitor cell from a real name in the same column;
            // GetGuestName gives the unbracketed word.
            switch (lang)
            {
                case "nl":
                    return "[Bezoeker]";
                case "fr":
                    return "[Visiteur]";
                case "de":
                    return "[Besucher]";
                default:
                    return "[Visitor]";
            }
        }

        /// <summary>
        /// Returns the "Yes" label.
        /// </summary>
        public static string Yes(string lang)
        {
            // "nl" and "de" both return "Ja". Only a "yes" text exists here, so a negative cell
            // needs another source, such as ExcelFalseValue.
            switch (lang)
            {
                case "nl":
                    return "Ja";
                case "fr":
                    return "Oui";
                case "de":
                    return "Ja";
                default:
                    return "Yes";
            }
        }

        /// <summary>
        /// Returns the Excel true value ("True" in the given language).
        /// </summary>
        public static string ExcelTrueValue(string lang)
        {
            // Localized true word for boolean cells; ExcelFalseValue gives the matching false word
            // in the same language.
            switch (lang)
            {
                case "nl":
                    return "Waar";
                case "fr":
                    return "Vrai";
                case "de":
                    return "Wahr";
                default:
                    return "True";
            }
        }

        /// <summary>
        /// Returns the Excel false value ("False" in the given language).
        /// </summary>
        public static string ExcelFalseValue(string lang)
        {
            // Counterpart of ExcelTrueValue; keep both switches in the same set of languages so
            // true and false never come out in different languages.
            switch (lang)
            {
                case "nl":
                    return "Onwaar";
                case "fr":
                    return "Fausse";
                case "de":
                    return "Falsch";
                default:
                    return "False";
            }
        }

        /// <summary>
        /// Returns the occupancy report title.
        /// </summary>
        public static string OccupancyReportTitle(string lang)
        {
            // This title is also used without change by CsvOccupancyReportName and, with ".pdf"
            // added, by PdfOccupancyReportName, so editing it renames those files too.
            switch (lang)
            {
                case "nl":
                    return "Aanwezigheidsrapport";
                case "fr":
                    return "Rapport de présence";
                case "de":
                    return "Anwesenheitsbericht";
                default:
                    return "Presence report";
            }
        }

        /// <summary>
        /// Returns the tickerbox report title.
        /// </summary>
        public static string TickerBoxReportTitle(string lang)
        {
            // Also used without change by PdfTickerBoxReportName, so changing this text changes
            // that file name.
            switch (lang)
            {
                case "nl":
                    return "TickerboxRapport";
                case "fr":
                    return "Rapport de tickerbox";
                case "de":
                    return "Tickerboxbericht";
                default:
                    return "Tickerbox report";
            }
        }

        /// <summary>
        /// Returns the occupancy report subtitle with formatted date.
        /// </summary>
        public static string OccupancyReportSubTitle(string lang, string dateFormat)
        {
            // Returns a composite format string, not finished text: dateFormat is spliced inside
            // the {0:...} item, and the caller must pass the result to string.Format with the
            // date. For example, dateFormat "dd-MM-yyyy" gives "Vehicles present at:
            // {0:dd-MM-yyyy}". A brace in dateFormat would break that later format call.
            switch (lang)
            {
                case "nl":
                    return "Aanwezige voertuigen op: {0:" + dateFormat + "}";
                case "fr":
                    return "Véhicules présents à: {0:" + dateFormat + "}";
                case "de":
                    return "Fahrzeuge anwesend auf: {0:" + dateFormat + "}";
                default:
                    return "Vehicles present at: {0:" + dateFormat + "}";
            }
        }

        /// <summary>
        /// Returns the duration report title.
        /// </summary>
        public static string DurationReportTitle(string lang)
        {
            switch (lang)
            {
                case "nl":
                    return "Verblijfsduur rapport";
                case "fr":
                    return "Rapport sur la durée du séjour";
                case "de":
                    return "Bericht zur Aufenthaltsdauer";
                default:
                    return "Duration of stay report";
            }
        }

        /// <summary>
        /// Returns the CSV user events report title.
        /// </summary>
        public static string CsvUserEventsReportTitle(string lang)
        {
            switch (lang)
            {
                case "nl":
                    return "Gebruiker gebeurtenissen rapport";
                case "fr":
                    return "Rapport evénements des utilisateurs";
                case "de":
                    return "Bericht benutzerereignisse";
                default:
                    return "User events report";
            }
        }

        /// <summary>
        /// Returns the duration report subtitle with formatted dates.
        /// </summary>
        public static string DurationReportSubTitle(string lang, string dateFormat)
        {
            // Same approach as OccupancyReportSubTitle, but with two items, {0} for the start and
            // {1} for the end, both using dateFormat. The caller must supply both dates in that
            // order to string.Format.
            switch (lang)
            {
                case "nl":
                    return "Verblijfsduur gemeten tussen: {0:" + dateFormat + "} en {1:" + dateFormat + "}";
                case "fr":
                    return "Durée du séjour mesurée entre: {0:" + dateFormat + "} et {1:" + dateFormat + "}";
                case "de":
                    return "Aufenthaltsdauer gemessen zwischen: {0:" + dateFormat + "} und {1:" + dateFormat + "}";
                default:
                    return "Duration of stay measured between: {0:" + dateFormat + "} and {1:" + dateFormat + "}";
            }
        }

        /// <summary>
        /// Returns the CSV occupancy report name (without extension).
        /// </summary>
        public static string CsvOccupancyReportName(string lang)
        {
            // Returns the title alone; the caller has to add any file extension.
            return OccupancyReportTitle(lang);
        }

        /// <summary>
        /// Returns the PDF tickerbox report name (without extension).
        /// </summary>
        public static string PdfTickerBoxReportName(string lang)
        {
            // Returns the tickerbox title alone, with no extension, so the caller adds ".pdf" or
            // another ending.
            return TickerBoxReportTitle(lang);
        }

        /// <summary>
        /// Returns the CSV user events report name.
        /// </summary>
        public static string CsvUserEventsReport(string lang)
        {
            // Adds ".csv" to the title. For example "de" gives "Bericht benutzerereignisse.csv";
            // the spaces in the title stay in the file name.
            return CsvUserEventsReportTitle(lang) + ".csv";
        }

        /// <summary>
        /// Returns the CSV duration report name.
        /// </summary>
        public static string CsvDurationReportName(string lang)
        {
            // For example "fr" gives "Rapport sur la durée du séjour.csv"; any character the title
            // holds, accents included, goes into the name.
            return DurationReportTitle(lang) + ".csv";
        }

        /// <summary>
        /// Returns the PDF occupancy report name.
        /// </summary>
        public static string PdfOccupancyReportName(string lang)
        {
            // The PDF counterpart of CsvOccupancyReportName, but with the ".pdf" extension added.
            return OccupancyReportTitle(lang) + ".pdf";
        }

        /// <summary>
        /// Returns the PDF duration report name.
        /// </summary>
        public static string PdfDurationReportName(string lang)
        {
            // Shares DurationReportTitle with CsvDurationReportName, so the CSV and PDF files of
            // one language differ only in their extension.
            return DurationReportTitle(lang) + ".pdf";
        }

        /// <summary>
        /// Converts a JavaScript date format string to a C# DateTime format string.
        /// Replaces Y with y and D with d, and appends time format if not present.
        /// </summary>
        private static string JavaScriptDateFormatToCSharpDateFormat(string javaScriptFormat)
        {
            string format = javaScriptFormat;
            if (!format.ToUpper().Contains("HH"))
            {
                format += " HH:mm";
            }
            return format.Replace("Y", "y").Replace("D", "d");
        }
    }
}
