/*
 * Runs one round of the pop game. Update counts down a spawn timer and picks a normal, boom or
 * blue spawn from two shifting percentages. Each spawn also speeds the game up, and Update then
 * raycasts touches and the held mouse button into the OnClick of the tapped object. Popped objects
 * call back through the static instance into AddScore, the effect methods, ShowComboScreen and
 * EndGame. The comboIsActive and gameIsOver flags pause spawning and input, and EndGame starts
 * coroutines that end with an interstitial ad and a reload of the "Main" scene.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using GoogleMobileAds.Api;
using System.Collections;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can reach it from Start onward; the manager of a newly loaded
    /// scene overwrites it.
    /// </summary>
    public static GameManager instance;
    
    [HideInInspector]
    public int progressBarMaskLength = 582;
    
    public bool userInteractionIsEnabled = true;
    
    /// <summary>
    /// Reused buffer for the current frame's touches, indexed by touch number in Update.
    /// </summary>
    private readonly Touch[] touches = new Touch[10];

    public GameObject[] popPrefabs;
    public Transform popHolder;
    public Transform effectHolder;
    /// <summary>
    /// Seconds between spawns; Update lowers it by 0.002 per spawn until the lifetime floor is
    /// reached, then sets it to 0.35.
    /// </summary>
    public float globalSpawnInterval;

    /// <summary>
    /// Countdown to the next spawn, reset to globalSpawnInterval after each spawn.
    /// </summary>
    private float spawnTimeLeft;
    
    public float globalLifeTime;
    
    /// <summary>
    /// Point value copied into each new spawn; Update adds the current level to it on every spawn,
    /// so later spawns carry more points.
    /// </summary>
    public int globalPoints;
    /// <summary>
    /// Percent chance, compared against a 0 to 100 roll, that a spawn is a boom; see the selection
    /// in Update.
    /// </summary>
    public float greenChance = 0f;
    public float blueChance;
    public int blueCount = 0;
    public RectTransform progressBarMask;
    public Text scoreText;
    public GameObject life1;
    public GameObject life2;
    public GameObject life3;
    public GameObject gameOverScreen;

    public bool gameIsOver;
    
    public BackgroundScript bgScript;
    
    /// <summary>
    /// Score thresholds with index level minus 1; passing the current entry levels up, and the bar
    /// measures progress between consecutive entries.
    /// </summary>
    public int[] levelScores;

    public GameObject[] effectArr;
    
    public Transform transformUpperBar;
    
    public bool levelBarPastHalf;
    
    public Vector3 lastBuffyPoppedPos = Vector3.zero;
    
    public Image comboBG;
    public Image comboImage;
    public bool comboIsActive;
    
    public GameObject highScorePanel;
    public Text newHighScoreText;
    
    private InterstitialAd interstitial;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Initialize the Google Mobile Ads SDK.
        string appId = "YOUR_ADMOB_APP_ID";
        MobileAds.Initialize(appId);

        RequestInterstitial();

        // The first spawn waits one full interval after the scene starts.
        spawnTimeLeft = globalSpawnInterval;
        
        AudioManager.instance.StopBGMMenu();
        AudioManager.instance.PlayBGMGame();
    }
    
    /// <summary>
    /// Builds a fresh InterstitialAd and starts loading it; ReturnToMenu calls this again after
    /// showing, so the field always holds the latest request.
    /// </summary>
    private void RequestInterstitial()
    {
        string id = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        // Initialize an InterstitialAd.
        this.interstitial = new InterstitialAd(id);

        // Load an interstitial ad.
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    private void SpawnBuffy()
    {
        // The int overload excludes the maximum, so one of the first four prefabs is picked; slots
        // 4 and 5 are used for blues and booms.
        var prefabIndex = Random.Range(0, 4);
        
        var theBuffy = Instantiate(popPrefabs[prefabIndex], Vector3.zero, Quaternion.identity, popHolder);
        
        FindEmptyPlaceToPut(theBuffy.transform);
        
        theBuffy.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack);

        // Points are copied from globalPoints at spawn time, so later increases don't reach
        // objects already on screen.
        theBuffy.GetComponent<Buffy>().Points = globalPoints;

        if (AudioManager.instance != null)
        {
            AudioManager.instance.PlayBuffySpawn();
        }
    }
    
    private void SpawnBoom()
    {
        var theBoom = Instantiate(popPrefabs[5], Vector3.zero, Quaternion.identity, popHolder);

        FindEmptyPlaceToPut(theBoom.transform);
        
        theBoom.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack);

        theBoom.GetComponent<Boom>().Points = globalPoints;

        if (AudioManager.instance != null)
        {
            AudioManager.instance.PlayBuffySpawn();
        }
    }
    
    /// <summary>
    /// Spawns three blues, each placed away from everything already in popHolder, plays the spawn
    /// sound once and sets blueCount to 3.
    /// </summary>
    private void SpawnBlues()
    {
        var theBlue = Instantiate(popPrefabs[4], Vector3.zero, Quaternion.identity, popHolder);
        
        FindEmptyPlaceToPut(theBlue.transform);
        
        theBlue.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack);

        theBlue.GetComponent<Blue>().Points = globalPoints;
        
        var theBlue2 = Instantiate(popPrefabs[4], Vector3.zero, Quaternion.identity, popHolder);
        
        FindEmptyPlaceToPut(theBlue2.transform);
        
        theBlue2.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack);
        
        theBlue2.GetComponent<Blue>().Points = globalPoints;
        
        var theBlue3 = Instantiate(popPrefabs[4], Vector3.zero, Quaternion.identity, popHolder);
        
        FindEmptyPlaceToPut(theBlue3.transform);
        
        theBlue3.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack);
        
        theBlue3.GetComponent<Blue>().Points = globalPoints;

        if (AudioManager.instance != null)
        {
            AudioManager.instance.PlayBuffySpawn();
        }
        
        blueCount = 3;
    }

    /// <summary>
    /// Places the bubble at a random local point in a fixed rectangle and retries while the nearest
    /// other object is closer than 0.8 world units. A distance of 0 is accepted, and the 100
    /// returned when nothing else exists ends the search at once.
    /// </summary>
    void FindEmptyPlaceToPut(Transform bubble)
    {
        bubble.localPosition = new Vector3(Random.Range(-600, 600), Random.Range(-1100, 900),0);
        
        var distance = FindClosestDistance(bubble);

        if(distance < 0.8f && distance > 0)
            FindEmptyPlaceToPut(bubble);
    }
    
    /// <summary>
    /// Nearest world-space distance from bubble to any other child of popHolder, skipping bubble
    /// itself; starting at 100 makes an otherwise empty holder return 100.
    /// </summary>
    float FindClosestDistance(Transform bubble)
    {
        var closestDistance = 100f;
        
        for(int i = 0; i < popHolder.childCount; i++)
        {
            if (bubble != popHolder.GetChild(i))
            {
                closestDistance = Mathf.Min(closestDistance, Vector3.Distance(bubble.position, popHolder.GetChild(i).position));
            }
        }
        return closestDistance;
    }
    
    /// <summary>
    /// Levels up only when the score strictly passes the current threshold, and the bar is
    /// recalculated after that check so it measures against the new level's range.
    /// </summary>
    public void AddScore(int points)
    {
        BuffyBoomPlayer.score += points;

        scoreText.text = BuffyBoomPlayer.score.ToString();

        if (BuffyBoomPlayer.score > levelScores[BuffyBoomPlayer.level - 1])
        {
            BuffyBoomPlayer.LevelUp();
        }
        
        CalculateProgressBarPosition();
    }
    
    public void CreatePopEffects(Transform targetTransform)
    {
        // Random.Range(1, 4) picks effect 1, 2 or 3, effect 0 is always added too, and both sit at
        // z minus 1 relative to the popped object.
        var effect = Instantiate(effectArr[Random.Range(1, 4)], effectHolder);
        var effect2 = Instantiate(effectArr[0], effectHolder);

        effect.transform.position = targetTransform.position + new Vector3(0,0,-1);
        effect2.transform.position = targetTransform.position + new Vector3(0,0,-1);
            
        Destroy(effect, 0.5f);
        Destroy(effect2, 0.3f);
    }
    
    public void CreateEffect(Vector3 targetPos, int index, Vector3 offset)
    {
        var effect = Instantiate(effectArr[index], effectHolder);

        effect.transform.position = targetPos + new Vector3(0,0,-1) + offset;
            
        Destroy(effect, 0.5f);
    }
    
    /// <summary>
    /// Tweens the mask width to the share of the current level's score range covered. Example: at
    /// level 2 with thresholds 100 and 300 and a score of 200, (200 - 100) / (300 - 100) = 0.5,
    /// giving 291 when the length is 582. The 1f factor forces float division.
    /// </summary>
    void CalculateProgressBarPosition()
    {
        if (BuffyBoomPlayer.level == 1)
        {
           progressBarMask.DOSizeDelta(new Vector2((1f * BuffyBoomPlayer.score / levelScores[0]) * progressBarMaskLength, 100), 0.5f);
        }
        else
        {
            progressBarMask.DOSizeDelta(new Vector2(((1f*BuffyBoomPlayer.score - levelScores[BuffyBoomPlayer.level - 2]) / (levelScores[BuffyBoomPlayer.level - 1] - levelScores[BuffyBoomPlayer.level - 2])) * progressBarMaskLength, 100), 0.5f);
        }
    }

    private void Update()
    {
        if (!gameIsOver && !comboIsActive)
        {
            if (spawnTimeLeft > 0)
            {
                spawnTimeLeft -= Time.deltaTime;
            }
            else
            {       
                // Each spawn shortens lifetime by 0.01 and the interval by 0.002 until lifetime
                // reaches 0.6; after that both are pinned at 0.6 and 0.35. From a lifetime of 1.0,
                // about 40 spawns reach the floor.
                if (globalLifeTime > 0.6f)
                {
                    globalLifeTime -= 0.01f;
                    globalSpawnInterval -= 0.002f;
                }
                else
                {
                    globalLifeTime = 0.6f;
                    globalSpawnInterval = 0.35f;
                }
            
                globalPoints += BuffyBoomPlayer.level;
            
                spawnTimeLeft = globalSpawnInterval;

                // Boom is rolled first and blue only when boom misses. A boom lowers greenChance
                // by 5, not below 0, and a normal spawn raises it by 1; both raise blueChance by
                // 0.5.
                if (Random.Range(0f, 100f) < greenChance)
                {
                    SpawnBoom();
                    
                    greenChance = Mathf.Max(greenChance - 5f, 0);
                    blueChance += 0.5f;
                    
                }
                else if (Random.Range(0f, 100f) < blueChance)
                {
                    SpawnBlues();
                    
                    // Rolls start at 0 and must be below the chance, so restarting at -3 and
                    // adding 0.5 per later spawn means the next seven spawns can't be blues.
                    blueChance = -3;
                    greenChance++;
                }
                else
                {
                    SpawnBuffy();
                    
                    greenChance++;
                    blueChance+= 0.5f;
                }
            }

            // Input is read only while the round runs and no combo is showing.
            if (userInteractionIsEnabled)
            {
                // Each touch is raycast every frame it exists, not only when it begins, so a held
                // finger keeps calling OnClick on whatever lies under it.
                for (int i = 0; i < Input.touchCount; ++i)
                {
                    touches[i] = Input.touches[i];
                    // A zero-length ray returns the collider under the point. Only the "Buffy",
                    // "Boom" and "Blue" tags are acted on.
                    var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touches[i].position), Vector2.zero);
                    if (hit.collider != null && hit.collider.tag == "Buffy")
                        hit.collider.GetComponent<Buffy>().OnClick();

                    else if (hit.collider != null && hit.collider.tag == "Boom")
                    {
                        hit.collider.GetComponent<Boom>().OnClick();
                    }
                    else if (hit.collider != null && hit.collider.tag == "Blue")
                        hit.collider.GetComponent<Blue>().OnClick();
                }

                // Same tag dispatch as touches, run every frame the left button is held.
                if (Input.GetMouseButton(0))
                {
                    RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
                    if (hit.collider != null && hit.collider.tag == "Buffy")
                        hit.collider.GetComponent<Buffy>().OnClick();
                    
                    else if (hit.collider != null && hit.collider.tag == "Boom")
                        hit.collider.GetComponent<Boom>().OnClick();

                    else if (hit.collider != null && hit.collider.tag == "Blue")
                        hit.collider.GetComponent<Blue>().OnClick();
                }   
            }
        }
    }

    /// <summary>
    /// Starts the coroutine by name, so the string must match the method name.
    /// </summary>
    public void ShowComboScreen()
    {
        StartCoroutine("ShowComboScreenCR");
    }
    
    /// <summary>
    /// comboIsActive halts spawning and input for the whole sequence: 1.8 seconds of waits plus the
    /// 0.5 second slide. Only EndCombo, run when the slide finishes, clears it. The numbers passed
    /// to CreateEffect are indexes into effectArr.
    /// </summary>
    IEnumerator ShowComboScreenCR()
    {
        comboIsActive = true;
        
        CreateEffect(Vector3.zero, 10, Vector3.zero);
        CreateEffect(Vector3.zero, 8, Vector3.zero);
        
        if (AudioManager.instance != null)
        {
            AudioManager.instance.PlaySwoosh();
        }
        
        yield return new WaitForSeconds(0.5f);
        
        CreateEffect(Vector3.zero, 9, Vector3.zero);

        comboBG.enabled = true;
        
        // The image starts at 50 times size and elastically shrinks to normal.
        comboImage.GetComponent<RectTransform>().localScale = new Vector3(50,50,50);
        comboImage.enabled = true;
        comboImage.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutElastic);
        
        yield return new WaitForSeconds(0.3f);
        
        comboImage.transform.DOLocalRotate(new Vector3(0,0,-10), 1f);
        
        CreateEffect(Vector3.zero, 11, Vector3.zero);
        if (AudioManager.instance != null)
        {
            AudioManager.instance.PlayBzzzt();
            AudioManager.instance.PlayComboo();
        }
        
        yield return new WaitForSeconds(1f);

        // EndCombo runs when the slide completes, while the background is hidden right away.
        comboImage.transform.DOLocalMoveY(-2000f, 0.5f).OnComplete(EndCombo);
        
        CreateEffect(Vector3.zero, 9, Vector3.zero);
        if (AudioManager.instance != null)
        {
            AudioManager.instance.PlaySwoosh();
        }
        
        comboBG.enabled = false;
    }
    
    /// <summary>
    /// Resets the image's position, rotation and enlarged scale so the next combo starts from the
    /// same state.
    /// </summary>
    private void EndCombo()
    {
        comboIsActive = false;
        comboImage.enabled = false;
        comboImage.transform.localPosition = Vector3.zero;
        comboImage.transform.localRotation = Quaternion.identity;
        comboImage.transform.localScale = new Vector3(50,50,50);
    }
    
    /// <summary>
    /// Saves a new high score, disables input, destroys every object in popHolder, then runs the
    /// game-over screen and the return to menu side by side.
    /// </summary>
    public void EndGame()
    {
        
        // Only a strictly higher score is saved; ShowHighScorePanel reads
        // BuffyBoomPlayer.high_score half a second later.
        if(BuffyBoomPlayer.score > SecuredPlayerPrefs.GetInt("high_score"))
        {
            SecuredPlayerPrefs.SetInt("high_score",BuffyBoomPlayer.score);
            BuffyBoomPlayer.high_score = BuffyBoomPlayer.score;
            StartCoroutine("ShowHighScorePanel");
        }

        userInteractionIsEnabled = false;
        
        gameIsOver = true;
        
        foreach(Transform child in popHolder)
        {
            Destroy(child.gameObject);
        }
        
        StartCoroutine("ShowGameOverScreen");
        
        StartCoroutine("ReturnToMenu");
    }

    IEnumerator ShowHighScorePanel()
    {
        yield return new WaitForSeconds(0.5f);
        newHighScoreText.text = BuffyBoomPlayer.high_score.ToString();
        highScorePanel.SetActive(true);
    }

    /// <summary>
    /// Plays the game-over sound and effects 7, 8, 1 and 9 in a staggered order over about 0.5
    /// seconds before showing the screen.
    /// </summary>
    IEnumerator ShowGameOverScreen()
    {
        if (AudioManager.instance != null)
        {
            AudioManager.instance.PlayGameOver();
        }

        
        CreateEffect(Vector3.zero, 7, Vector3.zero);
        
        yield return new WaitForSeconds(0.2f);
        
        CreateEffect(Vector3.zero, 8, Vector3.zero);
        
        yield return new WaitForSeconds(0.1f);
        
        if (AudioManager.instance != null)
        {
            AudioManager.instance.PlaySwoosh();
        }
        
        yield return new WaitForSeconds(0.1f);
        
        CreateEffect(Vector3.zero, 1, Vector3.zero);
        CreateEffect(Vector3.zero, 9, Vector3.zero);
        
        yield return new WaitForSeconds(0.1f);
            
        if (AudioManager.instance != null)
        {
            AudioManager.instance.PlayBzzzt();
        }
        
        gameOverScreen.SetActive(true);
        
        AudioManager.instance.PlayGameOverSpeech();
    }

    /// <summary>
    /// Switches music at once. After 3 seconds it shows the interstitial only if it has loaded,
    /// requests the next one and reloads "Main".
    /// </summary>
    IEnumerator ReturnToMenu()
    {
        if (AudioManager.instance != null)
        {
            AudioManager.instance.StopBGMGame();
            AudioManager.instance.PlayBGMGameOver();
        }
        yield return new WaitForSeconds(3f);
        
        if (AudioManager.instance != null)
        {
            AudioManager.instance.StopBGMGameOver();
        }
        
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        
        RequestInterstitial();
        
        SceneManager.LoadScene("Main");
    }
}
