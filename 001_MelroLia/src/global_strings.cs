/*
 * Exposes read-only internal static string properties. Every getter follows one pattern: call
 * dje_zNC8FXDPG8SMQFDZ_ejd(), turn the property's own integer literal into a key through
 * dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd, then return the result of
 * GetString on that key with dje_zVXSZNXNT7YBFN3A_ejd as the second argument. No property caches
 * anything or keeps state of its own. The only things they share are those two members, and both
 * are read again on each access. Because the class is partial, other declarations of
 * SharedGlobalStrings can add members alongside these.
 */
namespace MelroLia {
    public partial class SharedGlobalStrings {
        
        /// <summary>
        /// C# evaluates the getter's expression left to right. dje_zNC8FXDPG8SMQFDZ_ejd() runs
        /// first, then dje_zUDCQ73NU_ejd(1760319798) builds the key, and dje_zVXSZNXNT7YBFN3A_ejd
        /// is read last. Only after all three does GetString run. Any side effect of the first call
        /// is therefore already done before the key is computed.
        /// </summary>
        internal static string InvalidLicenceData {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319798), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// The integer literal is the only thing that tells this getter apart from its neighbours.
        /// All the other tokens in the expression are the same in every property. Changing
        /// 1760319808 changes which key is asked for, while the property name plays no part in the
        /// call.
        /// </summary>
        internal static string NoValidLicenseDetected {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319808), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// Nothing is stored between reads. Reading InvalidUsername twice performs both calls
        /// twice. A caller that reads these properties inside a loop repeats the work on every
        /// pass, unless it copies the value into a local first.
        /// </summary>
        internal static string InvalidUsername {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319826), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// dje_zVXSZNXNT7YBFN3A_ejd is read at the moment of each access, not captured when the
        /// class is initialised. If its value changes between two reads of SuccessfulLoggedIn, the
        /// two reads pass different second arguments to GetString.
        /// </summary>
        internal static string SuccessfulLoggedIn {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319839), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// None of the getters has a try/catch. Any exception thrown by dje_zNC8FXDPG8SMQFDZ_ejd,
        /// dje_zUDCQ73NU_ejd or GetString therefore reaches whoever read the property, so failures
        /// surface at the point of use.
        /// </summary>
        internal static string LoginFailed {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319848), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// If dje_zNC8FXDPG8SMQFDZ_ejd() returns null, calling GetString on it throws
        /// NullReferenceException from this getter. The same holds for every other property in the
        /// class, because each one dereferences that result directly.
        /// </summary>
        internal static string InvalidLicenceKey {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319872), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// InvalidMail passes 1760319909, and SystemCanNotBeUnlocked passes 1760320909. The two
        /// literals differ in a single digit, so a one-character slip when editing either of them
        /// would quietly ask for the other key instead of failing.
        /// </summary>
        internal static string InvalidMail {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319909), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string FoundExistingLicenceDataUpdate {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319927), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string FoundExistingLicenceData {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319940), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string FoundCurrentLicenceKey {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319952), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// This getter runs the same three-step expression as the rest. A literal that is long or
        /// oddly placed needs no special handling, as long as it fits in an int, since
        /// dje_zUDCQ73NU_ejd is called with the plain value.
        /// </summary>
        internal static string GlobalParametersNotFoundManualInstallationIsRequired {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319982), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// The literals do not rise in the order the properties appear. AddUpdateJob passes
        /// 1760319500, while GlobalParametersNotFoundManualInstallationIsRequired just above it
        /// passes 1760319982. Position in the file says nothing about which integer a new or moved
        /// property should use.
        /// </summary>
        internal static string AddUpdateJob {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319500), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string NoDatabaseConnection {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319521), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string FailedToListStorageVendorsForAzureBlobStorage {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319540), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string InvalidOption {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319575), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// In all of these properties, no two getters pass the same integer. Copying a getter to
        /// add a new property and forgetting to change the literal would give two names that always
        /// return the same text.
        /// </summary>
        internal static string HelperParameterOptionEnabled {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319601), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string SkipLinkedServerSyncOptionEnabled {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319621), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string DisableBroadcastSyncOptionEnabled {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319654), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string RebuildIndexesOptionEnabled {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319672), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string UpdateStatisticOptionEnabled {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319697), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string DatabaseRecoveryModelSkipOptionEnabled {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319720), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// Here the sequence jumps again, to 1760320274 after 1760319720 in
        /// DatabaseRecoveryModelSkipOptionEnabled. Anyone checking a literal should compare it
        /// against every other getter, not just its neighbours.
        /// </summary>
        internal static string SqlServerAgentStartOptionEnabled {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320274), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string SqlUserSkipOptionEnabled {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320293), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string SmtpSkipOptionEnabled {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320320), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string SqlToolboxBlockPatternSkipOptionEnabled {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320348), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string NoValidNetworkSharesAvailable {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320372), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string ConnectionFailedToDatabaseOnServerRetrying {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320400), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string BundleInstallJavaScriptCodeInfrastructure {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320436), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// Renaming this long property has no effect on the text it returns, since only 1760320470
        /// feeds the lookup. It would, however, break every reference to the old name inside the
        /// assembly, because internal members are bound by exact name.
        /// </summary>
        internal static string DatabaseNotFoundOnServerPleaseEnsureThatThisIsAXPAdvancedDatabaseAndTheUserHasTheRequiredPermissions {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320470), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string ValidConnection {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320490), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string UpdateScript {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320510), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// YourProvidedMailAddressIsInvalid passes 1760320018. That is lower than the 1760320510
        /// used by UpdateScript just above, another point where file order and literal order part
        /// ways.
        /// </summary>
        internal static string YourProvidedMailAddressIsInvalid {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320018), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string YourProvidedLicenceKeyIsInvalid {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320035), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string SolidToolboxBlockPattern {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320056), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string TheVarDirectoryIsWrong {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320078), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string FileSecuritytemplatesIniWasNotFound {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320097), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string ValidLicenceKey {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320126), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string BackupPathFailedPleaseTestThatYouCanAccessPath {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320156), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string TryFollowingSuggestions {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320183), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// The name starts with a lower-case letter, unlike most properties here. Callers must use
        /// exactly this casing, because C# identifiers are case-sensitive and
        /// updateMainStreamEditionOnly is distinct from any UpdateMainStreamEditionOnly.
        /// </summary>
        internal static string updateMainStreamEditionOnly {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320220), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string TestToConduct {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320250), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string IpWhitelistOptionEnabled {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320782), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// Like every other member here, this one is internal and static. It can be read without an
        /// instance, but only from code in the same assembly, or from assemblies granted access
        /// through InternalsVisibleTo.
        /// </summary>
        internal static string BlkPlaceholder {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320797), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string EnablingAzureActiveDirectoryForThisDatabase {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320816), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string YourAzureSqlDatabase {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320846), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string PleaseClickHereToContinueAndYourDatabase {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320862), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string DatabaseParametersNotFound {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320885), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string SystemCanNotBeUnlocked {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320909), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// Each getter returns whatever GetString returns, unchanged. No trimming, formatting or
        /// null check happens here, so any placeholder or empty result reaches the caller exactly
        /// as produced.
        /// </summary>
        internal static string OneSuspendedLiveToLivePositionWasFound {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320943), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// Another lower-case name, so the same exact-casing rule applies to references. The
        /// literal 1760320958 sits between the values used by the properties on either side.
        /// </summary>
        internal static string ddsDoesNotFindFileWithNewerOrUnidenticalTimestampDdsFile {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320958), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string IUnderstandTheRisk {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320976), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string BackupSelectedForDatabase {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760321003), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string InstallationFileTransferVerificationVariableSetAndStart {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760321021), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// The sequence drops back here. DecompressingExtractingFileAxpAdvance passes 1760320532
        /// after InstallationFileTransferVerificationVariableSetAndStart passed 1760321021, so the
        /// literals in this block resume from an earlier range.
        /// </summary>
        internal static string DecompressingExtractingFileAxpAdvance {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320532), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string FileRetrievedFrom {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320558), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string BlobContainer {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320579), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// updatePageLayout is the third lower-case property. Its literal 1760320602 lies inside
        /// the range used by the surrounding block of getters.
        /// </summary>
        internal static string updatePageLayout {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320602), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string FileSecuritySetvariablesIniWasNotFoundOnTheServer {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320626), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string DatabaseServerNotFoundNotConnectingIn10Minutes {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320655), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string ANewLicenceKeyIsRequiredInAxsecurity {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320677), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string NoDatabaseFoundOnServerForUser {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320719), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string Updating {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320752), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string NonselectionbehaviorincludeMultiselectTopLevel {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760320764), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// ExcludeTable0FromUpdateAsItWasFoundInUserSchemaSchemaName passes 1760321318, the first
        /// of a final run of higher literals. Whether the returned text contains anything to be
        /// filled in is decided by GetString, not by this getter.
        /// </summary>
        internal static string ExcludeTable0FromUpdateAsItWasFoundInUserSchemaSchemaName {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760321318), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string Successful {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760321344), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string LinepositionValues {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760321358), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string ErrorExecuting {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760321373), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string YouCanOnlyPerformMigrationsForLocalDevelopment {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760321391), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// Short getters such as Ready and Close cost the same as the long ones. Each read still
        /// performs the call to dje_zNC8FXDPG8SMQFDZ_ejd, the key conversion and the GetString
        /// lookup.
        /// </summary>
        internal static string Ready {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760321428), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        internal static string Close {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760321446), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// The literal 1760321455 is passed exactly like the others. This property's name being far
        /// longer than its neighbours changes nothing about how the key is built or looked up.
        /// </summary>
        internal static string TheDatabaseYouWantToTestIsNotTheSameAsTheTargetDatabaseMasterIsTarget {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760321455), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
        
        /// <summary>
        /// PleaseChooseFromList passes 1760321513, the largest literal in the class. The smallest
        /// is AddUpdateJob's 1760319500, so every key integer used here lies between those two
        /// values.
        /// </summary>
        internal static string PleaseChooseFromList {
            get {
                return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760321513), dje_zVXSZNXNT7YBFN3A_ejd);
            }
        }
    }
}
