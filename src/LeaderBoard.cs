/*
 * Fills a leaderboard panel from score lists held by FBUtils, switching between a friends view and
 * a global view, and loads the player's profile picture once. The panel is hidden by zero scale
 * instead of deactivation, so friendsShowing survives a close and ShowLeaderBoard reopens the last
 * view. Each rebuild destroys the rows in grid, adds one UserScorePanel per entry, writes the
 * player's own rank to highscoreText and hides the MainMenu loading screen. getScoreCallBack
 * builds rows from a raw Facebook scores response instead.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct Highscore
{
    public string username;
    public int score;
    public int rank;
    public string fbid;

    public Highscore(string _username, int _score)
    {
        username = _username;
        score = _score;
    }
}

public class LeaderBoard : MonoBehaviour
{
    public static LeaderBoard instance;
    
    private HighScores highscoreManager;

    public GameObject userPanelPrefab;

    public Transform grid;
    public GameObject fbPanel;
    public GameObject userScorePanelPrefab;
    public Text highscoreText;
    public Image bg;
    public Sprite[] bgSprites;

    public RawImage profilePic;

    /// <summary>
    /// Set when the player's fbid appears in the list being drawn; otherwise highscoreText falls
    /// back to the locally saved high score.
    /// </summary>
    private bool isInList = false;
    private bool friendsShowing = false;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Reopens the panel by restoring its scale. A logged-in player gets the last chosen tab
    /// rebuilt with force, so newer data appears; a logged-out player sees only fbPanel.
    /// </summary>
    public void ShowLeaderBoard()
    {
        transform.localScale = Vector3.one;
        
        fbPanel.SetActive(false);
            
        if (FB.IsLoggedIn)
        {
            StartCoroutine(getProfilePic(FBUtils.instance.fbid));
            
            if(friendsShowing)
            {
                ShowFriendsScores(true);
            }
            else
            {
                ShowGlobalScores(true);
            }
        }
        else
        {
           fbPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Rebuilds only when switching from the global tab or when forced, so pressing the active tab
    /// again does nothing.
    /// </summary>
    public void ShowFriendsScores(bool force = false)
    {
        if (force || !friendsShowing)
        {
            friendsShowing = true;
            grid.localPosition = new Vector3(0,-2000,0);
            StartCoroutine(getProfilePic(FBUtils.instance.fbid));
        
            bg.sprite = bgSprites[0];
            
            foreach(Transform child in grid)
            {
                Destroy(child.gameObject);
            }

            isInList = false;
        
            for (int i = 0; i < FBUtils.instance.friendsScores.Count; i++)
            {
                var g = Instantiate(userScorePanelPrefab);
                g.transform.SetParent(grid, false);
                var userScorePanel = g.GetComponent<UserScorePanel>();

                userScorePanel.numberText.text = FBUtils.instance.friendsScores[i].rank + ".";
                // Matching by fbid finds the player's own row; with duplicates, the last match
                // sets the text.
                if (FBUtils.instance.friendsScores[i].fbid == FBUtils.instance.fbid)
                {
                    highscoreText.text = FBUtils.instance.friendsScores[i].rank + ".   " + FBUtils.instance.friendsScores[i].score;
                    isInList = true;
                }

                userScorePanel.usernameText.text = FBUtils.instance.friendsScores[i].username;
                userScorePanel.scoreText.text = FBUtils.instance.friendsScores[i].score.ToString();
                userScorePanel.Init(FBUtils.instance.friendsScores[i].fbid);
                        
                userScorePanel.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
            }
        
            // Rank shown as "-" with the saved high score when the player isn't in the list.
            if (!isInList)
            {
                highscoreText.text = "-   " + SecuredPlayerPrefs.GetInt("high_score");
            }
            
            MainMenu.instance.HideLoadingScreen();
        }
       
    }
    
    public void ShowGlobalScores(bool force = false)
    {
        // Works like ShowFriendsScores on FBUtils.globalScores, rebuilding only when switching
        // from friends or when forced, and it doesn't request the profile picture.
        if (force || friendsShowing)
        {
            friendsShowing = false;
            
            grid.localPosition = new Vector3(0,-5000,0);
            bg.sprite = bgSprites[1];
            
            foreach(Transform child in grid)
            {
                Destroy(child.gameObject);
            }
            
            isInList = false;
        
            for (int i = 0; i < FBUtils.instance.globalScores.Count; i++)
            {
                var g = Instantiate(userScorePanelPrefab);
                g.transform.SetParent(grid, false);
                var userScorePanel = g.GetComponent<UserScorePanel>();

                userScorePanel.numberText.text = FBUtils.instance.globalScores[i].rank + ".";
                if (FBUtils.instance.globalScores[i].fbid == FBUtils.instance.fbid)
                {
                    highscoreText.text = FBUtils.instance.globalScores[i].rank + ".   " + FBUtils.instance.globalScores[i].score;
                    isInList = true;
                }

                userScorePanel.usernameText.text = FBUtils.instance.globalScores[i].username;
                userScorePanel.scoreText.text = FBUtils.instance.globalScores[i].score.ToString();
                userScorePanel.Init(FBUtils.instance.globalScores[i].fbid);
                        
                userScorePanel.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
            }
            
            if (!isInList)
            {
                highscoreText.text = "-   " + SecuredPlayerPrefs.GetInt("high_score");
            }
            
            MainMenu.instance.HideLoadingScreen();
        }
      
    }
    
    /// <summary>
    /// Downloads the picture only while profilePic isn't at scale one. A successful load tweens it
    /// to one, so later calls skip the request, while a failure leaves the scale so the next call
    /// retries. The WWW object is disposed either way.
    /// </summary>
    private IEnumerator getProfilePic(string _fbid)
    {
        if (profilePic.transform.localScale != Vector3.one)
        {
            string url = "https://graph.facebook.com/" + _fbid + "/picture?type=square&height=128&width=128";
            WWW image = new WWW(url);
            
            Texture2D picTexture = new Texture2D(128, 128, TextureFormat.DXT5, false);
            yield return image;
            
            if (image.error == null)
            {
                image.LoadImageIntoTexture(picTexture);
                profilePic.texture = picTexture;
                profilePic.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
            }
            image.Dispose();
        }
    }

    /// <summary>
    /// Hiding by scale keeps the GameObject and its fields alive for the next ShowLeaderBoard.
    /// </summary>
    public void OnLeaderBoardCloseButtonClicked()
    {
        transform.localScale = Vector3.zero;
    }

    //FB METHODS
    public void getScoreCallBack(IResult result)
    {
        // The result must contain "friends" as a list of entries, each holding "score" and a
        // "user" map with "name" and "id". Without it (a failed request) the rows are kept and only
        // the loading screen is hidden.
        var dict = result.ResultDictionary;
        if (dict == null || !dict.ContainsKey("friends"))
        {
            Debug.Log(result.RawResult);
            MainMenu.instance.HideLoadingScreen();
            return;
        }
        List<object> scoredatalist = (List<object>) dict["friends"];
        for (int i = 0; i < scoredatalist.Count; i++)
        {
            Debug.Log(i + " " + scoredatalist[i]);
        }

        // Old rows are cleared only after the response has passed the check above.
        foreach(Transform child in grid)
        {
            Destroy(child.gameObject);
        }
        
        foreach (object obj in scoredatalist)
        {
            var entry = (Dictionary<string, object>) obj;
            var user = (Dictionary<string, object>) entry["user"];
            Debug.Log(user["name"].ToString() + " , " + entry["score"].ToString());
            GameObject userObj = Instantiate(userScorePanelPrefab);
            userObj.transform.SetParent(grid, false);
            // Rows are wired through the prefab's child names "NameText", "ScoreText" and
            // "ProfilePic" instead of through UserScorePanel.
            Transform name = userObj.transform.Find("NameText");
            Transform score = userObj.transform.Find("ScoreText");
            Transform pic = userObj.transform.Find("ProfilePic");
            Text uName = name.GetComponent<Text>();
            Text uScore = score.GetComponent<Text>();
            Image uAvatar = pic.GetComponent<Image>();
            uName.text = user["name"].ToString();
            uScore.text = entry["score"].ToString();
            // Each avatar comes from its own asynchronous request; the lambda captures this row's
            // uAvatar, and the sprite rect matches the 100 by 100 size asked for.
            FB.API(user["id"].ToString() + "/picture?width=100&height=100", HttpMethod.GET, picResult =>
            {
                if (picResult.Error != null)
                {
                    Debug.Log(picResult.RawResult);
                }
                else
                {
                    uAvatar.sprite = Sprite.Create(picResult.Texture,new Rect(0,0,100,100), Vector2.zero);
                }
            });
        }

        // The loading screen is hidden without waiting for the avatar requests to finish.
        MainMenu.instance.HideLoadingScreen();
    }
}
