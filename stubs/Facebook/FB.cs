// Stand-in for the Facebook SDK's FB (a sign-in service): Init calls back at once and marks the SDK
// initialised; ActivateApp only logs. Nothing reaches Facebook.
namespace Facebook.Unity
{
  public delegate void InitDelegate();
  public delegate void HideUnityDelegate(bool isUnityShown);

  public sealed class FB
  {
    public static bool IsInitialized { get; private set; }

    public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
      IsInitialized = true;
      if (onInitComplete != null) onInitComplete();
    }

    public static void ActivateApp() { UnityEngine.Debug.Log("FB.ActivateApp"); }
  }
}
