// Stand-in for the Spine runtime's SkeletonAnimation: holds the name of the animation playing.
namespace Spine.Unity
{
  public class SkeletonRenderer : UnityEngine.MonoBehaviour { }

  public class SkeletonAnimation : SkeletonRenderer
  {
    public string AnimationName { get; set; }
  }
}
