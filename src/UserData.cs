/*
 * Holds the player's saved state. UserDataManager writes it to disk and reads it back as JSON with
 * Json.NET. Most counters sit in SecuredInt fields behind int properties. The Exp, Coins and Lives
 * setters invoke change callbacks, which are kept out of the JSON, and the HighScore setter writes
 * the save file at once. Power-ups are kept in three arrays: three loaded slots, three assigned
 * slots and one stored count for each PowerUpsEnum value. The player's level is derived from total
 * experience using a piecewise cost per level.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
public class UserData {
    public string FacebookId;
    public string FacebookName;    
    public bool IsSignedInGooglePlay;
    public bool IsSignedInFacebook;
    public bool IsShownReview;
    public bool IsShownCommunityPage;
    
    /// <summary>
    /// Callbacks are excluded from JSON, so a freshly loaded object starts with none and listeners
    /// must subscribe again.
    /// </summary>
    [JsonIgnore]
    public Action OnExpChanged;
    [JsonIgnore]
    public Action OnCoinsChanged;
    [JsonIgnore]
    public Action OnLivesChanged;
    
    SecuredInt _exp;
    SecuredInt _coins;
    /// <summary>
    /// Three power-up slots; the assigned array mirrors the loaded one slot for slot.
    /// </summary>
    SecuredInt[] _loadedPowerUps = new SecuredInt[3];
    SecuredInt[] _assignedPowerUps = new SecuredInt[3];
    /// <summary>
    /// One stored count per PowerUpsEnum value below Total, indexed by the enum's integer value.
    /// </summary>
    SecuredInt[] _storedPowerUps = new SecuredInt[(int)PowerUpsEnum.Total];
    SecuredInt _lives;
    SecuredInt _nxtLifeGainTime;
    SecuredInt _lastTimeLifeWasGained;
    SecuredInt _timesLifeGainTimeMismatch;
    SecuredInt _lastDayDailyRewardClaimed;
    SecuredInt _gamesPlayedToday;
    SecuredInt _gamesPlayedTodayResetTimestamp;
    SecuredInt _dailyRewardStack;
    SecuredInt _lastWeekWeeklyHighScoreRewardClaimed;
    SecuredInt _highScore;
    SecuredInt _lastRunClientVersion;
    SecuredInt _totalNumOfGamesPlayed;
    Dictionary<string, SecuredInt> _inviteFriendsTimestamp = new Dictionary<string, SecuredInt>();
    SecuredInt _inviteFriendsTimestamp2;
    /// <summary>
    /// Fixed at GameGlobals.NumDailyBounties entries, each null until assigned.
    /// </summary>
    Bounty[] _curBounties = new Bounty[GameGlobals.NumDailyBounties];
    Dictionary<LabUpgradesEnum, SecuredInt> _labUpgrades = new Dictionary<LabUpgradesEnum, SecuredInt>();
    public HashSet<string> IAPIds = new HashSet<string>();    
    
    public bool IsAudioOn = true;

    public UserData() {
        for (int i = 0; i < _loadedPowerUps.Length; ++i) {
            _loadedPowerUps[i] = new SecuredInt();
            _loadedPowerUps[i].Value = (int)PowerUpsEnum.Null; 
            _assignedPowerUps[i].Value = (int)PowerUpsEnum.Null;
        }

        for (int i = 0; i < _storedPowerUps.Length; ++i) {
            _storedPowerUps[i] = new SecuredInt();
        }
        
        // A new player starts with 500 coins and 5 lives, the same full count
        // LocalNotificationService compares against.
        _coins.Value = 500;
        _lives.Value = 5;
        
        // Stamps the current week, computed from the local clock, as the last week claimed.
        _lastWeekWeeklyHighScoreRewardClaimed.Value = Utility.UnixTimeToWeek(Utility.DateTimeToUnixTimestamp(DateTime.Now));
    }

    public int Exp {
        get {
            return _exp.Value;
        }
        set {
            // The callback below runs after the value is stored and fires even when the value is
            // unchanged.
            _exp.Value = value;
            
            if (OnExpChanged != null) {
                OnExpChanged();
            }
        }
    }

    public int Coins {
        get {
            return _coins.Value;
        }
        set {
            _coins.Value = value;
            
            if (OnCoinsChanged != null) {
                OnCoinsChanged();
            }
        }
    }

    public int Lives {
        get {
            return _lives.Value;
        }
        set {
            _lives.Value = value;
            
            if (OnLivesChanged != null) {
                OnLivesChanged();
            }
        }
    }

    public int NxtLifeGainTime {
        get {
            return _nxtLifeGainTime.Value;
        }
        set {
            _nxtLifeGainTime.Value = value;
        }
    }
        
    public int LastTimeLifeWasGained {
        get {
            return _lastTimeLifeWasGained.Value;
        }
        set {
            _lastTimeLifeWasGained.Value = value;
        }
    }
    
    public int TimesLifeGainTimeMismatch {
        get {
            return _timesLifeGainTimeMismatch.Value;
        }
        set {
            _timesLifeGainTimeMismatch.Value = value;
        }
    }

    public int LastDayDailyRewardClaimed {
        get {
            return _lastDayDailyRewardClaimed.Value;
        }
        set {
            _lastDayDailyRewardClaimed.Value = value;
        }
    }
        
    public int GamesPlayedToday {
        get {
            return _gamesPlayedToday.Value;
        }
        set {
            _gamesPlayedToday.Value = value;
        }
    }
    
    public int GamesPlayedTodayResetTimestamp {
        get {
            return _gamesPlayedTodayResetTimestamp.Value;
        }
        set {
            _gamesPlayedTodayResetTimestamp.Value = value;
        }
    }

    public int DailyRewardStack {
        get {
            return _dailyRewardStack.Value;
        }
        set {
            _dailyRewardStack.Value = value;
        }
    }

    public int LastWeekWeeklyHighScoreRewardClaimed {
        get {
            return _lastWeekWeeklyHighScoreRewardClaimed.Value;
        }
        set {
            _lastWeekWeeklyHighScoreRewardClaimed.Value = value;
        }
    }

    public int HighScore {
        get {
            return _highScore.Value;
        }
        set {
            _highScore.Value = value;
            // Every assignment writes the save file, including the one made during
            // deserialization; on the first load the manager's data is still null, so that save
            // returns early.
            UserDataManager.Instance.SaveLocalData();
        }
    }
    
    public int TotalNumOfGamesPlayed {
        get {
            return _totalNumOfGamesPlayed.Value;
        }
        set {
            _totalNumOfGamesPlayed.Value = value;
        }
    }

    public int LastRunClientVersion {
        get {
            return _lastRunClientVersion.Value;
        }
        set {
            _lastRunClientVersion.Value = value;
        }
    }

    public SecuredInt[] NewLoadedPowerUps {
        get {
            // Returns the live array, not a copy, so callers editing its elements change the saved
            // state.
            return _loadedPowerUps;
        }
        set {
            _loadedPowerUps = value;
        }
    }

    public SecuredInt[] NewAssignedPowerUps {
        get {
            return _assignedPowerUps;
        }
        set {
            _assignedPowerUps = value;
        }
    }

    public SecuredInt[] NewStoredPowerUps {
        get {
            return _storedPowerUps;
        }
        set {
            _storedPowerUps = value;
        }
    }
    
    public int[] LoadedPowerUps {
        set {
            for (int i = 0; i < value.Length; ++i) {
                if (i > 0) {
                    // A value equal to the previous slot's is dropped: {2, 2, 3} becomes {2, Null,
                    // 3}. Only adjacent slots are compared, so {2, 3, 2} keeps both 2s. Input
                    // longer than three entries throws.
                    if (value[i] == (int)_loadedPowerUps[i - 1]) {
                        _loadedPowerUps[i].Value = (int)PowerUpsEnum.Null;
                        _assignedPowerUps[i].Value = (int)PowerUpsEnum.Null;
                    } else {
                        _loadedPowerUps[i].Value = value[i];
                        _assignedPowerUps[i].Value = value[i];
                    }
                } else { 
                    _loadedPowerUps[i].Value = value[i];
                    _assignedPowerUps[i].Value = value[i];
                }
            }
        }
    }

    public int[] StoredPowerUps {
        set {
            for (int i = 0; i < value.Length; ++i) {
                // Copies counts by index; an input longer than the stored array throws.
                _storedPowerUps[i].Value = value[i];
            }
        }
    }

    public Bounty[] Bounties {
        get {
            return _curBounties;
        }
        set {
            _curBounties = value;
        }
    }
    
    public Dictionary<string, SecuredInt> InviteFriendsTimestamp {
        get {
            return _inviteFriendsTimestamp;
        }
        set {
            _inviteFriendsTimestamp = value;
        }
    }

    public int InviteFriendsTimestamp2 {
        get {
            return _inviteFriendsTimestamp2.Value;
        }
        set {
            _inviteFriendsTimestamp2.Value = value;
        }
    }

    public Dictionary<LabUpgradesEnum, SecuredInt> NewLabUpgrades {
        get {
            return _labUpgrades;
        }
        set {
            _labUpgrades = value;
        }
    }

    public Dictionary<LabUpgradesEnum, int> LabUpgrades {
        set {
            SecuredInt securedInt = new SecuredInt();
            foreach (KeyValuePair<LabUpgradesEnum, int> kv in value) {
                securedInt.Value = kv.Value;
                // Add throws ArgumentException if the key is already in _labUpgrades, so this
                // setter only fills a dictionary that lacks those keys.
                _labUpgrades.Add(kv.Key, securedInt);
            }
        }
    }
    
    public PowerUpsEnum GetLoadedPowerUp(int slotIdx) {
        return (PowerUpsEnum)_loadedPowerUps[slotIdx].Value;
    }
    
    public void SetLoadedPowerUp(int slotIdx, PowerUpsEnum powerUp) {
        _loadedPowerUps[slotIdx].Value = (int)powerUp;
    }
    
    public PowerUpsEnum GetAssignedPowerUp(int slotIdx) {
        return (PowerUpsEnum)_assignedPowerUps[slotIdx].Value;
    }
    
    public void SetAssignedPowerUp(int slotIdx, PowerUpsEnum powerUp) {
        _assignedPowerUps[slotIdx].Value = (int)powerUp;
    }
    
    public int GetStoredPowerUpCount(PowerUpsEnum powerUp) {
        return _storedPowerUps[(int)powerUp].Value;
    }    
    
    public void SetStoredPowerUpCount(PowerUpsEnum powerUp, int delta) {
        // Despite the name, this adds delta to the count: a count of 2 with delta -1 becomes 1.
        _storedPowerUps[(int)powerUp].Value += delta;
    }

    public float CalculateExpPercentageToReachNxtLvl() {    
        int lvl = 1;
        int exp = 0;
        CalculateCurLvlAndExp(_exp.Value, ref lvl, ref exp);
        // With 250 total experience the player is at level 3 with 40 experience, and reaching
        // level 4 costs 120, so this returns 40 / 120, about 0.33.
        return (float)exp / (float)ExpRequiredToReachNextLevel(lvl + 1);
    }
    
    public int CalculateCurLvl() {
        int lvl = 1;
        int exp = 0;
        CalculateCurLvlAndExp(_exp.Value, ref lvl, ref exp);
        return lvl;
    }
        
    public int CalculateCurLvlExp() {
        int lvl = 1;
        int exp = 0;
        CalculateCurLvlAndExp(_exp.Value, ref lvl, ref exp);
        return exp;
    }

    public int CalculateCurExpRequiredToReachNextLevel() {
        int lvl = 1;
        int exp = 0;
        CalculateCurLvlAndExp(_exp.Value, ref lvl, ref exp);
        // For the same 250 total this returns 120 - 40 = 80.
        return ExpRequiredToReachNextLevel(lvl + 1) - exp;
    }
    
    /// <summary>
    /// The argument is the level being reached, and the result is the experience cost of getting
    /// there from the level below. Examples: reaching 2 costs 100, 10 costs 180, 11 costs 200, 51
    /// costs 2200, 61 costs 4200 and 100 costs 35400. Reaching 101 or higher costs int.MaxValue,
    /// which caps the level at 100.
    /// </summary>
    public static int ExpRequiredToReachNextLevel(int lvl) {
        if (lvl > 100) {
            return int.MaxValue;    
        }
        
        --lvl;
        if (lvl < 10) {
            return 10 * lvl + 90;    
        } else if (lvl < 50) {
            return 50 * lvl - 300; 
        } else if (lvl < 60) {
            return 200 * lvl - 7800;
        } else {
            return 800 * lvl - 43800;
        }
    }
    
    public static void CalculateCurLvlAndExp(int totalExp, ref int lvl, ref int expAtLvl) {
        lvl = 1;
        expAtLvl = totalExp;
        int req = 0;
        // Subtracts each level's cost while the remainder still covers it. For 250: minus 100
        // gives 150 at level 2, minus 110 gives 40 at level 3, and 40 is less than 120, so the
        // result is level 3 with 40 experience.
        while (expAtLvl >= (req = ExpRequiredToReachNextLevel(lvl + 1))) {
            expAtLvl = expAtLvl - req;
            ++lvl;    
        }
    }
}
