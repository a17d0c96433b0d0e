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

  /// <summary>The classic board, top row first (cell codes, "." empty, "*" selected), score and moves.</summary>
  static void ShowClassicBoard()
  {
    var board = UnityEngine.Object.FindObjectOfType<BoardControl>();
    for (int y = AccessOption.CELL_Y - 1; y >= 0; y--)
      Console.WriteLine(string.Concat(Enumerable.Range(0, AccessOption.CELL_X).Select(x => BlockControl.Get(x, y))
        .Select(b => b == null ? "  ." : (b.selected.gameObject.activeSelf ? "*" : " ").PadLeft(3 - b.BlockNum.ToString().Length) + b.BlockNum)));
    Console.WriteLine("score " + board.TotalScore + ", moves " + board.TouchCnt + ", state " + board.State);
  }

  static void ShowRNStageList()
  {
    Console.WriteLine("stars: " + UnityEngine.Object.FindObjectOfType<RNStageSceneHandler>().clearInfoText.shownText);
    foreach (var item in Engine.Objects.Where(g => g.name == "RNStage" && g.activeInHierarchy).Select(g => g.GetComponent<RNStage>()))
      Console.WriteLine("level " + item.stageText.shownText + ": " + (!item.stageCollider.enabled ? "locked"
        : new string(item.stars.Take(3).Select(s => s.spriteName == "RN_star_sm" ? '*' : '-').ToArray())));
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

  static void ShowEpisodeMap() { }

  static void ShowResult() { }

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
    Console.WriteLine("scores: " + string.Join(", ", PriveLio.SocialInfoReporter.Scores.Select(s => s.Key.Substring(s.Key.LastIndexOf('.') + 1) + " " + s.Value)));
    Console.WriteLine("achievements: " + string.Join(", ", PriveLio.SocialInfoReporter.Achievements.Keys.Select(k => k.Substring(k.LastIndexOf('.') + 1))));
  }
}
