// The engine's and the player's part: boots the game as Unity would (a boot object carrying
// Director, then frames) and takes the player's actions, one a line, from standard input:
//   frames N                      run N frames (1/60 s each)
//   open SCENE                    open a scene directly, as a designer does in the editor
//   click NAME[#i] METHOD [ARG]   a button press: the i-th active object NAME gets METHOD(ARG)
//   tap X Y                       a press on board cell (X, Y) for one frame
//   show                          what the screen holds, in text
using System;
using System.IO;
using System.Linq;
using UnityEngine;

static class Program
{
  static void Main()
  {
    if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_DATA_DIR")))
      Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.GetFullPath("save"));
    Engine.Reset();
    new GameObject("Director").AddComponent<Director>();
    Engine.RunFrames(70);
    ShowStart();

    string line;
    while ((line = Console.ReadLine()) != null)
    {
      var w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      if (w.Length == 0 || w[0].StartsWith("#")) continue;
      Console.WriteLine("> " + line.Trim());
      try { Do(w); }
      catch (Exception e) { Console.WriteLine("error: " + e.Message); }
    }
  }

  static void Do(string[] w)
  {
    switch (w[0])
    {
      case "frames": Engine.RunFrames(int.Parse(w[1])); break;
      case "open": Scene.ChangeTo(w[1]); break;
      case "click": Click(w); break;
      case "tap": Tap(int.Parse(w[1]), int.Parse(w[2])); break;
      case "show": Show(); break;
      default: Console.WriteLine("commands: frames N | open SCENE | click NAME[#i] METHOD [ARG] | tap X Y | show"); break;
    }
  }

  static void Click(string[] w)
  {
    var name = w[1].Split('#');
    int index = name.Length > 1 ? int.Parse(name[1]) : 0;
    var target = Engine.Objects.Where(g => g.name == name[0] && g.activeInHierarchy).ElementAt(index);
    object arg = null;
    if (w.Length > 3) { int n; arg = int.TryParse(w[3], out n) ? (object)n : w[3]; }
    // A handler that takes the pressed tk2dUIItem gets the button's own, as tk2d sends it.
    else if (target.GetComponents<MonoBehaviour>().Select(c => c.GetType().GetMethod(w[2], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
      .Any(m => m != null && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(tk2dUIItem)))
      arg = target.GetComponent<tk2dUIItem>();
    target.SendMessage(w[2], arg);
    Engine.RunFrames(1);
  }

  static void Tap(int x, int y)
  {
    Camera cam;
    Transform block;
    if (RNBlockControl.blocks != null && Scene.CurrentSceneName == "RNPlayScene")
    {
      block = RNBlockControl.Get(x, y).transform;
      cam = UnityEngine.Object.FindObjectOfType<RNBoardControl>().cam;
    }
    else
    {
      block = BlockControl.Get(x, y).transform;
      cam = UnityEngine.Object.FindObjectOfType<BoardControl>().cam;
    }
    Input.Press(cam.WorldToScreenPoint(block.position));
    Engine.RunFrames(1);
  }

  /// <summary>What the start did: the data read, the save's migrations and the warmed pools.</summary>
  static void ShowStart()
  {
    var data = DataContainer<Data.Root>.Data;
    Console.WriteLine("data: Root" + DataContainer<Data.Root>.Postfix + ".bytes, " + data.modeData.puzzle.Length + " puzzle stages, "
      + data.episodePackage.Length + " episodes, " + data.groupData.Length + " groups, " + data.levelData.Length + " RN levels");
    Console.WriteLine("save: session " + data.gameData.record.sessionCnt + ", bestLevel_Classic " + data.gameData.record.bestLevel_Classic
      + ", " + string.Join(", ", new[] { "wallet_balance_migration", "ep_to_group_migration", "is_user_before_ver_1.6.7" }.Select(k => k + " " + PlayerPrefs.GetInt(k, 0))));
    Console.WriteLine("pools: " + string.Join(", ", new[] { "Block", "Stage", "Lightning" }.Select(n => n + " " + BMPool.Count(n))));
  }

  static void Show()
  {
    Console.WriteLine("scene: " + Scene.CurrentSceneName + (Scene.IsPopupOpen() ? ", popup: " + Scene.CurrentPopup() : ""));
    switch (Scene.CurrentSceneName)
    {
      case "StageScene": ShowStageList(); break;
      case "PlayScene": ShowClassicBoard(); break;
      case "RNStageScene": ShowRNStageList(); break;
      case "RNPlayScene": ShowRNBoard(); break;
      case "GroupScene": ShowEpisodeMap(); break;
      case "ResultScene": ShowResult(); break;
      case "LevelEditorScene": ShowEditor(); break;
    }
    if (Scene.CurrentPopup() == "GoogleGameServicePopup" || Scene.CurrentPopup() == "AppleGameCenterPopup") ShowRankPopup();
  }

  /// <summary>The puzzle list: the clear count and each stage, open or locked, with its button's name.</summary>
  static void ShowStageList()
  {
    var list = UnityEngine.Object.FindObjectOfType<StageSceneHandler>();
    Console.WriteLine(list.title.text + ", cleared " + list.clearInfoText.text);
    var items = Engine.Objects.Where(g => g.name == "Stage" && g.activeInHierarchy).Select(g => g.GetComponent<Stage>()).ToList();
    foreach (var s in items.OrderBy(s => int.Parse(s.stageText.text)))
      Console.WriteLine("stage " + s.stageText.text + (s.stageCollider.enabled ? " open" : " locked") + " (Stage#" + items.IndexOf(s) + ")");
  }

  /// <summary>The classic board, top row first (cell codes, "." empty, "*" selected), score and moves; in an episode the stage, its target and the blocker mission.</summary>
  static void ShowClassicBoard()
  {
    var board = UnityEngine.Object.FindObjectOfType<BoardControl>();
    for (int y = AccessOption.CELL_Y - 1; y >= 0; y--)
      Console.WriteLine(string.Concat(Enumerable.Range(0, AccessOption.CELL_X).Select(x => BlockControl.Get(x, y))
        .Select(b => b == null ? "  ." : (b.selected.gameObject.activeSelf ? "*" : " ").PadLeft(3 - b.BlockNum.ToString().Length) + b.BlockNum)));
    Console.WriteLine("score " + board.TotalScore + ", moves " + board.TouchCnt + ", state " + board.State);
    if (board.PlayMode != PlaySceneHandler.PLAY_MODE.EPISODE) return;
    var mission = UnityEngine.Object.FindObjectOfType<PlaySceneHandler>().blockerMission.blockers;
    Console.WriteLine("stage " + board.StageNum + ", target " + board.TargetScore
      + (mission == null ? "" : ", mission " + string.Join(", ", mission.Select(m => m.Key + ": " + m.Value[1] + "/" + m.Value[0]))));
  }

  static void ShowRNStageList()
  {
    Console.WriteLine("stars: " + UnityEngine.Object.FindObjectOfType<RNStageSceneHandler>().clearInfoText.shownText);
    foreach (var item in Engine.Objects.Where(g => g.name == "RNStage" && g.activeInHierarchy).Select(g => g.GetComponent<RNStage>()))
      Console.WriteLine("level " + item.stageText.shownText + ": " + (!item.stageCollider.enabled ? "locked"
        : new string(item.stars.Take(3).Select(s => s.spriteName == "RN_star_sm" ? '*' : '-').ToArray())));
    var ready = UnityEngine.Object.FindObjectOfType<RNReadyPopupHandler>();
    if (ready != null)
      Console.WriteLine("ready: " + ready.stageText.shownText + ", " + ready.goalText.shownText + ", boosters " + string.Join(" ", ready.boosters.Take(3).Select(b => b.IsOn ? "on" : "off")));
  }

  static void ShowRNBoard()
  {
    var handler = UnityEngine.Object.FindObjectOfType<RNPlaySceneHandler>();
    var board = handler.board;
    var mission = handler.clearMission;
    bool layers = RNLayeredBlockControl.blocks != null && RNLayeredBlockControl.blocks.Cast<RNLayeredBlockControl>().Any(l => l != null);
    for (int y = RNAccessOption.CELL_Y - 1; y >= 0; y--)
      Console.WriteLine(string.Concat(Enumerable.Range(0, RNAccessOption.CELL_X).Select(x =>
      {
        var bc = RNBlockControl.Get(x, y);
        var lbc = RNLayeredBlockControl.Get(x, y);
        return ((bc == null ? "." : bc.BlockNum.ToString()) + (lbc == null ? "" : "/" + lbc.BlockNum)).PadLeft(layers ? 5 : 3);
      })));
    var goals = Enumerable.Range(0, 4).Where(i => mission.missionIcons[i].gameObject.activeSelf)
      .Select(i => mission.missionIcons[i].spriteName + " " + (mission.missionCheck[i].gameObject.activeSelf ? "done" : mission.missionCounts[i].text + " left"));
    Console.WriteLine("score " + board.StageScore + ", stars " + mission.GetStarCount() + ", moves left " + board.TouchCnt + ", goals: " + string.Join(", ", goals)
      + (handler.continuePanel.activeSelf ? "; failed: continue offered" : ""));
  }

  /// <summary>The map: each episode tile, open (its best stage) or locked (what opens it), with its name to click.</summary>
  static void ShowEpisodeMap()
  {
    var tiles = Engine.Objects.Where(g => g.name == "Episode" && g.activeInHierarchy).Select(g => g.GetComponent<Episode>()).ToList();
    foreach (var e in tiles.Where(e => e.episodeName.gameObject.activeSelf))
      Console.WriteLine(e.episodeName.text + (e.playButton.activeSelf ? ": open, best stage " + e.bestStage.shownText
        : ": locked until " + e.unlockCondition.unlockText.text + " of " + e.unlockCondition.unlockIcon.spriteName.Replace("icon_ep_", ""))
        + " (Episode#" + tiles.IndexOf(e) + ")");
  }

  /// <summary>The result: score, stage and best (a score episode) or the stage reached (a blocker episode), and the coins.</summary>
  static void ShowResult()
  {
    var r = UnityEngine.Object.FindObjectOfType<ResultSceneHandler>();
    Console.WriteLine(r.episodeName.shownText + ": " + (r.result.activeSelf
      ? "score " + r.scoreText.shownText + ", " + r.stageText.shownText + ", " + r.bestScoreText.shownText
      : r.blockerTitle.shownText + " " + r.blockerStage.shownText + (r.blockerBestScore.gameObject.activeSelf ? ", " + r.blockerBestScore.shownText : ""))
      + ", coins " + PriveLio.Wallet.GetItemCount("coin"));
  }

  /// <summary>The current item, then each cell that holds something: blocker (its image), layer, life, teleports.</summary>
  static void ShowEditor()
  {
    var item = LEHelper.CurrentItem;
    if (item != null)
      Console.WriteLine("item: " + item.name + (item.isTelePort ? " " + item.telePortType + " " + item.telePortNum : " " + item.TypeIndex + (item.isUseLife ? " life " + item.Life : "")));
    foreach (var c in LevelEditorSceneHandler.Instance.cells)
    {
      var v = new[] {
        c.blockIndex != 0 ? "blocker " + c.blockIndex + " (" + c.blockImage.sprite.name + ")" : null,
        c.layerIndex != 0 ? "layer " + c.layerIndex : null,
        c.life != 0 ? "life " + c.life : null,
        c.teleportNumberArray[0] != 0 ? "in " + c.teleportNumberArray[0] : null,
        c.teleportNumberArray[1] != 0 ? "out " + c.teleportNumberArray[1] : null }.Where(s => s != null);
      if (v.Any()) Console.WriteLine("cell " + c.Index + " (" + c.X + "," + c.Y + "): " + string.Join(", ", v));
    }
  }

  /// <summary>The rank popup: the sign-in and what the social platform was sent (ids without their prefix).</summary>
  static void ShowRankPopup()
  {
    Console.WriteLine("signed in: " + PriveLio.Context.SocialPlatformBase.Authenticated + ", leaderboards shown " + PriveLio.Context.SocialPlatformBase.LeaderboardUIShown
      + ", achievements shown " + PriveLio.Context.SocialPlatformBase.AchievementsUIShown);
    var boards = PriveLio.Context.SocialPlatformBase.leaderboards.Select(b => b.id).ToList();
    var scores = PriveLio.SocialInfoReporter.Scores.OrderBy(s => boards.Contains(s.Key) ? boards.IndexOf(s.Key) : boards.Count);
    Console.WriteLine("scores: " + string.Join(", ", scores.Select(s => s.Key.Substring(s.Key.LastIndexOf('.') + 1) + " " + s.Value)));
    Console.WriteLine("achievements: " + string.Join(", ", PriveLio.SocialInfoReporter.Achievements.Keys.Select(k => k.Substring(k.LastIndexOf('.') + 1))));
  }
}
