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
  }

  static void ShowStageList() { }

  static void ShowClassicBoard() { }

  static void ShowRNStageList() { }

  static void ShowRNBoard() { }

  static void ShowEpisodeMap() { }

  static void ShowResult() { }

  static void ShowEditor() { }
}
