/*
 * Keeps the app's login, team, voice, file-browser, PIN and shredding settings in Android's
 * default SharedPreferences and exposes each one as a static property. Every member is static:
 * setting context first binds the preferences store and a single shared editor, and every later
 * get or set depends on both. String properties keep a cached copy that is loaded on first read,
 * and a null assignment removes the key. Boolean properties re-read the store on every get.
 * ClearAllSharedPrefData wipes the store and resets every cache field, so the next read falls back
 * to stored defaults.
 */
using System;
using Android.Content;
using Android.Preferences;
using Newtonsoft.Json;
using System.Collections.Generic;
using Android.Util;
using RALMERIO.TelephonyEx.Voip.IAX;

namespace TorbeNix.Droid
{
    /// <summary>
    /// Holds no per-instance state. Every property reads or writes the same static store, so one
    /// instance or the type name gives the same results.
    /// </summary>
    public class OldSharedPrefs
    {
        /// <summary>
        /// Default SharedPreferences for the Context last passed to the context setter. It stays
        /// null until then, so any property access before that throws a NullReferenceException.
        /// </summary>
        static ISharedPreferences sp;
        /// <summary>
        /// The single editor used for every write. Each setter stages one change on it and commits
        /// straight away, so no change waits on a later call.
        /// </summary>
        static ISharedPreferencesEditor spEditor;

        /// <summary>
        /// Cache fields for the boolean settings. Their getters overwrite them from the store on
        /// each read, so they never hide a stored value.
        /// </summary>
        static bool _sharesGenerated;
        /// <summary>
        /// Cache fields for the string settings. Null means "not loaded yet": the matching getter
        /// reads the store only while its field is null.
        /// </summary>
        static string _username;
        static string _password;
        static string _domain;
        static string _displayName;
        static string _myProfilepath;

        static bool _isPinEnabled;
        static string _pin;

        static bool _isCallHistoryUpdate;
        static bool _isChatHistoryUpdate;
        static string _deviceCurrentPath;
        static string _enboxCurrentPath;

        static string _sharekey;
        static string _selectedDrive;
        static bool _shreddedEnabled;
        static bool _retainFilesEnabled;
        /// <summary>
        /// Public and writable from outside. Assigning it directly skips the ShreddedTime setter
        /// and persists nothing. Zero doubles as the "not loaded" marker used by the ShreddedTime
        /// getter.
        /// </summary>
        public static int _shreddedTime = 0;

        static string _gcmregisterId;

        static string _teamToken;
        static string _userToken;
        static string _voiceDomain;

        static string _teamurl;
        static string _deviceName;
        static string _voiceuserName;
        static string _teamdomain;
        static string _userStatus;

        static string _version;

        /// <summary>
        /// Does nothing, because all members are static.
        /// </summary>
        public OldSharedPrefs()
        {
        }

        /// <summary>
        /// Must run before any other member is used. Calling it again with another Context rebinds
        /// sp and spEditor but keeps whatever the cache fields already hold.
        /// </summary>
        public static Context context
        {
            set
            {
                sp = PreferenceManager.GetDefaultSharedPreferences(value);
                // The editor is taken once here and reused for the life of the process, or until
                // the next context assignment.
                spEditor = sp.Edit();
            }
        }

        /// <summary>
        /// Lazily loaded path with a default that is persisted. On a first read with no stored
        /// value, the default goes through the setter, so it is written to the store and cached.
        /// </summary>
        public static string DeviceCurrentPath
        {
            get
            {
                if (_deviceCurrentPath == null)
                {
                    _deviceCurrentPath = sp.GetString("DeviceCurrentPath", null);
                    if (_deviceCurrentPath == null)
                    {
                        // If DefaultInitialDirectory is null, the setter's null branch removes the
                        // key instead, and the getter then returns null.
                        DeviceCurrentPath = DeviceFileManager.DefaultInitialDirectory;
                    }
                }

                return _deviceCurrentPath;
            }
            set
            {
                // Null means "forget this setting": the key is deleted and the cache is reset, so
                // the next get reloads from the store or applies the default again.
                if (value == null)
                {
                    spEditor.Remove("DeviceCurrentPath");
                    spEditor.Commit();
                    _deviceCurrentPath = null;
                }
                else
                {
                    // Writes only when the value differs from the cached copy. A value set through
                    // this property a second time therefore costs no disk commit.
                    if (_deviceCurrentPath != value)
                    {
                        _deviceCurrentPath = value;
                        spEditor.PutString("DeviceCurrentPath", value);
                        spEditor.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Same load-then-default pattern as DeviceCurrentPath, but the default is built from the
        /// stored user name.
        /// </summary>
        public static string EnboxCurrentPath
        {
            get
            {
                if (_enboxCurrentPath == null)
                {
                    _enboxCurrentPath = sp.GetString("EnboxCurrentPath", null);
                    if (_enboxCurrentPath == null)
                    {
                        // For UserName "user1" this stores "user1/". If UserName is null,
                        // concatenating with null gives just "/", and that is what gets stored.
                        EnboxCurrentPath = UserName + "/";
                    }
                }

                return _enboxCurrentPath;
            }
            set
            {
                if (value == null)
                {
                    spEditor.Remove("EnboxCurrentPath");
                    spEditor.Commit();
                    _enboxCurrentPath = null;
                }
                else
                {
                    if (_enboxCurrentPath != value)
                    {
                        _enboxCurrentPath = value;
                        spEditor.PutString("EnboxCurrentPath", value);
                        spEditor.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Clear stages removal of every key in the default preferences file, including Codec and
        /// any key other code put there. Commit then applies it.
        /// </summary>
        public static void ClearAllSharedPrefData()
        {
            spEditor.Clear();
            spEditor.Commit();
            // The caches have to be reset as well. Otherwise the string getters, which only reload
            // while their field is null, would keep returning the values from before the clear.
            _domain = null;
            _username = null;
            _password = null;
            _displayName = _myProfilepath = _pin = _deviceCurrentPath = _enboxCurrentPath = _sharekey = _selectedDrive = null;
            _gcmregisterId = _teamToken = _userToken = _voiceDomain = _teamurl = _deviceName = _voiceuserName = _teamdomain = _userStatus = _version = null;
            // Resetting the boolean fields is only for consistency, since their getters re-read
            // the store on every access anyway.
            _sharesGenerated = _isPinEnabled = _isCallHistoryUpdate = _isChatHistoryUpdate = _shreddedEnabled = _retainFilesEnabled = false;
            // Puts ShreddedTime back into its "not loaded" state.
            _shreddedTime = 0;
        }

        /// <summary>
        /// Boolean pattern: the getter always reads the store, defaulting to false when the key is
        /// absent, and refreshes the cache field as a side effect.
        /// </summary>
        public static bool SharesGenerated
        {
            get
            {
                _sharesGenerated = sp.GetBoolean("SharesGenerated", false);
                return _sharesGenerated;
            }
            set
            {
                // Compares against the stored value by calling the getter, not against the field.
                // For example, if the stored value is true, setting true writes nothing, and
                // setting false writes and commits.
                if (SharesGenerated != value)
                {
                    _sharesGenerated = value;
                    spEditor.PutBoolean("SharesGenerated", value);
                    spEditor.Commit();
                }
            }
        }

        /// <summary>
        /// Returns null when nothing is stored. EnboxCurrentPath builds its default path from this
        /// value.
        /// </summary>
        public static string UserName
        {
            get
            {
                // Reads the store only while the cache is null, so a value another writer puts
                // into the store later is not seen until the cache is reset.
                if (_username == null) {
                    _username = sp.GetString ("UserName", null);
                }

                return _username;
            }
            set
            {
                if (value == null)
                {
                    spEditor.Remove("UserName");
                    spEditor.Commit();
                    _username = null;
                }
                else {
                    // Compared against the cache only. If the cache was never loaded, a value
                    // equal to the stored one is still written once, which leaves the stored data
                    // unchanged.
                    if (_username != value) 
                    {
                        _username = value;
                        spEditor.PutString ("UserName", value);
                        spEditor.Commit ();
                    }
                }
            }
        }

        /// <summary>
        /// Same lazy string pattern as UserName, under key "Domain": null when nothing is stored,
        /// and a null assignment removes the key.
        /// </summary>
        public static string Domain {
            get {
                if (_domain== null) {
                    _domain = sp.GetString ("Domain",null);
                }

                return _domain;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("Domain");
                    spEditor.Commit();
                    _domain = null;
                }
                else {
                    if (_domain != value) 
                    {
                        _domain = value;
                        spEditor.PutString ("Domain", value);
                        spEditor.Commit ();
                    }
                }
            }
        }


        /// <summary>
        /// Same lazy string pattern, stored under key "VoiceDomain".
        /// </summary>
        public static string VoiceDomain {
            get {
                if (_voiceDomain== null) {
                    _voiceDomain = sp.GetString ("VoiceDomain",null);
                }

                return _voiceDomain;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("VoiceDomain");
                    spEditor.Commit();
                    _voiceDomain = null;
                }
                else {
                    if (_voiceDomain != value) 
                    {
                        _voiceDomain = value;
                        spEditor.PutString ("VoiceDomain", value);
                        spEditor.Commit ();
                    }
                }
            }
        }



        /// <summary>
        /// Same lazy string pattern, stored under key "TeamUrl".
        /// </summary>
        public static string TeamUrl {
            get {
                if (_teamurl== null) {
                    _teamurl = sp.GetString ("TeamUrl",null);
                }

                return _teamurl;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("TeamUrl");
                    spEditor.Commit();
                    _teamurl = null;
                }
                else 
                {
                    if (_teamurl != value) 
                    {
                        _teamurl = value;
                        spEditor.PutString ("TeamUrl", value);
                        spEditor.Commit ();
                    }
                }
            }
        }

        /// <summary>
        /// Same lazy string pattern, stored under key "TeamDomain".
        /// </summary>
        public static string TeamDomain {
            get {
                if (_teamdomain== null) {
                    _teamdomain = sp.GetString ("TeamDomain",null);
                }

                return _teamdomain;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("TeamDomain");
                    spEditor.Commit();
                    _teamdomain = null;
                }
                else {
                    if (_teamdomain != value) 
                    {
                        _teamdomain = value;
                        spEditor.PutString ("TeamDomain", value);
                        spEditor.Commit ();
                    }
                }
            }
        }

        /// <summary>
        /// Same lazy string pattern, stored under key "DeviceName".
        /// </summary>
        public static string DeviceName {
            get {
                if (_deviceName== null) {
                    _deviceName = sp.GetString ("DeviceName",null);
                }

                return _deviceName;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("DeviceName");
                    spEditor.Commit();
                    _deviceName = null;
                }
                else {
                    if (_deviceName != value) 
                    {
                        _deviceName = value;
                        spEditor.PutString ("DeviceName", value);
                        spEditor.Commit ();
                    }
                }
            }
        }

        /// <summary>
        /// Same lazy string pattern, stored under key "VoiceUserName".
        /// </summary>
        public static string VoiceUserName { 
            get {
                if (_voiceuserName== null) {
                    _voiceuserName = sp.GetString ("VoiceUserName",null);
                }

                return _voiceuserName;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("VoiceUserName");
                    spEditor.Commit();
                    _voiceuserName = null;
                }
                else {
                    if (_voiceuserName != value) 
                    {
                        _voiceuserName = value;
                        spEditor.PutString ("VoiceUserName", value);
                        spEditor.Commit ();
                    }
                }
            }
        }

        /// <summary>
        /// Same lazy string pattern, stored under key "Password". The value is passed to PutString
        /// exactly as given.
        /// </summary>
        public static string Password { 
            get {
                if (_password== null) {
                    _password = sp.GetString ("Password",null);
                }

                return _password;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("Password");
                    spEditor.Commit();
                    _password = null;
                }
                else {
                    if (_password != value) 
                    {
                        _password = value;
                        spEditor.PutString ("Password", value);
                        spEditor.Commit ();
                    }
                }
            }
        }

        /// <summary>
        /// Unlike most string settings, this defaults to string.Empty, so a first read with no
        /// stored value returns a non-null string and caches it.
        /// </summary>
        public static string DisplayName { 
            get {
                if (_displayName == null) {
                    // Once the empty default is cached, the field is no longer null, so later
                    // reads skip the store until a set, a null assignment or
                    // ClearAllSharedPrefData.
                    _displayName = sp.GetString ("DisplayName",string.Empty);
                }

                return _displayName;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("DisplayName");
                    spEditor.Commit();
                    _displayName = null;
                }
                else {
                    if (_displayName != value) 
                    {
                        _displayName = value;
                        spEditor.PutString ("DisplayName", value);
                        spEditor.Commit ();
                    }
                }
            }
        }

        public static string MyProfilePath { 
            get {
                if (_myProfilepath == null) {
                    _myProfilepath = sp.GetString ("MyProfilePath",null);
                }

                return _myProfilepath;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("MyProfilePath");
                    spEditor.Commit();
                    _myProfilepath = null;
                }
                else {
                    if (_myProfilepath != value) 
                    {
                        _myProfilepath = value;
                        spEditor.PutString ("MyProfilePath", value);
                        spEditor.Commit ();
                    }
                }
            }
        }

        /// <summary>
        /// Backed by key "PinEnabled", not the property name. Any other code reading the store
        /// directly must use that key.
        /// </summary>
        public static bool IsPinEnabled { 
            get {
                _isPinEnabled = sp.GetBoolean ("PinEnabled", false);
                return _isPinEnabled;
            }
            set {
                if (IsPinEnabled != value) {
                    _isPinEnabled = value;
                    spEditor.PutBoolean ("PinEnabled", value);
                    spEditor.Commit ();
                }
            }
        }

        /// <summary>
        /// Defaults to string.Empty like DisplayName. Assigning null removes the key, and the next
        /// read then caches the empty default again.
        /// </summary>
        public static string AppPin { 
            get {
                if (_pin == null) {
                    _pin = sp.GetString ("AppPin", string.Empty);
                }

                return _pin;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("AppPin");
                    spEditor.Commit();
                    _pin = null;
                }
                else {
                    if (_pin != value) 
                    {
                        _pin = value;
                        spEditor.PutString ("AppPin", value);
                        spEditor.Commit ();
                    }
                }
            }
        }

        /// <summary>
        /// The property name and its key share the same spelling, so renaming either one would make
        /// already stored values unreachable.
        /// </summary>
        public static bool IsCallHistoryUpated { 
            get {
                _isCallHistoryUpdate = sp.GetBoolean ("IsCallHistoryUpated", false);
                return _isCallHistoryUpdate;
            }
            set {
                if (IsCallHistoryUpated != value) {
                    _isCallHistoryUpdate = value;
                    spEditor.PutBoolean ("IsCallHistoryUpated", value);
                    spEditor.Commit ();
                }
            }
        }

        /// <summary>
        /// Same always-read boolean pattern, under key "IsChatHistoryUpated" and defaulting to
        /// false.
        /// </summary>
        public static bool IsChatHistoryUpated { 
            get {
                _isChatHistoryUpdate = sp.GetBoolean ("IsChatHistoryUpated", false);
                return _isChatHistoryUpdate;
            }
            set {
                if (IsChatHistoryUpated != value) {
                    _isChatHistoryUpdate = value;
                    spEditor.PutBoolean ("IsChatHistoryUpated", value);
                    spEditor.Commit ();
                }
            }
        }

        /// <summary>
        /// Falls back to "device" when nothing is stored and persists that fallback through the
        /// setter, in the same way as DeviceCurrentPath.
        /// </summary>
        public static string SelectedDrive { 
            get {
                if (_selectedDrive == null) {
                    _selectedDrive = sp.GetString ("SelectedDrive", null);
                    if (_selectedDrive == null) {
                        SelectedDrive = "device";
                    }
                }

                return _selectedDrive;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("SelectedDrive");
                    spEditor.Commit();
                    _selectedDrive = null;
                }
                else {
                    if (_selectedDrive != value) 
                    {
                        _selectedDrive = value;
                        spEditor.PutString ("SelectedDrive", value);
                        spEditor.Commit ();
                    }
                }
            }
        }

        /// <summary>
        /// Same lazy string pattern under key "ShareKey", returning null when nothing is stored.
        /// </summary>
        public static string ShareKey { 
            get {
                if (_sharekey == null) {
                    _sharekey = sp.GetString ("ShareKey", null);
                }

                return _sharekey;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("ShareKey");
                    spEditor.Commit();
                    _sharekey = null;
                }
                else {
                    if (_sharekey != value) 
                    {
                        _sharekey = value;
                        spEditor.PutString ("ShareKey", value);
                        spEditor.Commit ();
                    }
                }
            }
        }

        /// <summary>
        /// Same always-read boolean pattern under key "ShreddedEnabled", defaulting to false.
        /// </summary>
        public static bool ShreddedEnabled {
            get {
                _shreddedEnabled = sp.GetBoolean ("ShreddedEnabled", false);
                return _shreddedEnabled;
            }
            set {
                if (ShreddedEnabled != value) {
                    _shreddedEnabled = value;
                    spEditor.PutBoolean ("ShreddedEnabled", value);
                    spEditor.Commit ();
                }
            }
        }

        /// <summary>
        /// Same always-read boolean pattern under key "RetainFilesEnabled", defaulting to false.
        /// </summary>
        public static bool RetainFilesEnabled {
            get {
                _retainFilesEnabled = sp.GetBoolean ("RetainFilesEnabled", false);
                return _retainFilesEnabled;
            }
            set {
                if (RetainFilesEnabled != value) {
                    _retainFilesEnabled = value;
                    spEditor.PutBoolean ("RetainFilesEnabled", value);
                    spEditor.Commit ();
                }
            }
        }

        /// <summary>
        /// An int setting where 0 serves both as the default and as the "not loaded" marker.
        /// </summary>
        public static int ShreddedTime { 
            get {
                // Because 0 means "not loaded", a stored value of 0 is re-read from the store on
                // every access, while any non-zero value is read once and then served from the
                // cache.
                if (_shreddedTime == 0) {
                    _shreddedTime = sp.GetInt ("ShreddedTime", 0);
                }
                    
                return _shreddedTime;
            }
            set {
                // Compares through the getter, which loads the cache first. For example, with 30
                // stored, setting 30 writes nothing and setting 0 writes and commits 0.
                if (ShreddedTime != value) {
                    _shreddedTime = value;
                    spEditor.PutInt ("ShreddedTime", value);
                    spEditor.Commit ();
                }
            }
        }

        //GCM Relatedcode

        public static string GCMRegisterationId { 
            // Same lazy string pattern under key "GCMRegisterationId", which is the spelling any
            // reader of the store has to use.
            get {
                if (_gcmregisterId == null) {
                    _gcmregisterId = sp.GetString ("GCMRegisterationId", null);
                }

                return _gcmregisterId;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("GCMRegisterationId");
                    spEditor.Commit();
                    _gcmregisterId = null;
                }
                else {
                    if (_gcmregisterId != value) 
                    {
                        _gcmregisterId = value;
                        spEditor.PutString ("GCMRegisterationId", value);
                        spEditor.Commit ();
                    }
                }
            }
        }

        /// <summary>
        /// Same lazy string pattern under key "TeamToken".
        /// </summary>
        public static string TeamToken { 
            get {
                if (_teamToken == null) {
                    _teamToken = sp.GetString ("TeamToken", null);
                }

                return _teamToken;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("TeamToken");
                    spEditor.Commit();
                    _teamToken = null;
                }
                else {
                    if (_teamToken != value) 
                    {
                        _teamToken = value;
                        spEditor.PutString ("TeamToken", value);
                        spEditor.Commit ();
                    }
                }
            }
        }

        /// <summary>
        /// Same lazy string pattern under key "UserToken".
        /// </summary>
        public static string UserToken { 
            get {
                if (_userToken == null) {
                    _userToken = sp.GetString ("UserToken", null);
                }

                return _userToken;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("UserToken");
                    spEditor.Commit();
                    _userToken = null;
                }
                else {
                    if (_userToken != value) 
                    {
                        _userToken = value;
                        spEditor.PutString ("UserToken", value);
                        spEditor.Commit ();
                    }
                }
            }
        }

        /// <summary>
        /// Has no cache field and no change check. Every get reads the store under key "Codec", and
        /// every set writes and commits, even when the value is unchanged.
        /// </summary>
        public static int CodecSelected { 
            get {
                // When no codec is stored, the integer value of the Opus entry of AudioFormat is
                // returned. It is not written back, so the key stays absent until a set.
                return sp.GetInt ("Codec", (int)AudioFormat.afIAXC_FORMAT_OPUS);
            }
            set {
                spEditor.PutInt ("Codec", value);
                spEditor.Commit ();
            }
        }

        /// <summary>
        /// Same lazy string pattern under key "UserStatus".
        /// </summary>
        public static string UserStatus {
            get {
                if (_userStatus == null) {
                    _userStatus = sp.GetString ("UserStatus", null);
                }

                return _userStatus;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("UserStatus");
                    spEditor.Commit();
                    _userStatus = null;
                }
                else {
                    if (_userStatus != value) 
                    {
                        _userStatus = value;
                        spEditor.PutString ("UserStatus", value);
                        spEditor.Commit ();
                    }
                }
            }           
        }

        /// <summary>
        /// Same lazy string pattern under key "Version": null when nothing is stored, and a null
        /// assignment deletes the key.
        /// </summary>
        public static string Version {
            get {
                if (_version == null) {
                    _version = sp.GetString ("Version", null);
                }

                return _version;
            }
            set {
                if (value == null)
                {
                    spEditor.Remove("Version");
                    spEditor.Commit();
                    _version = null;
                }
                else 
                {
                    if (_version != value) 
                    {
                        _version = value;
                        spEditor.PutString ("Version", value);
                        spEditor.Commit ();
                    }
                }
            }
        }
    }
}
