namespace LorvaTro.LocalDatabase {
    /// <summary>
    ///   En strongly typet ressourceklasse til opslag af lokaliserede strenge mv.
    /// </summary>
    // Denne klasse er genereret automatisk ud fra StronglyTypedResourceBuilder
    // af klassen StronglyTypedResourceBuilder via et værktøj som ResGen eller Visual Studio.
    // For at tilføje eller fjerne et medlem skal du redigere .ResX-filen og derefter genstarte ResGen
    // med switchen /str, eller genopbygge dit VS-projekt.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalDB {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalDB() {
        }
        
        /// <summary>
        ///   Returnerer den cachelagrede ResourceManager-forekomst, der bruges af denne klasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LorvaTro.LocalDatabase.LocalDB", typeof(LocalDB).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Tilsidesætter den aktuelle tråds CurrentUICulture-egenskab for alle
        ///   ressourceopslag ved hjælp af denne strongly typed ressourceklasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng der ligner  CREATE TABLE [Counters] (     [ParkingIdx] INTEGER NOT NULL,     [CollectionID] INTEGER NOT NULL,     [CounterValue] INTEGER NOT NULL,     [AllowInc] INTEGER NOT NULL,     [AllowDec] INTEGER NOT NULL,     [NegativeAllowed] INTEGER NOT NULL,     [Clearable] INTEGER NOT NULL,     [ResetDate] INTEGER NOT NULL);   CREATE INDEX [Counters_ParkingIdx_idx] ON [Counters] ([ParkingIdx]  ASC);  CREATE INDEX [Counters_CollectionID_idx] ON [Counters] ([CollectionID]  ASC);.
        /// </summary>
        internal static string LOCAL_DB_0001 {
            get {
                return ResourceManager.GetString("LOCAL_DB_0001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finder en lokaliseret streng svarende til CREATE TABLE [Permits] (
        ///     [PermitID] INTEGER NOT NULL,
        ///     [NPR] TEXT,
        ///     [HID] TEXT,
        ///     [IRIS] TEXT,
        ///     [LPR] TEXT,
        ///     [PIN] TEXT,
        ///     [ValidFrom] DATE,
        ///     [ValidTo] DATE,
        ///     [FirstsNo] TEXT,
        ///     [FirstsName] TEXT,
        ///     [FirstsDepartment] TEXT,
        ///     [FirstsEmployeeNo] TEXT,
        ///     [FirstsCivilRegNo] TEXT,
        ///     [FirstsPhone] TEXT,
        ///     [ParkingName] TEXT,
        ///     [AdditionalData] TEXT,
        ///     PRIMARY KEY ([PermitID]));.
        /// </summary>
        internal static string LOCAL_DB_0002 {
            get {
                return ResourceManager.GetString("LOCAL_DB_0002", resourceCulture);
            }
        }
    }
}
