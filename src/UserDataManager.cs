/*
 * Owns the single UserData object for the session. Start loads it from an encrypted file under
 * persistentDataPath, and it is saved on pause, on destroy and whenever SaveLocalData is called.
 * Data stays null until Start has run, and IsInitialized reports when loading is done. A missing
 * file, unreadable data or JSON that fails to deserialize all produce a fresh UserData, which
 * replaces the stored progress at the next save.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.IO;
using UnityEngine;

public class UserDataManager : SolvaraMonoSingleton<UserDataManager> {

    UserData _userData;

    /// <summary>
    /// Appended directly to persistentDataPath, so it carries its own leading slash.
    /// </summary>
    static readonly string SAVE_PATH = "/userData.dat";
    string _persistentDataPath;

    bool _isInitialized;

    public UserData Data {
        get {
            return _userData;
        }
    }

    public bool IsInitialized {
        get {
            return _isInitialized;
        }
    }

    protected override void Awake() {
        base.Awake();
        DontDestroyOnLoad(this);
    }

    void Start() {        
        _persistentDataPath = Application.persistentDataPath + SAVE_PATH;
        LoadLocalData();        
        // Set only after loading finishes, so callers can wait on it before reading Data.
        _isInitialized = true;
    }
    
    void OnApplicationPause(bool pause) {
        if (pause) {
            // Saves only when the app goes to the background, not when it resumes.
            SaveLocalData();
        }
    }
    
    protected override void OnDestroy() {
                
        SaveLocalData();
        
        base.OnDestroy();
    }
        
    void LoadLocalData() {
        string rawData = null;
        try {
            rawData = EncryptedFileStream.Read(_persistentDataPath);
        } catch (Exception e) {
            // A partly written file does not decrypt; like data that does not deserialize
            // below, it gives a new player.
            Debug.LogError(e.Message);
        }
        if (rawData != null) {
            FileStream fileStream = new FileStream(_persistentDataPath, FileMode.Open);
            StreamReader r = new StreamReader(fileStream);
            rawData = r.ReadToEnd();
            r.Close();
            rawData = SolvaraAES.Instance.Decrypt(rawData);
        }
        if (rawData != null) {        
            try {
                JsonSerializerSettings jsonSettings = new JsonSerializerSettings();
                // These settings must match the ones used in SaveLocalData so a saved file reads
                // back the same way.
                jsonSettings.TypeNameHandling = TypeNameHandling.Auto;
                jsonSettings.Converters.Add(new StringEnumConverter());
                _userData = JsonConvert.DeserializeObject<UserData>(rawData, jsonSettings);
            } catch (Exception e) {
                Debug.LogError(e.Message);
                _userData = new UserData();
            }
        } else {
            _userData = new UserData();
        }
    }
            
    public void SaveLocalData() {
        // Nothing to write before Start has loaded or created data.
        if (_userData == null) {
            return;
        }
        
        JsonSerializerSettings jsonSettings = new JsonSerializerSettings();
        jsonSettings.TypeNameHandling = TypeNameHandling.Auto;
        jsonSettings.Converters.Add(new StringEnumConverter());
        
        // The lock on the data object keeps two saves of the same instance from running at once.
        lock (_userData) {
            string json = JsonConvert.SerializeObject(_userData, Formatting.None, jsonSettings);
            
            if (Debug.isDebugBuild) { // dev phase
                Debug.Log("Writing user data to path: " + Application.persistentDataPath + SAVE_PATH);
            }
            
            // write encrypted
            EncryptedFileStream.Write(Application.persistentDataPath + SAVE_PATH, json);
        }
    }

    public void SetUserData(UserData userData) {
        // Replaces the whole object; callbacks subscribed on the old instance do not fire for the
        // new one, and the next save writes the new one.
        _userData = userData;
    }
}
