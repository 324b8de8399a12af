/*
 * Plain user record holding a name and id, with a self check.
 */
namespace Assets.Scripts.Framework.Services.Facebook {
  public class FBUser {
    public string Name, Id;

    public bool IsSelf() {
      return Id == FB.UserId;
    }
  }
}
