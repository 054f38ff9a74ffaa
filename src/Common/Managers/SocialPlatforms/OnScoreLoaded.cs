/*
 * Declares a void callback type that takes a Unity social-platform IScore.
 */
using UnityEngine.SocialPlatforms;

namespace Common.Managers.SocialPlatforms {

    public delegate void OnScoreLoaded(IScore score);

}
