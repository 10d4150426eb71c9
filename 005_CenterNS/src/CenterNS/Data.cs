/*
 * Defines the serializable player save. UserData holds profile, currencies, owned cars, and career
 * and tutorial progress, and it nests OfflineData for audio, graphics, control, language and
 * mission settings. Load asks Utility for a saved UserData under the current Nickname. If one
 * comes back, Load copies it into this instance; if the result is null, it seeds new-player values
 * instead. Save bumps Version and writes the instance back under the same key. Every Clone and
 * copy constructor builds its own lists, dictionaries and child objects, so a copy shares no
 * collection with its source.
 */
using System;
using System.Collections.Generic;

namespace CenterNS {
    [System.Serializable]
    public class OfflineData {
        public Action ChangedHander = null;

        // PanelSetting
        public bool SoundToggle = true;
        public float SoundVolume = 1f;

        public bool MusicToggle = true;
        public float MusicVolume = 1f;

        public int Graphic = 1;
        public int Control = 1;
        public int Language = 2;

        // mission
        public List<MissionData> MissionData = new List<MissionData>();
        
        public OfflineData() {
            this.SoundToggle = true;
            this.SoundVolume = 1f;

            this.MusicToggle = true;
            this.MusicVolume = 1f;

            this.Graphic = 1;
            this.Control = 1;
            this.Language = 2;
        }

        /// <summary>
        /// Copies the settings and the mission data; ChangedHander is left as it is.
        /// </summary>
        public void Clone(OfflineData data) {
            this.SoundToggle = data.SoundToggle;
            this.SoundVolume = data.SoundVolume;

            this.MusicToggle = data.MusicToggle;
            this.MusicVolume = data.MusicVolume;

            this.Graphic = data.Graphic;
            this.Control = data.Control;
            this.Language = data.Language;

            this.MissionData.Clear();
            foreach (MissionData mission in data.MissionData) {
                this.MissionData.Add(new MissionData(mission));
            }
        }
    }

    [System.Serializable]
    public class MissionData {
        public string Date;

        public Dictionary<int, int> MissionID = new Dictionary<int, int>();
        public Dictionary<int, bool> IsGetReward = new Dictionary<int, bool>();

        public MissionData() {
        }

        /// <summary>
        /// Copies entry by entry into this object's own dictionaries, so later edits to one copy's
        /// mission values or reward flags do not reach the other.
        /// </summary>
        public MissionData(MissionData data) {
            this.Date = data.Date;

            this.MissionID.Clear();
            foreach (KeyValuePair<int, int> pair in data.MissionID) {
                this.MissionID[pair.Key] = pair.Value;
            }

            this.IsGetReward.Clear();
            foreach (KeyValuePair<int, bool> pair in data.IsGetReward) {
                this.IsGetReward[pair.Key] = pair.Value;
            }
        }
    }

    [System.Serializable]
    public class UserData {


        public Action ChangedHander = null;

        public long UserID = -1;
        public int Version = -1;
        public string Nickname = "Guest";
        public long Exp = 0;
        public int Lv = 1;
        /// <summary>
        /// The capacity alone leaves the list empty. The constructor adds three zeros so that
        /// indexes 0 to 2, which are Money, Diamond and RMB in ShopData.CurrencyType, are valid.
        /// </summary>
        public List<long> Currency = new List<long>(3);
        public int SelectedCar = 0;

        public List<CarData> CarList = new List<CarData>();

        
        public bool ModeEndlessUnlocked = false;
        public bool ModeTimeUnlocked = false;
        public bool ModeEscapeUnlocked = false;
        public bool ModeOnlineUnlocked = false;

        public bool HasOpennedFacebook = false;
        public bool HasOpennedTwitter = false;
        public bool HasOpennedYoutube = false;

        // Video Ad        
        public bool HasWatchedVideoAd = false;
        public float LastWatchVideoAdTime = 0f;

        public bool DoubleCash = false;
        public bool NoAds = false;

        public int SignOnDays = 0;
        /// <summary>
        /// -1 means no sign-on has been stored; any other value is a DateTime packed with ToBinary.
        /// </summary>
        private long SignOnTime = -1;

        public List<CareerData> CareerDatas = new List<CareerData>();
        public List<TutorialData> TutorialDatas = new List<TutorialData>();
        public OfflineData Offline = new OfflineData();

        /// <summary>
        /// ToBinary packs the ticks together with the DateTimeKind into one long, which
        /// GetSignOnTime unpacks with FromBinary.
        /// </summary>
        public void SignOn(DateTime dt) {
            this.SignOnTime = dt.ToBinary();
        }

        public bool HasSignOn() {
            return this.SignOnTime != -1;
        }

        /// <summary>
        /// Falls back to the current local time when nothing was stored, so callers need HasSignOn
        /// to tell the two cases apart.
        /// </summary>
        public DateTime GetSignOnTime() {
            DateTime result = (this.SignOnTime != -1) ? DateTime.FromBinary(this.SignOnTime) : DateTime.Now;
            return result;
        }

        public UserData() {

            this.Currency.Add(0);
            this.Currency.Add(0);
            this.Currency.Add(0);
        }

        public void Clone(UserData data) {
            this.UserID = data.UserID;
            this.Version = data.Version;
            this.Nickname = data.Nickname;

            this.Exp = data.Exp;
            this.Lv = data.Lv;

            this.ModeEndlessUnlocked = data.ModeEndlessUnlocked;
            this.ModeTimeUnlocked = data.ModeTimeUnlocked;
            this.ModeEscapeUnlocked = data.ModeEscapeUnlocked;
            this.ModeOnlineUnlocked = data.ModeOnlineUnlocked;

            //Cloning currency
            this.Currency.Clear();
            // Always rebuilds exactly three entries, Money through RMB. Missing source entries
            // become 0 and extra ones are dropped; for example, a source list [500] yields [500,
            // 0, 0].
            for (int i = 0; i <= (int)ShopData.CurrencyType.RMB; i++) {
                if (data.Currency.Count > (int)i)
                    this.Currency.Add(data.Currency[(int)i]);
                else
                    this.Currency.Add(0);
            }

            this.CarList.Clear();
            for (int i = 0; i < data.CarList.Count; i++)
                this.CarList.Add(new CarData(data.CarList[i]));

            // SelectedCar is an index into CarList, not a car ID, and is copied without a range
            // check; GetSelectedCarData resets it when it is out of range.
            this.SelectedCar = data.SelectedCar;
            
            this.CareerDatas.Clear();
            for (int i = 0; i < data.CareerDatas.Count; i++) {
                CareerData cd = new CareerData(); cd.Clone(data.CareerDatas[i]);
                CareerDatas.Add(cd);
            }

            this.TutorialDatas.Clear();
            for (int i = 0; i < data.TutorialDatas.Count; i++) {
                TutorialData td = new TutorialData(); td.Clone(data.TutorialDatas[i]);
                this.TutorialDatas.Add(td);
            }
            
            this.HasOpennedFacebook = data.HasOpennedFacebook;
            this.HasOpennedTwitter = data.HasOpennedTwitter;
            this.HasOpennedYoutube = data.HasOpennedYoutube;

            this.HasWatchedVideoAd = data.HasWatchedVideoAd;
            this.LastWatchVideoAdTime = data.LastWatchVideoAdTime;

            this.DoubleCash = data.DoubleCash;
            this.NoAds = data.NoAds;

            this.SignOnDays = data.SignOnDays;
            this.SignOnTime = data.SignOnTime;

            // Copies into the existing Offline object instead of replacing it, so other references
            // to this.Offline stay valid.
            this.Offline.Clone(data.Offline);
        }
        public enum CarType {
            Agile = 1,
            Strong = 2,
            Fast = 3,
            All = 4,
        }

        public void Init() { }

        /// <summary>
        /// Clone overwrites this instance in place, so existing references to this UserData see the
        /// loaded values. onCompleted runs synchronously before Load returns, on both the loaded
        /// path and the new-player path.
        /// </summary>
        public void Load(Action onCompleted) {
            UserData ud = Utility.Instance.LoadData<UserData>(this.Nickname);
            if (ud != null)
                this.Clone(ud);
            else
                this.NewPlayer();

            if (onCompleted != null) onCompleted();
        }

        /// <summary>
        /// Adds to the field defaults rather than clearing them: Money (index 0) becomes 6000, one
        /// car with ID 1000 is added, and one empty CareerData is added. Writing Currency[0] relies
        /// on the three entries the constructor created.
        /// </summary>
        private void NewPlayer() {
            this.Currency[0] = 6000;

            CarData data = new CarData();
            data.ID = 1000;
            this.CarList.Add(data);
            this.CareerDatas.Add(new CareerData());
        }

        /// <summary>
        /// Version is incremented before writing, so a fresh -1 is saved as 0 on the first save.
        /// Because the key is Nickname, changing Nickname makes Save write under a different key
        /// from the one Load read.
        /// </summary>
        public void Save() {
            this.Version++;
            Utility.Instance.SaveData<UserData>(this.Nickname, this);
        }

        /// <summary>
        /// need holds the shortfall when the result is false and 0 otherwise. For example, Money
        /// 6000 checked against 7500 returns false with need 1500. A currencyType that matches no
        /// case returns true with need 0.
        /// </summary>
        public bool CheckCurrency(int currencyType, long currencyCount, out long need) {
            bool result = true;
            need = 0;
            switch (currencyType) {
                case (int)ShopData.CurrencyType.Money:
                    if (this.Currency[(int)ShopData.CurrencyType.Money] < currencyCount) {
                        result = false;
                        need = currencyCount - this.Currency[(int)ShopData.CurrencyType.Money];
                    } break;
                case (int)ShopData.CurrencyType.Diamond:
                    if (this.Currency[(int)ShopData.CurrencyType.Diamond] < currencyCount) {
                        result = false;
                        need = currencyCount - this.Currency[(int)ShopData.CurrencyType.Diamond];
                    }
                    break;

                case (int)ShopData.CurrencyType.RMB:
                    if (this.Currency[(int)ShopData.CurrencyType.RMB] < currencyCount) {
                        result = false;
                        need = currencyCount - this.Currency[(int)ShopData.CurrencyType.RMB];
                    } break;
            }

            return result;
        }

        /// <summary>
        /// Adds currencyCount, which is negative when spending, without consulting the balance. An
        /// index outside 0 to 2 throws from the list indexer.
        /// </summary>
        public void ChangeCurrency(int currencyType, long currencyCount) {
            this.Currency[currencyType] += currencyCount;
        }


        /// <summary>
        /// An out-of-range SelectedCar is reset to 0, and the field stays changed. With an empty
        /// CarList, index 0 is still read and the list throws.
        /// </summary>
        public CarData GetSelectedCarData() {
            CarData result = null;
            if (this.SelectedCar < 0 || this.SelectedCar >= this.CarList.Count)
                this.SelectedCar = 0;

            result = this.CarList[this.SelectedCar];
            return result;
        }

        /// <summary>
        /// Returns the first car whose ID matches, or null if none does.
        /// </summary>
        public CarData GetCar(int carID) {
            for (int i = 0; i < this.CarList.Count; i++) {
                if (this.CarList[i].ID == carID)
                    return this.CarList[i];
            }
            return null;
        }

        /// <summary>
        /// Scans the whole list without stopping, so with duplicate IDs the last match wins. An
        /// unknown ID leaves SelectedCar unchanged.
        /// </summary>
        public void SelectCar(int carID) {
            for (int i = 0; i < this.CarList.Count; i++) {
                if (this.CarList[i].ID == carID)
                    this.SelectedCar = i;
            }
        }

        public bool HasCar(int carID) {
            for (int i = 0; i < this.CarList.Count; i++) {
                if (this.CarList[i].ID == carID)
                    return true;
            }
            return false;
        }

        // tutorial
        public bool IsTutorialCompleted(int tutorialID) {
            // A tutorial counts as done when any entry has its ID; the entry's IsCompleted flag is
            // not read.
            bool result = false;

            for (int i = 0; i < this.TutorialDatas.Count; i++) {
                if (this.TutorialDatas[i].ID == tutorialID) {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds an entry only when the ID is absent, so repeated calls keep one entry per ID. An
        /// existing entry is left exactly as it is, IsCompleted included.
        /// </summary>
        public void CompleteTutorial(int tutorialID) {
            TutorialData data = null;
            for (int i = 0; i < this.TutorialDatas.Count; i++) {
                if (this.TutorialDatas[i].ID == tutorialID) {
                    data = this.TutorialDatas[i];
                    break;
                }
            }

            if (data == null) {
                TutorialData td = new TutorialData();
                td.ID = tutorialID;
                td.IsCompleted = true;
                this.TutorialDatas.Add(td);
            }
            
        }
    }

    // CarData
    [System.Serializable]
    public class CarData {
        public int ID;

        public int PaintColorIndex = 1;

        public int LifeIndex = 1;
        public int SpeedMaxIndex = 1;
        public int AccelerationIndex = 1;
        public int HandlingIndex = 1;

        public int NOSLevelIndex = 1;
        public int NOSDurationIndex = 1;

        
        //Config
        public int Power = 0;
        public int PowerMax = 0;

        public CarData() { 
        
        }
        /// <summary>
        /// Field-by-field copy used by UserData.Clone. A field added to CarData must also be added
        /// here, or copies get its default value.
        /// </summary>
        public CarData(CarData data) {
            this.ID = data.ID;

            this.PaintColorIndex = data.PaintColorIndex;
            this.LifeIndex = data.LifeIndex;
            this.SpeedMaxIndex = data.SpeedMaxIndex;
            this.AccelerationIndex = data.AccelerationIndex;
            this.HandlingIndex = data.HandlingIndex;
            this.NOSLevelIndex = data.NOSLevelIndex;
            this.NOSDurationIndex = data.NOSDurationIndex;
            
            this.Power = data.Power;
            this.PowerMax = data.PowerMax;
        }
    }


    [System.Serializable]
    public class CareerData {
        public bool IsMissionCompleted = false;
        public bool IsBonusCompleted = false;

        public void Clone(CareerData data) {
            this.IsMissionCompleted = data.IsMissionCompleted;
            this.IsBonusCompleted = data.IsBonusCompleted;
        }
    }

    [System.Serializable]
    public class TutorialData {
        public int ID = 0;
        public bool IsCompleted = false;

        public void Clone(TutorialData data) {
            this.ID = data.ID;
            this.IsCompleted = data.IsCompleted;
        }
    }
}
