// Stand-in for Unity's Social.localUser: signed in when the social platform stand-in is.
namespace UnityEngine.SocialPlatforms
{
  public interface ILocalUser
  {
    bool authenticated { get; }
  }
}

namespace UnityEngine
{
  public class Social
  {
    class LocalUser : SocialPlatforms.ILocalUser
    {
      public bool authenticated { get { return PriveLio.Context.SocialPlatformBase.Authenticated; } }
    }

    public static SocialPlatforms.ILocalUser localUser { get; } = new LocalUser();
  }
}
