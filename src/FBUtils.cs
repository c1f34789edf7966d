using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook login and the friends and global score lists that LeaderBoard shows. Like AudioManager
/// it survives scene loads, so the login and the lists are still there after a game.
/// </summary>
public class FBUtils : MonoBehaviour
{
    public static FBUtils instance;

    public string fbid;
    public List<Highscore> friendsScores = new List<Highscore>();
    public List<Highscore> globalScores = new List<Highscore>();

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
        instance = this;
    }

    public void Login()
    {
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, result =>
        {
            if (FB.IsLoggedIn)
            {
                fbid = AccessToken.CurrentAccessToken.UserId;
                MainMenu.instance.ShowLoadingScreen();
                FB.API("app/scores?fields=score,user", HttpMethod.GET, ScoresCallBack);
            }
        });
    }

    void ScoresCallBack(IGraphResult result)
    {
        if (result.Error != null)
        {
            Debug.Log(result.Error);
            MainMenu.instance.HideLoadingScreen();
            return;
        }

        friendsScores = ReadScores((List<object>) result.ResultDictionary["friends"]);
        globalScores = ReadScores((List<object>) result.ResultDictionary["global"]);
        LeaderBoard.instance.ShowLeaderBoard();
    }

    /// <summary>
    /// Entries as LeaderBoard.getScoreCallBack reads them, in descending score order, ranked from 1.
    /// </summary>
    List<Highscore> ReadScores(List<object> scoredatalist)
    {
        var scores = new List<Highscore>();
        foreach (object obj in scoredatalist)
        {
            var entry = (Dictionary<string, object>) obj;
            var user = (Dictionary<string, object>) entry["user"];
            scores.Add(new Highscore(user["name"].ToString(), System.Convert.ToInt32(entry["score"])) { fbid = user["id"].ToString() });
        }

        scores.Sort((a, b) => b.score.CompareTo(a.score));
        for (int i = 0; i < scores.Count; i++)
        {
            Highscore ranked = scores[i];
            ranked.rank = i + 1;
            scores[i] = ranked;
        }
        return scores;
    }
}
