using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

[System.Serializable]
public class UserScore
{
    public int rank;
    public string fbid;
    public string username;
    public int score;
}

/// <summary>
/// Facebook login and the friends and global score lists that LeaderBoard shows. Like AudioManager
/// it survives scene loads, so the login and the lists are still there after a game.
/// </summary>
public class FBUtils : MonoBehaviour
{
    public static FBUtils instance;

    public string fbid;
    public List<UserScore> friendsScores = new List<UserScore>();
    public List<UserScore> globalScores = new List<UserScore>();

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
    List<UserScore> ReadScores(List<object> scoredatalist)
    {
        var scores = new List<UserScore>();
        foreach (object obj in scoredatalist)
        {
            var entry = (Dictionary<string, object>) obj;
            var user = (Dictionary<string, object>) entry["user"];
            scores.Add(new UserScore { fbid = user["id"].ToString(), username = user["name"].ToString(), score = System.Convert.ToInt32(entry["score"]) });
        }

        scores.Sort((a, b) => b.score.CompareTo(a.score));
        for (int i = 0; i < scores.Count; i++)
        {
            scores[i].rank = i + 1;
        }
        return scores;
    }
}
