/*
 * Boots the game. Awake picks a data postfix and initialises the platform and the Facebook SDK.
 * Start caps sound channels, hooks wallet and ad events, runs one-time save migrations, logs the
 * session, starts pool warm-up coroutines and switches to the intro scene. DataMigration moves
 * legacy fields from the shared game record into episode 0, then uses PlayerPrefs flags so each
 * later step runs once per install. The static flags isValidRemoveAds, canShowRate and
 * isUserBeforeVer_167 are reset or set here for other code to read.
 */
using UnityEngine;
using System.Collections;
using BMCommon;
using PriveLio;
using PriveLio.Context;
using PriveLio.Diagnostics;
using PriveLio.Store;

public class Director : MonoBehaviour {
  public static bool isValidRemoveAds = false;
  public static bool canShowRate = false;
  public static Banner banner = null;
  public static bool isUserBeforeVer_167;

  private static bool sendTokenToAppsFlyer = false;
  
  void Awake() {
    Screen.fullScreen = true;
    // An index below 5 selects postfix "A" and anything else selects "B", and this happens in
    // Awake, before Start reads any DataContainer data.
    var index = BMTool.GetUniqueIndex(10);

    if (index < 5) {
      DataContainer<Data.Root>.SetPostfix("A");
    }
    else {
      DataContainer<Data.Root>.SetPostfix("B");
    }

    // 60 fps Version
    Application.targetFrameRate = 60;

    Platform.Init();

    if (Facebook.Unity.FB.IsInitialized) {
      Facebook.Unity.FB.ActivateApp();
    }
    else {
      //Handle FB.Init
      Facebook.Unity.FB.Init(() => {
        Facebook.Unity.FB.ActivateApp();
      });
    }
    
    Scene.EnableAndroidEscapeEvent = true;

    // Static fields outlive this object, so they are reset on each Awake.
    isValidRemoveAds = false;
    canShowRate = false;
  }

  void OnGUI() {
    // for removing console warrning
    GUI.Label(new Rect(0, 0, 1, 1), string.Empty);
  }
  
  // Use this for initialization
  void Start () {
    // Limits how many copies of each clip may play at once: block_crush allows 3, and every other
    // listed clip allows 1.
    BMSoundHelper.SetMaxChannelForClip("popfire", 1);
    BMSoundHelper.SetMaxChannelForClip("block_down", 1);
    BMSoundHelper.SetMaxChannelForClip("block_crush", 3);
    BMSoundHelper.SetMaxChannelForClip("combo1", 1);
    BMSoundHelper.SetMaxChannelForClip("combo2", 1);
    BMSoundHelper.SetMaxChannelForClip("combo3", 1);
    BMSoundHelper.SetMaxChannelForClip("combo4", 1);
    BMSoundHelper.SetMaxChannelForClip("combo5", 1);
    BMSoundHelper.SetMaxChannelForClip("combo6", 1);
    BMSoundHelper.SetMaxChannelForClip("combo7", 1);
    BMSoundHelper.SetMaxChannelForClip("combo8", 1);
    BMSoundHelper.SetMaxChannelForClip("combo9", 1);
    BMSoundHelper.SetMaxChannelForClip("combo10", 1);

    BMSoundHelper.SetMaxChannelForClip("fullmoon_sfx1", 1);
    BMSoundHelper.SetMaxChannelForClip("fullmoon_sfx2", 1);

    BMSoundHelper.SetMaxChannelForClip("bomb_ticking", 1);
    BMSoundHelper.SetMaxChannelForClip("bomb_danger", 1);
    BMSoundHelper.SetMaxChannelForClip("bomb_explode", 1);

    // Every wallet item change runs OnMsgItemChange, which stops ads once UncleBill.IsRich is
    // true.
    Wallet.itemChangedCallback += OnMsgItemChange;

    ShowBanner();

    if (BMPlatform.isFirstRun) {
      // On first run, passes 3 * 60 = 180 to delay interstitials.
      AdManager.SkipInterstitial(3*60);
    }

    DWATTLight.logEvent("LoadCompleteTime", Time.realtimeSinceStartup.ToString(), "OUT");

    // Migration runs before SessionLog and the warm-up, so the records are in their current layout
    // before anything else reads or saves them.
    DataMigration();

    SessionLog();

    // warm up stuff

    StartCoroutine("CoCreateBlock");
    StartCoroutine("CoCreateStage");
    StartCoroutine("CoCreateLightning");
    
    Scene.ChangeTo("IntroScene");

    // Hide 'indeterminate' loading icon
    Handheld.StopActivityIndicator();
  }

  void OnApplicationPause(bool isPause) {
    Debugger.Assert(true, "Director.OnApplicationPause : parameter is null");

    if (isPause) {
    }
    else {
      // Only on resume, and only if GoogleGameServicePopup is the open popup, its button is
      // refreshed; RequireReceiver logs an error if nothing handles SetButtonSignOut.
      if (Scene.IsPopupOpen() && Scene.CurrentPopup().Equals("GoogleGameServicePopup")) {
        Scene.SendMessage<GoogleGameServicePopupHandler>("SetButtonSignOut", null, SendMessageOptions.RequireReceiver);
      }
    }
  }

  void OnApplicationQuit() {
  }

  void ShowBanner() {
    if (!UncleBill.IsRich) {
      AdManager.Run(273);
      // Each call adds another subscription, so this must run only once per Director to avoid
      // handling each ad twice.
      AdManager.OnShown += OpenedInterstitial;
    }
  }

  void OnMsgItemChange(InventoryItem item, int count) {
    Debugger.Assert(item != null, "Director.OnMsgItemChange : item is null");
    if (UncleBill.IsRich) {
      AdManager.Stop();
    }
  }

  void OpenedInterstitial(AdManager.AdType adType) {
    // This becomes true only on the first interstitial impression and stays true until the next
    // Awake.
    if (adType == AdManager.AdType.INTERSTITIAL && AdManager.ImpressionCount == 1 && !isValidRemoveAds) {
      isValidRemoveAds = true;
    }
  }

  void SessionLog() {
    // The count is incremented and saved before logging, so the logged value includes this
    // session.
    DataContainer<Data.Root>.Data.gameData.record.sessionCnt++;
    DataContainer<Data.Root>.Data.gameData.SaveContext();

    DWATTHelper.logEvent ("SessionCount", DataContainer<Data.Root>.Data.gameData.record.sessionCnt.ToString(), "");
  }

  void DataMigration() {
    // Each legacy field in gameData.record is copied into episode 0's record and then reset to its
    // empty value (null, empty string or 0). A second run therefore finds nothing to move and
    // leaves changed false.
    var saveData = DataContainer<Data.Root>.Data.gameData.record;
    var episodeRecord = DataContainer<Data.Root>.Data.episodePackage[0].record;
    var changed = false;

    if (saveData.bakedBlocks != null) {
      changed = true;

      episodeRecord.bakedBlocks = saveData.bakedBlocks;
      saveData.bakedBlocks = null;
      Debug.Log("DataMigration : " + DataContainer<Data.Root>.Data.episodePackage[0].record.bakedBlocks);
    }

    if (saveData.stageBakedBlocks != string.Empty) {
      changed = true;

      episodeRecord.stageBakedBlocks = saveData.stageBakedBlocks;
      saveData.stageBakedBlocks = string.Empty;
      Debug.Log("DataMigration stageBakedBlocks: " + episodeRecord.stageBakedBlocks);
    }

    if (saveData.usedTime != 0) {
      changed = true;

      episodeRecord.usedTime = saveData.usedTime;
      saveData.usedTime = 0;
      Debug.Log("DataMigration usedTime: " + episodeRecord.usedTime);
    }

    if (saveData.usedTouchCnt != 0) {
      changed = true;

      episodeRecord.usedTouchCnt = saveData.usedTouchCnt;
      saveData.usedTouchCnt = 0;
      Debug.Log("DataMigration usedTouchCnt: " + episodeRecord.usedTouchCnt);
    }

    if (saveData.usedItems != null) {
      changed = true;

      episodeRecord.usedItems = saveData.usedItems;
      saveData.usedItems = null;
      Debug.Log("DataMigration usedItems: " + episodeRecord.usedItems);
    }

    if (saveData.upgradeLevel != 0) {
      changed = true;

      episodeRecord.upgradeLevel = saveData.upgradeLevel;
      saveData.upgradeLevel = 0;
      Debug.Log("DataMigration upgradeLevel: " + episodeRecord.upgradeLevel);
    }

    if (saveData.lastGameOverStage != null) {
      changed = true;

      episodeRecord.lastGameOverStage = saveData.lastGameOverStage;
      saveData.lastGameOverStage = null;
      Debug.Log("DataMigration lastGameOverStage: " + episodeRecord.lastGameOverStage);
    }

    if (saveData.stage != 0) {
      changed = true;

      episodeRecord.stage = saveData.stage;
      saveData.stage = 0;
      Debug.Log("DataMigration stage: " + episodeRecord.stage);
    }

    if (saveData.score != 0) {
      changed = true;

      episodeRecord.score = saveData.score;
      saveData.score = 0;
      Debug.Log("DataMigration score: " + episodeRecord.score);
    }

    if (saveData.bestScore != 0) {
      changed = true;

      episodeRecord.bestScore = saveData.bestScore;
      saveData.bestScore = 0;
      Debug.Log("DataMigration bestScore: " + episodeRecord.bestScore);
    }

    if (saveData.bestStage != 0) {
      changed = true;

      episodeRecord.bestStage = saveData.bestStage;
      saveData.bestStage = 0;
      Debug.Log("DataMigration bestStage: " + episodeRecord.bestStage);
    }

    // This field moves the other way and keeps the larger value in gameData: 40 there and 55 in
    // episode 0 leave 55 in gameData and 0 in episode 0.
    if (episodeRecord.bestBlockCount != 0) {
      changed = true;

      saveData.bestBlockCount = Mathf.Max(saveData.bestBlockCount, episodeRecord.bestBlockCount);
      Debug.Log("DataMigration bestBlockCount: " + saveData.bestBlockCount);
      episodeRecord.bestBlockCount = 0;
    }

    if (saveData.gameOverCnt != 0) {
      changed = true;

      episodeRecord.gameOverCnt = saveData.gameOverCnt;
      saveData.gameOverCnt = 0;
      Debug.Log("DataMigration gameOverCnt: " + episodeRecord.gameOverCnt);
    }
    
    // Both containers are saved only when at least one field moved.
    if (changed) {
      DataContainer<Data.Root>.Data.episodePackage[0].SaveContext();
      DataContainer<Data.Root>.Data.gameData.SaveContext();
    }
    
    // A PlayerPrefs flag makes each of these steps run once per install; the flag is written only
    // after the work is done.
    if (PlayerPrefs.GetInt("wallet_balance_migration", 0) == 0) {
      Wallet.MigrationFromBalanceToInventory("coin");
      
      PlayerPrefs.SetInt("wallet_balance_migration", 1);
      PlayerPrefs.Save();
    }

    if (PlayerPrefs.GetInt("ep_to_group_migration", 0) == 0) {
      Data.EpisodePackage episodePackage = null;

      foreach (var group in DataContainer<Data.Root>.Data.groupData) {
        // Walks each group's episodes from last to first and treats the first open one as the
        // furthest reached. It unlocks from that episode, opens and saves the group, then for each
        // earlier episode either unlocks from it if open or opens it. With episodes [3,4,5] and
        // only 4 open, the group opens, unlocking runs from 4 and 3 is opened, while 5 is left as
        // is. Groups with no open episode are untouched.
        for (int j = group.episodeIndex.Length - 1; j >= 0; j--) {
          episodePackage = DataContainer<Data.Root>.Data.episodePackage[group.episodeIndex[j]];
          if (episodePackage.record.isOpen) {
            // unlock by me
            UnlockEpisodeFromMe(episodePackage);

            group.record.isOpen = true;
            group.SaveContext();

            for (int k = 0; k < j; k++) {
              episodePackage = DataContainer<Data.Root>.Data.episodePackage[group.episodeIndex[k]];
              if (episodePackage.record.isOpen) {
                UnlockEpisodeFromMe(episodePackage);
              }
              else {
                episodePackage.record.isOpen = true;
                DataContainer<Data.Root>.Data.episodePackage[group.episodeIndex[k]].SaveContext();
              }
            }

            break;
          }
        }
      }

      PlayerPrefs.SetInt("ep_to_group_migration", 1);
      PlayerPrefs.Save();
    }

    // This runs after the group migration, so a group 0 opened just above marks the install as 1.
    // Later starts keep the stored value, and only 1 sets isUserBeforeVer_167.
    if (PlayerPrefs.GetInt("is_user_before_ver_1.6.7", 0) == 0) {
      if (DataContainer<Data.Root>.Data.groupData[0].record.isOpen) {
        // a previous user.
        PlayerPrefs.SetInt("is_user_before_ver_1.6.7", 1);
      }
      else {
        // a new user.
        PlayerPrefs.SetInt("is_user_before_ver_1.6.7", 2);
      }

      PlayerPrefs.Save();
    }

    if (PlayerPrefs.GetInt("is_user_before_ver_1.6.7") == 1) {
      isUserBeforeVer_167 = true;
    }
    else {
      isUserBeforeVer_167 = false;
    }

    // A value of -2 means bestLevel_Classic was never computed. It becomes the index of the last
    // level in the unbroken run of cleared levels from level 0, or -1 if level 0 is not cleared:
    // levels 0 to 2 cleared and 3 not gives 2, and all cleared gives Length - 1.
    if (saveData.bestLevel_Classic == -2) {
      saveData.bestLevel_Classic = -1;
      
      if (DataContainer<Data.Root>.Data.levelData[0].record.isClear) {
        int level = 1;

        for (; level < DataContainer<Data.Root>.Data.levelData.Length && DataContainer<Data.Root>.Data.levelData[level].record.isClear; level++) {
        }
        
        saveData.bestLevel_Classic = level - 1;
      }
      
      DataContainer<Data.Root>.Data.gameData.SaveContext();
    }
  }

  /// <summary>
  /// Opens every episode except index 0 that is not entered, lists this package's num as its
  /// episodeNumForUnlock, and needs a stage no higher than bestStage + 1; with bestStage 9, those
  /// needing stage 10 or less open. Each opened package is saved separately.
  /// </summary>
  public static void UnlockEpisodeFromMe(Data.EpisodePackage episodePackage) {
    int episodeLength = DataContainer<Data.Root>.Data.episodePackage.Length;
    Data.EpisodePackage otherPackage = null;

    for (int j = 1; j < episodeLength; j++) {
      otherPackage = DataContainer<Data.Root>.Data.episodePackage[j];
      if (otherPackage.record.isEntered) {
        continue;
      }

      if (otherPackage.episodeNumForUnlock != episodePackage.num) {
        continue;
      }

      if (otherPackage.clearStageForUnlock <= episodePackage.record.bestStage + 1) {
        otherPackage.record.isOpen = true;
        otherPackage.SaveContext();
      }
    }
  }
  
  /// <summary>
  /// Each pass yields null, so one warm-up call runs per frame instead of all in one frame; here
  /// the value passed runs 2, 4, ... 100 over 50 frames.
  /// </summary>
  IEnumerator CoCreateBlock() {
    const int BlockMaxCount = 50;
    
    // *2
    for (int i = 0; i < BlockMaxCount; i++) {
      BMPool.WarmUpItem("Block", 2 * (i + 1));
      yield return null;
    }
  }

  /// <summary>
  /// The same one-call-per-frame pattern, passing 1 to 68 here and 1 to 5 for Lightning.
  /// </summary>
  IEnumerator CoCreateStage() {
    const int StageMaxCount = 68;
    for (int i = 0; i < StageMaxCount; i++) {
      BMPool.WarmUpItem("Stage", i + 1);
      yield return null;
    }
  }

  IEnumerator CoCreateLightning() {
    const int LightningMaxCount = 5;

    for (int i = 0; i < LightningMaxCount; i++) {
      BMPool.WarmUpItem("Lightning", i + 1);
      yield return null;
    }
  }
}
