/*
 * Holds the app's persisted settings as static properties over one Android SharedPreferences file
 * named "encpref", which the context setter opens and which must be set before any other access.
 * Most string properties cache their value in a static field and load it lazily on first get
 * through Util.DecryptSharedPref. On set they either remove the key when given null, or encrypt
 * and commit the value when it differs from the cache. Boolean and integer properties are stored
 * as encrypted strings too, and boolean getters re-read storage on every call. EnboxCurrentPath,
 * Version, DBVersion, Platform and the codec are stored unencrypted. ClearAllSharedPrefData wipes
 * the file and every backing field together.
 */
using System;
using Android.Content;
using Android.OS;
using RALMERIO.TelephonyEx.Voip.IAX;

namespace TorbeNix.Droid
{
    public class SharedPrefs
    {
        //Shared preference class created
        public static ISharedPreferences sp;
        /// <summary>
        /// One editor is created per context assignment and shared by every setter. Each setter
        /// commits immediately after its change, so edits are never batched, and Commit writes
        /// synchronously on the calling thread.
        /// </summary>
        static ISharedPreferencesEditor spEditor;



        /// <summary>
        /// Write-only property: assigning a Context opens the private "encpref" file and a fresh
        /// editor. Assigning it again replaces both but leaves the cached backing fields untouched,
        /// so values already loaded keep being served from memory.
        /// </summary>
        public static Context context { set {
                sp = value.GetSharedPreferences ("encpref", FileCreationMode.Private);
                spEditor = sp.Edit ();
            }
        }


        #region Local Storage
        /// <summary>
        /// Holds the decrypted path; null means it has not been loaded yet, or it was removed.
        /// </summary>
        private static string _deviceCurrentPath;
        public static string DeviceCurrentPath {
            get {
                // On the first get the stored value is decrypted. If nothing is stored, the
                // default directory is assigned through the setter, which caches it and also
                // persists it encrypted, so later runs read it back from storage.
                if (_deviceCurrentPath == null) {
                    _deviceCurrentPath = Util.DecryptSharedPref(sp.GetString ("DeviceCurrentPath",null));
                    if (_deviceCurrentPath == null) {
                        DeviceCurrentPath = DeviceFileManager.DefaultInitialDirectory;
                    }
                }
                return _deviceCurrentPath;
            }
            set {
                // Null removes the key and drops the cache, so the next get falls back to
                // DeviceFileManager.DefaultInitialDirectory again and stores that default.
                if (value == null) {
                    spEditor.Remove ("DeviceCurrentPath");
                    spEditor.Commit ();
                    _deviceCurrentPath = null;
                } else if (_deviceCurrentPath != value) {
                    _deviceCurrentPath = value;
                    spEditor.PutString ("DeviceCurrentPath",Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region EnBox
        private static string _enboxCurrentPath;
        public static string EnboxCurrentPath {
            get {
                if (_enboxCurrentPath == null) {
                    // Unlike most entries, this path is read and written as plain text, with no
                    // encryption step.
                    _enboxCurrentPath = sp.GetString ("EnboxCurrentPath", null);
                    if (_enboxCurrentPath == null) {
                        // With no stored value the default is the current UserName followed by a
                        // slash, so a UserName of "u1" gives "u1/". Because C# concatenation
                        // treats a null operand as an empty string, a null UserName yields just
                        // "/". The default is persisted through the setter.
                        EnboxCurrentPath = UserName + "/";
                    }
                }
                return _enboxCurrentPath;
            }
            set {
                if (value == null) {
                    spEditor.Remove ("EnboxCurrentPath");
                    spEditor.Commit ();
                    _enboxCurrentPath = null;
                } else if (_enboxCurrentPath != value) {
                    _enboxCurrentPath = value;
                    spEditor.PutString ("EnboxCurrentPath", value);
                    spEditor.Commit ();
                }

            }
        }
        #endregion
        /// <summary>
        /// Empties the whole preferences file in one commit, then resets every backing field.
        /// Without the resets, string getters whose cache is non-null would keep returning old
        /// values after the file is cleared.
        /// </summary>
        public static void ClearAllSharedPrefData()
        {
           
            spEditor.Clear ();
            spEditor.Commit ();
            _deviceCurrentPath = _enboxCurrentPath = _username = _domain = _voiceDomain = _voicePassword = _teamName = _teamdomain = _deviceName = _voiceuserName = null;
            _email = _password = _displayName = _myProfilepath = _pin = _selectedDrive = _sharekey = _gcmregisterId = _teamToken = _userToken = _groupToken = null;
            _userStatus = _mobilenumber = _selectedCountry = _countryCode = _serviceToken = _role = _firstName = _lastName = _version = _dbversion = _platform = null;
            // The boolean getters re-read storage on every call, so after the clear they report
            // whatever Util.DecryptBoolSharedPref returns for a missing key, whatever these fields
            // hold.
            _sharesGenerated = _isPinEnabled = _isCallHistoryUpdate = _isChatHistoryUpdate = _shreddedEnabled = _retainFilesEnabled = _isMobilenoValidated = _isMobileOtpValidated = false;
            // Zero is the not-loaded marker for the two int properties, so resetting them to 0
            // makes their next get read storage again.
            _shreddedTime = _requestFrom = 0;

        }
        #region SharesGenerated

        private static bool _sharesGenerated;
        public static bool SharesGenerated {

            get {
                // There is no caching here: each get decrypts the stored string again and
                // overwrites the field, so the field only mirrors the last read.
                _sharesGenerated = Util.DecryptBoolSharedPref (sp.GetString ("SharesGenerated",null));
                return _sharesGenerated;
            }
            set {
                // The comparison calls the getter, which reads storage, so a write happens only
                // when the persisted value differs. Setting true twice in a row commits once.
                if (SharesGenerated != value) {
                    _sharesGenerated = value;
                    spEditor.PutString ("SharesGenerated", Util.EncryptBoolSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }


        #endregion





        #region UserName

        private static string _username;
        public static string UserName {

            get {

                // On a null cache the value is read and decrypted. If the key is absent the cache
                // stays null, and the read repeats on every later get until a value is set.
                if (_username == null)
                    _username = Util.DecryptSharedPref(sp.GetString ("UserName", null));
                return _username;

            }
            set {
                // Null is the removal path for every string property here: the key is deleted and
                // committed, then the cache is cleared so the next get reads storage.
                if (value == null) {
                    spEditor.Remove ("UserName");
                    spEditor.Commit ();
                    _username = null;
                } else if (_username != value) {
                    _username = value;
                    spEditor.PutString ("UserName", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }

        #endregion

        #region Domain

        private static string _domain;
        public static string Domain {

            get {

                // Follows the same lazy, encrypted pattern as UserName under the key "Domain".
                // After the first successful read, later changes made to the file through sp
                // bypass this cache.
                if (_domain == null)
                    _domain = Util.DecryptSharedPref(sp.GetString ("Domain", null));
                return _domain;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("Domain");
                    spEditor.Commit ();
                    _domain = null;
                } else if (_domain != value) {
                    _domain = value;
                    spEditor.PutString ("Domain", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region VoiceDomain

        private static string _voiceDomain;
        public static string VoiceDomain {

            get {

                // The value is cached for the life of the process after it is first read, until it
                // is set to null or ClearAllSharedPrefData runs.
                if (_voiceDomain == null)
                    _voiceDomain = Util.DecryptSharedPref(sp.GetString ("VoiceDomain", null));
                return _voiceDomain;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("VoiceDomain");
                    spEditor.Commit ();
                    _voiceDomain = null;
                } else if (_voiceDomain != value) {
                    _voiceDomain = value;
                    spEditor.PutString ("VoiceDomain", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region VoicePassword

        private static string _voicePassword;
        public static string VoicePassword {

            get {

                // The decrypted password lives in a static field once it is loaded, and it stays
                // there after the first get until it is set to null or cleared.
                if (_voicePassword == null)
                    _voicePassword =Util.DecryptSharedPref(sp.GetString ("VoicePassword", null));
                return _voicePassword;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("VoicePassword");
                    spEditor.Commit ();
                    _voicePassword = null;
                } else if (_voicePassword != value) {
                    _voicePassword = value;
                    spEditor.PutString ("VoicePassword", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion
        #region TeamName

        private static string _teamName;
        public static string TeamName {

            get {

                // Same lazy load as the other encrypted strings: nothing is read from storage
                // until the first get.
                if (_teamName == null)
                    _teamName = Util.DecryptSharedPref(sp.GetString ("TeamName", null));
                return _teamName;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("TeamName");
                    spEditor.Commit ();
                    _teamName = null;
                } else if (_teamName != value) {
                    _teamName = value;
                    spEditor.PutString ("TeamName", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region TeamDomain

        private static string _teamdomain;
        public static string TeamDomain {

            get {

                // The key "TeamDomain" differs in case from its backing field name; only the key
                // string matters for storage.
                if (_teamdomain == null)
                    _teamdomain = Util.DecryptSharedPref(sp.GetString ("TeamDomain", null));
                return _teamdomain;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("TeamDomain");
                    spEditor.Commit ();
                    _teamdomain = null;
                } else if (_teamdomain != value) {
                    _teamdomain = value;
                    spEditor.PutString ("TeamDomain", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion
        #region DeviceName

        private static string _deviceName;
        public static string DeviceName {

            get {

                // The value is read once per process while it is non-null. Setting it updates both
                // the cache and the encrypted stored copy.
                if (_deviceName == null)
                    _deviceName = Util.DecryptSharedPref(sp.GetString ("DeviceName", null));
                return _deviceName;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("DeviceName");
                    spEditor.Commit ();
                    _deviceName = null;
                } else if (_deviceName != value) {
                    _deviceName = value;
                    spEditor.PutString ("DeviceName", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion
        #region VoiceUserName

        private static string _voiceuserName;
        public static string VoiceUserName {

            get {

                // The decrypted user name is cached after its first non-null read.
                if (_voiceuserName == null)
                    _voiceuserName = Util.DecryptSharedPref(sp.GetString ("VoiceUserName", null));

                return _voiceuserName;
            }
            set {
                if (value == null) {
                    spEditor.Remove ("VoiceUserName");
                    spEditor.Commit ();
                    _voiceuserName = null;
                } else if (_voiceuserName != value) {
                    _voiceuserName = value;
                    spEditor.PutString ("VoiceUserName", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion



        #region Email

        private static string _email;
        public static string Email {

            get {

                // Reads the encrypted "Email" key on the first get; a missing key keeps the cache
                // null.
                if (_email == null)
                    _email = Util.DecryptSharedPref(sp.GetString ("Email", null));

                return _email;
            }
            set {
                if (value == null) {
                    spEditor.Remove ("Email");
                    spEditor.Commit ();
                    _email = null;
                } else if (_email != value) {
                    _email = value;
                    spEditor.PutString ("Email", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
            }
        }
        }
        #endregion




        #region Password

        private static string _password;
        public static string Password {

            get {

                // Stored encrypted like the other credentials, and held decrypted in memory once
                // read.
                if (_password == null)
                    _password = Util.DecryptSharedPref(sp.GetString ("Password", null));
                return _password;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("Password");
                    spEditor.Commit ();
                    _password = null;
                } else if (_password != value) {
                    _password = value;
                    spEditor.PutString ("Password", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region DisplayName

        private static string _displayName;
        public static string DisplayName {

            get {

                if (_displayName == null)
                    _displayName = Util.DecryptSharedPref(sp.GetString ("DisplayName", string.Empty));

                return _displayName;
            }
            set {
                if (value == null) {
                    spEditor.Remove ("DisplayName");
                    spEditor.Commit ();
                    _displayName = null;
                } else if (_displayName != value) {
                    _displayName = value;
                    spEditor.PutString ("DisplayName", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region MyProfilePath

        private static string _myProfilepath;
        public static string MyProfilePath {

            get {

                // A lazily loaded, encrypted profile path; a null value removes the key.
                if (_myProfilepath == null)
                    _myProfilepath = Util.DecryptSharedPref(sp.GetString ("MyProfilePath", null));

                return _myProfilepath;
            }
            set {
                if (value == null) {
                    spEditor.Remove ("MyProfilePath");
                    spEditor.Commit ();
                    _myProfilepath = null;
                } else if (_myProfilepath != value) {
                    _myProfilepath = value;
                    spEditor.PutString ("MyProfilePath", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region  PinEnabled
        private static bool _isPinEnabled;
        public static bool IsPinEnabled {
            get {
                // The value is stored under the key "PinEnabled", not under the property name, so
                // code reading sp directly must use that key.
                _isPinEnabled = Util.DecryptBoolSharedPref( sp.GetString ("PinEnabled", null));
                return _isPinEnabled;
            }
            set {
                // The getter re-reads storage, so only a real change of the persisted flag causes
                // a commit.
                if (IsPinEnabled != value) {
                    _isPinEnabled = value;
                    spEditor.PutString ("PinEnabled", Util.EncryptBoolSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion
        #region AppPin 
        private static string _pin;
        public static string AppPin {
            get {
                if (_pin == null)
                    _pin = Util.DecryptSharedPref(sp.GetString ("AppPin", string.Empty));
              
                return _pin;
            }
            set {
                if (value == null) {
                    spEditor.Remove ("AppPin");
                    spEditor.Commit ();
                    _pin = null;
                } else if (_pin != value) {
                    _pin = value;
                    spEditor.PutString ("AppPin", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
         
            }
        }
        #endregion 
        #region IsCallHistoryUpdate
        private static bool _isCallHistoryUpdate;
        public static bool IsCallHistoryUpated {
            get {
                // The key string matches the property's spelling "IsCallHistoryUpated", and any
                // direct reader of sp must use that exact spelling.
                _isCallHistoryUpdate = Util.DecryptBoolSharedPref( sp.GetString ("IsCallHistoryUpated", null));
                return _isCallHistoryUpdate;
            }
            set {
                if (IsCallHistoryUpated != value) {
                    _isCallHistoryUpdate = value;
                    spEditor.PutString ("IsCallHistoryUpated", Util.EncryptBoolSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region IsChatHistoryUpdate
        private static bool _isChatHistoryUpdate;
        public static bool IsChatHistoryUpated {
            get {
                // Each get decrypts the stored flag again, so a change committed elsewhere through
                // sp is seen immediately.
                _isChatHistoryUpdate =Util.DecryptBoolSharedPref( sp.GetString ("IsChatHistoryUpated", null));
                return _isChatHistoryUpdate;
            }
            set {
                if (IsChatHistoryUpated != value) {
                    _isChatHistoryUpdate = value;
                    spEditor.PutString ("IsChatHistoryUpated", Util.EncryptBoolSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion 





        #region SelectedDrive

        private static string _selectedDrive;
        public static string SelectedDrive {

            get {

                if (_selectedDrive == null) {
                    _selectedDrive = Util.DecryptSharedPref(sp.GetString ("SelectedDrive", null));
                    // With nothing stored, "device" is persisted through the setter and returned,
                    // so a fresh install reads back "device" from then on.
                    if (_selectedDrive == null) {
                        SelectedDrive = "device";
                    }
                }
                return _selectedDrive;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("SelectedDrive");
                    spEditor.Commit ();
                    _selectedDrive = null;
                } else if (_selectedDrive != value) {
                    _selectedDrive = value;
                    spEditor.PutString ("SelectedDrive", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }

            }
        }
        #endregion

        #region ShareKey

        private static string _sharekey;
        public static string ShareKey {

            get {

                // The share key is decrypted once and then served from the static cache.
                if (_sharekey == null)
                    _sharekey = Util.DecryptSharedPref(sp.GetString ("ShareKey", null));
                return _sharekey;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("ShareKey");
                    spEditor.Commit ();
                    _sharekey = null;
                } else if (_sharekey != value) {
                    _sharekey = value;
                    spEditor.PutString ("ShareKey", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region ShreddedEnabled

        private static bool _shreddedEnabled;
        public static bool ShreddedEnabled {

            get {
                // The flag is re-read and decrypted on every get, with no caching.
                _shreddedEnabled = Util.DecryptBoolSharedPref( sp.GetString ("ShreddedEnabled", null));
                return _shreddedEnabled;

            }
            set {
                if (ShreddedEnabled != value) {
                    _shreddedEnabled = value;
                    spEditor.PutString ("ShreddedEnabled", Util.EncryptBoolSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region RetainFilesEnabled

        private static bool _retainFilesEnabled;
        public static bool RetainFilesEnabled {

            get {
                // Same uncached, encrypted boolean pattern as ShreddedEnabled, stored under
                // "RetainFilesEnabled".
                _retainFilesEnabled = Util.DecryptBoolSharedPref( sp.GetString ("RetainFilesEnabled", null));
                return _retainFilesEnabled;

            }
            set {
                if (RetainFilesEnabled != value) {
                    _retainFilesEnabled = value;
                    spEditor.PutString ("RetainFilesEnabled", Util.EncryptBoolSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion


        #region ShreddedTime

        /// <summary>
        /// This backing field is public, so code assigning it directly changes what the getter
        /// returns without touching storage.
        /// </summary>
        public static int _shreddedTime;
        public static int ShreddedTime {

            get {

                // Zero doubles as the not-loaded marker, so when the stored value decrypts to 0
                // the getter reads and decrypts storage again on every call.
                if (_shreddedTime == default(int))
                    _shreddedTime = Util.DecryptIntSharedPref(sp.GetString ("ShreddedTime", null));
                return _shreddedTime;
            }
            set {
                // The comparison goes through the getter. If the getter yields 5, setting 5 writes
                // nothing; any other value is encrypted with Util.EncryptIntSharedPref and
                // committed.
                if (ShreddedTime != value) {
                    _shreddedTime = value;
                    spEditor.PutString ("ShreddedTime", Util.EncryptIntSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region GcmRegisterationId

        private static string _gcmregisterId;
        public static string GCMRegisterationId {

            get {

                // Lazily decrypted from the key "GCMRegisterationId", spelled as in the property
                // name.
                if (_gcmregisterId == null)
                    _gcmregisterId = Util.DecryptSharedPref(sp.GetString ("GCMRegisterationId", null));
                return _gcmregisterId;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("GCMRegisterationId");
                    spEditor.Commit ();
                    _gcmregisterId = null;
                } else if (_gcmregisterId != value) {
                    _gcmregisterId = value;
                    spEditor.PutString ("GCMRegisterationId", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region TeamToken

        private static string _teamToken;
        public static string TeamToken {

            get {

                // The team token is decrypted on its first non-null read and cached afterwards.
                if (_teamToken == null)
                    _teamToken =Util.DecryptSharedPref (sp.GetString ("TeamToken", null));
                return _teamToken;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("TeamToken");
                    spEditor.Commit ();
                    _teamToken = null;
                } else if (_teamToken != value) {
                    _teamToken = value;
                    spEditor.PutString ("TeamToken", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region UserToken

        private static string _userToken;
        public static string UserToken {

            get {

                // This follows the same pattern as TeamToken, under the key "UserToken".
                if (_userToken == null)
                    _userToken = Util.DecryptSharedPref(sp.GetString ("UserToken", null));
                return _userToken;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("UserToken");
                    spEditor.Commit ();
                    _userToken = null;
                } else if (_userToken != value) {
                    _userToken = value;
                    spEditor.PutString ("UserToken", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region GroupToken

        private static string _groupToken;
        public static string GroupToken {

            get {

                // The group token is encrypted at rest and held in plain form in the static cache.
                if (_groupToken == null)
                    _groupToken =Util.DecryptSharedPref( sp.GetString ("GroupToken", null));
                return _groupToken;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("GroupToken");
                    spEditor.Commit ();
                    _groupToken = null;
                } else if (_groupToken != value) {
                    _groupToken = value;
                    spEditor.PutString ("GroupToken", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region CodecSelected

        public static int CodecSelected {

            get {
                // Stored as a plain int under "Codec" with no cache. An absent key yields the Opus
                // format constant cast to int.
                return sp.GetInt ("Codec", (int)AudioFormat.afIAXC_FORMAT_OPUS);
            }
            set {
                // Every set writes and commits, even when the value is unchanged, because there is
                // no comparison.
                spEditor.PutInt ("Codec", value);
                spEditor.Commit ();
            }

        }
        #endregion

        #region UserStatus

        private static string _userStatus;
        public static string UserStatus {

            get {

                // The status string is cached after its first non-null read.
                if (_userStatus == null)
                    _userStatus = Util.DecryptSharedPref(sp.GetString ("UserStatus", null));
                return _userStatus;
            }
            set {
                if (value == null) {
                    spEditor.Remove ("UserStatus");
                    spEditor.Commit ();
                    _userStatus = null;
                } else if (_userStatus != value) {
                    _userStatus = value;
                    spEditor.PutString ("UserStatus",Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region MobileNumber

        private static string _mobilenumber;
        public static string MobileNumber {

            get {

                // The mobile number is stored encrypted and held decrypted in memory after the
                // first read.
                if (_mobilenumber == null)
                    _mobilenumber =Util.DecryptSharedPref(sp.GetString ("MobileNumber", null));
                return _mobilenumber;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("MobileNumber");
                    spEditor.Commit ();
                    _mobilenumber = null;
                } else if (_mobilenumber != value) {
                    _mobilenumber = value;
                    spEditor.PutString ("MobileNumber", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region IsMobilenoValidated

        private static bool _isMobilenoValidated;
        public static bool IsMobilenoValidated {

            get {
                // The boolean is re-read from storage on every get, so the field is overwritten
                // each time.
                _isMobilenoValidated = Util.DecryptBoolSharedPref( sp.GetString ("IsMobilenoValidated", null));
                return _isMobilenoValidated;
            }
            set {
                if (IsMobilenoValidated != value) {
                    _isMobilenoValidated = value;
                    spEditor.PutString ("IsMobilenoValidated", Util.EncryptBoolSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region SelectedCountry

        private static string _selectedCountry;
        public static string SelectedCountry {

            get {

                // A lazily loaded, encrypted country selection; setting null removes it.
                if (_selectedCountry == null)
                    _selectedCountry =Util.DecryptSharedPref(sp.GetString ("SelectedCountry", null));
                return _selectedCountry;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("SelectedCountry");
                    spEditor.Commit ();
                    _selectedCountry = null;
                } else if (_selectedCountry != value) {
                    _selectedCountry = value;
                    spEditor.PutString ("SelectedCountry", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region CountryCode

        private static string _countryCode;
        public static string CountryCode {

            get {

                // The same encrypted string pattern, under the key "CountryCode".
                if (_countryCode == null)
                    _countryCode =  Util.DecryptSharedPref(sp.GetString ("CountryCode", null));
                return _countryCode;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("CountryCode");
                    spEditor.Commit ();
                    _countryCode = null;
                } else if (_countryCode != value) {
                    _countryCode = value;
                    spEditor.PutString ("CountryCode",Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region ServiceToken

        private static string _serviceToken;
        public static string ServiceToken {

            get {

                // The service token is decrypted once and then served from the cache until it is
                // set to null or cleared.
                if (_serviceToken == null)
                    _serviceToken = Util.DecryptSharedPref(sp.GetString ("ServiceToken", null));
                return _serviceToken;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("ServiceToken");
                    spEditor.Commit ();
                    _serviceToken = null;
                } else if (_serviceToken != value) {
                    _serviceToken = value;
                    spEditor.PutString ("ServiceToken", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region Role

        private static string _role;
        public static string Role {

            get {

                // The role is read lazily from the encrypted "Role" key.
                if (_role == null)
                    _role = Util.DecryptSharedPref(sp.GetString ("Role", null));
                return _role;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("Role");
                    spEditor.Commit ();
                    _role = null;
                } else if (_role != value) {
                    _role = value;
                    spEditor.PutString ("Role", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region RequestFrom

        private static int _requestFrom;
        public static int RequestFrom
        {

            get {
                // Like ShreddedTime, a stored 0 is indistinguishable from not loaded, so that case
                // is re-read on every get.
                if (_requestFrom == default(int))
                    _requestFrom =Util.DecryptIntSharedPref( sp.GetString ("RequestFrom",null));
                return _requestFrom;
            }
            set {
                if (RequestFrom != value) {
                    _requestFrom = value;
                    spEditor.PutString ("RequestFrom", Util.EncryptIntSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region IsMobileOtpValidated

        private static bool _isMobileOtpValidated;
        public static bool IsMobileOtpValidated {

            get {
                // The flag is decrypted on each call; setting it writes only when it differs from
                // the stored value.
                _isMobileOtpValidated = Util.DecryptBoolSharedPref( sp.GetString ("IsMobileOtpValidated", null));
                return _isMobileOtpValidated;

            }
            set {
                if (IsMobileOtpValidated != value) {
                    _isMobileOtpValidated = value;
                    spEditor.PutString ("IsMobileOtpValidated", Util.EncryptBoolSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region FirstName
        private static string _firstName;
        public static string FirstName {

            get {

                // The first name is cached after its first non-null decrypted read.
                if (_firstName == null)
                    _firstName =Util.DecryptSharedPref( sp.GetString ("FirstName", null));
                return _firstName;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("FirstName");
                    spEditor.Commit ();
                    _firstName = null;
                } else if (_firstName != value) {
                    _firstName = value;
                    spEditor.PutString ("FirstName", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region LastName
        private static string _lastName;
        public static string LastName {

            get {

                // The same pattern as FirstName, under the key "LastName".
                if (_lastName == null)
                    _lastName = Util.DecryptSharedPref(sp.GetString ("LastName", null));
                return _lastName;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("LastName");
                    spEditor.Commit ();
                    _lastName = null;
                } else if (_lastName != value) {
                    _lastName = value;
                    spEditor.PutString ("LastName", Util.EncryptSharedPref(value));
                    spEditor.Commit ();
                }
            }
        }
        #endregion


        #region Version

        private static string _version;
        public static string Version {

            get {

                // Stored and read as plain text, without encryption, unlike most other strings
                // here.
                if (_version == null)
                    _version = sp.GetString ("Version", null);
                return _version;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("Version");
                    spEditor.Commit ();
                    _version = null;
                } else if (_version != value) {
                    _version = value;
                    spEditor.PutString ("Version", value);
                    spEditor.Commit ();
                }
            }
        }
        #endregion

        #region DBVersion

        private static string _dbversion;
        public static string DBVersion {

            get {

                if (_dbversion == null)
                    _dbversion = sp.GetString ("DBVersion", "1.0");
                return _dbversion;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("DBVersion");
                    spEditor.Commit ();
                    _dbversion = null;
                } else if (_dbversion != value) {
                    _dbversion = value;
                    spEditor.PutString ("DBVersion", value);
                    spEditor.Commit ();
                }
            }
        }
        #endregion
        #region Platform

        private static string _platform;
        public static string Platform {

            get {

                // A plain-text value with a null fallback; the cache stays null until some value
                // is stored.
                if (_platform == null)
                    _platform = sp.GetString ("Platform", null);
                return _platform;

            }
            set {
                if (value == null) {
                    spEditor.Remove ("Platform");
                    spEditor.Commit ();
                    _platform = null;
                } else if (_platform != value) {
                    _platform = value;
                    spEditor.PutString ("Platform", value);
                    spEditor.Commit ();
                }
            }
        }
        #endregion
    }
}
