/*
 * Init asks the Graph API for the user's 100 × 100 picture; on success it becomes the avatar's
 * sprite, cut from the full 100 × 100 rect, and on an error the raw result is logged and the
 * avatar is left as it was.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One leaderboard row: rank, name, score and the user's picture.
/// </summary>
public class UserScorePanel : MonoBehaviour
{
    public Text numberText;
    public Text usernameText;
    public Text scoreText;
    public Image avatar;

    public void Init(string fbid)
    {
        FB.API(fbid + "/picture?width=100&height=100", HttpMethod.GET, picResult =>
        {
            if (picResult.Error != null)
            {
                Debug.Log(picResult.RawResult);
            }
            else
            {
                avatar.sprite = Sprite.Create(picResult.Texture, new Rect(0, 0, 100, 100), Vector2.zero);
            }
        });
    }
}
