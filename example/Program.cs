// The engine's and the player's part: boots the game as Unity would (a boot object carrying
// Director, then frames) and takes the player's actions, one a line, from standard input:
//   frames N                      run N frames (1/60 s each)
//   open SCENE                    open a scene directly, as a designer does in the editor
//   click NAME[#i] METHOD [ARG]   a button press: the i-th active object NAME gets METHOD(ARG)
//   tap X Y                       a press on board cell (X, Y) for one frame
//   drag NAME#i NAME#j ...        the left button held while the pointer enters each object in turn
//   wheel NAME[#i] N [ctrl]       the pointer over the object, the scroll wheel turned N notches
//   rightclick NAME[#i]           the pointer over the object, a right click
//   hold NAME[#i] FRAMES          the pointer over the object, the left button held for FRAMES frames
//   pause / resume                the app goes to the background / comes back
//   signin no|yes                 the player's answer on the next sign-in screen
//   show                          what the screen holds, in text
// As the device's input, a press reaches nothing while the scene is locked, behind an open popup,
// or on a button whose collider is off. When the game quits or the input ends, the app quits.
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
      if (Application.HasQuit) { Console.WriteLine("the game quit"); break; }
    }
    Engine.Quit();
  }

  static void Do(string[] w)
  {
    switch (w[0])
    {
      case "frames": Engine.RunFrames(int.Parse(w[1])); break;
      case "open": Scene.ChangeTo(w[1]); break;
      case "click": Click(w); break;
      case "tap": Tap(int.Parse(w[1]), int.Parse(w[2])); break;
      case "drag": Drag(w.Skip(1).Select(Find).ToList()); break;
      case "wheel": Wheel(Find(w[1]), int.Parse(w[2]), w.Length > 3 && w[3] == "ctrl"); break;
      case "rightclick": RightClick(Find(w[1])); break;
      case "hold": HoldOver(Find(w[1]), int.Parse(w[2])); break;
      case "pause": paused = true; Engine.ApplicationPause(true); break;
      case "resume": paused = false; Engine.ApplicationPause(false); Engine.RunFrames(1); break;
      case "signin": PriveLio.Context.SocialPlatformBase.NextSignInAnswer = w.Length < 2 || w[1] != "no"; break;
      case "show": Show(); break;
      default: Console.WriteLine("commands: frames N | open SCENE | click NAME[#i] METHOD [ARG] | tap X Y | drag NAME#i NAME#j ... | "
        + "wheel NAME[#i] N [ctrl] | rightclick NAME[#i] | hold NAME[#i] FRAMES | pause | resume | signin no|yes | show"); break;
    }
  }

  static bool paused;

  /// <summary>The i-th active object named NAME, from "NAME[#i]".</summary>
  static GameObject Find(string nameAndIndex)
  {
    var name = nameAndIndex.Split('#');
    int index = name.Length > 1 ? int.Parse(name[1]) : 0;
    var found = Engine.Objects.Where(g => g.name == name[0] && g.activeInHierarchy).ElementAtOrDefault(index);
    if (found == null) throw new ArgumentException("no active object " + nameAndIndex);
    return found;
  }

  /// <summary>Why the device's input can't reach the object (null: it can): the scene lock, an open popup it isn't part of, its own collider off.</summary>
  static string Unreachable(GameObject target)
  {
    if (paused) return "the app is in the background";
    if (Scene.IsLocked) return "the scene is locked";
    if (Scene.IsPopupOpen())
    {
      var popup = Engine.Objects.Last(g => g.name == Scene.CurrentPopup() && g.activeInHierarchy).transform;
      var t = target == null ? null : target.transform;
      while (t != null && t != popup) t = t.parent;
      if (t == null) return "behind the popup " + Scene.CurrentPopup();
    }
    if (target != null && target.GetComponents<Collider>().Any(c => !c.enabled)) return "its collider is off";
    return null;
  }

  static bool Reaches(GameObject target)
  {
    var why = Unreachable(target);
    if (why != null) Console.WriteLine("nothing happens: " + why);
    return why == null;
  }

  static void Click(string[] w)
  {
    var target = Find(w[1]);
    if (!Reaches(target)) return;
    object arg = null;
    if (w.Length > 3) { int n; arg = int.TryParse(w[3], out n) ? (object)n : w[3]; }
    // A handler that takes the pressed tk2dUIItem gets the button's own, as tk2d sends it.
    else if (target.GetComponents<MonoBehaviour>().Select(c => c.GetType().GetMethod(w[2], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
      .Any(m => m != null && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(tk2dUIItem)))
      arg = target.GetComponent<tk2dUIItem>();
    target.SendMessage(w[2], arg);
    Engine.RunFrames(1);
  }

  /// <summary>A press at the screen point of board cell (x, y), block or not: the game's raycast finds what is there.</summary>
  static void Tap(int x, int y)
  {
    var rn = UnityEngine.Object.FindObjectOfType<RNBoardControl>();
    var classic = UnityEngine.Object.FindObjectOfType<BoardControl>();
    if (rn == null && classic == null) { Console.WriteLine("nothing happens: no board"); return; }
    if (rn != null ? RNBlockControl.HasOutRange(x, y) : BlockControl.HasOutRange(x, y)) { Console.WriteLine("nothing happens: off the board"); return; }
    if (!Reaches(null)) return;
    var cell = rn != null ? rn.transform.TransformPoint(RNBlockControl.GetPos(x, y)) : classic.transform.TransformPoint(BlockControl.GetPos(x, y));
    Input.Press((rn != null ? rn.cam : classic.cam).WorldToScreenPoint(cell));
    Engine.RunFrames(1);
  }

  static GameObject pointerOver;

  /// <summary>The pointer leaves the object it is over and enters this one.</summary>
  static void PointTo(GameObject target)
  {
    if (pointerOver == target) return;
    if (pointerOver != null) pointerOver.SendMessage("OnPointerExit", null, SendMessageOptions.DontRequireReceiver);
    pointerOver = target;
    target.SendMessage("OnPointerEnter", null, SendMessageOptions.DontRequireReceiver);
  }

  static void Drag(System.Collections.Generic.List<GameObject> path)
  {
    if (!path.All(Reaches)) return;
    Input.Hold(KeyCode.Mouse0, true);
    foreach (var target in path) { PointTo(target); Engine.RunFrames(1); }
    Input.Hold(KeyCode.Mouse0, false);
  }

  /// <summary>One frame a notch, up for N > 0, down for N < 0; with Left Control held when asked.</summary>
  static void Wheel(GameObject target, int notches, bool ctrl)
  {
    if (!Reaches(target)) return;
    PointTo(target);
    Input.Hold(KeyCode.LeftControl, ctrl);
    for (int i = 0; i < Math.Abs(notches); i++)
    {
      Input.SetAxis("Mouse ScrollWheel", Math.Sign(notches) * 0.1f);
      Engine.RunFrames(1);
    }
    Input.SetAxis("Mouse ScrollWheel", 0);
    Input.Hold(KeyCode.LeftControl, false);
  }

  static void RightClick(GameObject target)
  {
    if (!Reaches(target)) return;
    PointTo(target);
    Input.Press(Input.mousePosition, 1);
    Engine.RunFrames(1);
  }

  static void HoldOver(GameObject target, int frames)
  {
    if (!Reaches(target)) return;
    PointTo(target);
    Input.Hold(KeyCode.Mouse0, true);
    Engine.RunFrames(frames);
    Input.Hold(KeyCode.Mouse0, false);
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
    foreach (var open in Engine.Objects.SelectMany(g => g.GetComponents<LEItem>()).Where(i => i.variants.activeSelf))
      Console.WriteLine("variants open: " + open.name);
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
      + ", achievements shown " + PriveLio.Context.SocialPlatformBase.AchievementsUIShown
      + (Engine.Objects.Any(g => g.name == "signOut" && g.activeInHierarchy) ? ", sign-out button" : Engine.Objects.Any(g => g.name == "signIn" && g.activeInHierarchy) ? ", sign-in button" : ""));
    var boards = PriveLio.Context.SocialPlatformBase.leaderboards.Select(b => b.id).ToList();
    var scores = PriveLio.SocialInfoReporter.Scores.OrderBy(s => boards.Contains(s.Key) ? boards.IndexOf(s.Key) : boards.Count);
    Console.WriteLine("scores: " + string.Join(", ", scores.Select(s => s.Key.Substring(s.Key.LastIndexOf('.') + 1) + " " + s.Value)));
    Console.WriteLine("achievements: " + string.Join(", ", PriveLio.SocialInfoReporter.Achievements.Keys.Select(k => k.Substring(k.LastIndexOf('.') + 1))));
  }
}
