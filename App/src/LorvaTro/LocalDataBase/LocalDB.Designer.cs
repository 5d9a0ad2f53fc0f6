namespace LorvaTro.LocalDataBase {
    /// <summary>
    ///   En strongly typet ressourceklasse til opslag af lokaliserede strenge mv.
    /// </summary>
    // Denne klasse er genereret automatisk ud fra StronglyTypedResourceBuilder
    // af klassen StronglyTypedResourceBuilder via et værktøj som ResGen eller Visual Studio.
    // For at tilføje eller fjerne et medlem skal du redigere .ResX-filen og derefter genstarte ResGen
    // med switchen /str, eller genopbygge dit VS-projekt.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LorvaTro.LocalDataBase.LocalDB", typeof(LocalDB).Assembly);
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
        ///   Finder en lokaliseret streng der ligner CREATE TABLE [Counters] ([ParkingIdx] Int NOT NULL CollectionID Int NOT NULL CounterValue Int NOT NULL AllowInc Int NOT NULL AllowDec Int NOT NULL NegativeAllowed Int NOT NULL Clearable Int NOT NULL ResetDate Int NOT NULL) 
        ///
        ///CREATE INDEX [Counters_ParkingIdx_idx] ON [Counters] ([ParkingIdx]  ASC)
        ///CREATE INDEX [Counters_CollectionID_idx] ON [Counters] ([CollectionID]  ASC).
        /// </summary>
        internal static string LOCAL_DB_0001 {
            get {
                return ResourceManager.GetString("LOCAL_DB_0001", resourceCulture);
            }
        }

        /// <summary>
        ///   Finder en lokaliseret streng svarende til CREATE TABLE [Permits] (
        ///[PermitID] INTEGER NOT NULL,
        ///    [NPR] TEXT,
        ///    [HID] TEXT,
        ///    [IRIS] TEXT,
        ///    [LPR] TEXT,
        ///    [PIN] TEXT,
        ///    [Remarks] TEXT
        ///    [ValidFrom] DATE,
        ///    [ValidTo] DATE,
        ///    [First&apos;sNo] TEXT,
        ///    [First&apos;sName] TEXT
        ///    [First&apos;sDe...
        /// </summary>
        internal static string LOCAL_DB_0002 {
            get {
                return ResourceManager.GetString("LOCAL_DB_0002", resourceCulture);
            }
        }

        /// <summary>
        ///   Finder en lokaliseret streng svarende til CREATE TABLE [Counters] ([ParkingIdx] Int NOT NULL CollectionID Int NOT NULL CounterValue Int NOT NULL AllowInc Int NOT NULL AllowDec Int NOT NULL NegativeAllowed Int NOT NULL Clearable Int NOT NULL ResetDate Int NOT NULL);
        ///
        ///CREATE INDEX [Counters_ParkingIdx_idx] ON [Counters] ([ParkingIdx]  ASC)
        ///CREATE INDEX [Counters_CollectionID_idx] ON [Counters] ([CollectionID]  ASC);.
        /// </summary>
        internal static string LOCAL_DB_0003 {
            get {
                return ResourceManager.GetString("LOCAL_DB_0003", resourceCulture);
            }
        }

        /// <summary>
        ///   Finder en lokaliseret streng svarende til CREATE TABLE Permits(
        ///    PermitID BIGINT NOT NULL,
        ///    NPR NVARCHAR (32),
        ///    HID NVARCHAR (32),
        ///    IRIS NVARCHAR (32),
        ///    LPR NVARCHAR (16),
        ///    PIN NVARCHAR (16),
        ///    Remarks NVARCHAR (512)
        ///    PictureFilename NVARCHAR (256),
        ///    ValidFrom DATE,
        ///    ValidTo DATE,
        ///    FirstsNo NVARCHAR (16),
        ///    FirstsName NVARCHAR (64),
        ///    FirstsDepartment NVARCHAR (64),
        ///    FirstsRemarks NVARCHAR (512),
        ///    FirstsEmployeeNo NVARCHAR (1...
        /// </summary>
        internal static string LOCAL_DB_0004 {
            get {
                return ResourceManager.GetString("LOCAL_DB_0004", resourceCulture);
            }
        }
    }
}
