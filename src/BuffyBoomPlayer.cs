/*
 * Holds run-wide player state in static fields and applies the results of pops, missed targets and
 * level changes to the GameManager scene. Pops record their position, add score and fire a halfway
 * effect once per level; blue pops also count toward a combo. LoseLife marks the life icons in
 * order and ends the game when none remain. LevelUp advances the level, swaps the background and
 * re-arms the halfway check.
 */
using UnityEngine;
using DG.Tweening;

public static class BuffyBoomPlayer {
    public static int score, high_score;

    public static string username = string.Empty;

    public static int lives = 3;
    public static int level = 1;

    public static void PopBuffy(int points, Transform buffyTransform)
    {
        GameManager.instance.CreatePopEffects(buffyTransform);
        // Stored so LevelUp can spawn its effect where the last target was popped.
        GameManager.instance.lastBuffyPoppedPos = buffyTransform.position;
        GameManager.instance.AddScore(points);
        if(!GameManager.instance.levelBarPastHalf)
        {
            // Fires at most once per level, because the flag stays set until LevelUp clears it, so
            // later pops past half the bar do not repeat the effect.
            if(GameManager.instance.progressBarMask.sizeDelta.x >= GameManager.instance.progressBarMaskLength/2)
            {
                GameManager.instance.levelBarPastHalf = true;
                GameManager.instance.CreateEffect(buffyTransform.position, 5, Vector3.zero);
                if(AudioManager.instance != null)
                {
                    AudioManager.instance.PlaySwoosh();
                }
            }
        }
    }
    public static void PopBlue(int points, Transform buffyTransform)
    {
        GameManager.instance.CreatePopEffects(buffyTransform);
        GameManager.instance.lastBuffyPoppedPos = buffyTransform.position;
        GameManager.instance.AddScore(points);
        if (!GameManager.instance.levelBarPastHalf)
        {
            if (GameManager.instance.progressBarMask.sizeDelta.x >= GameManager.instance.progressBarMaskLength / 2)
            {
                GameManager.instance.levelBarPastHalf = true;
                GameManager.instance.CreateEffect(buffyTransform.position, 5, Vector3.zero);
                if(AudioManager.instance != null)
                {
                    AudioManager.instance.PlaySwoosh();
                }
            }
        }
        // With blueCount at 3 and 10 points each, three pops give 10 + 10 + 10 plus a 30 bonus on
        // the third; an escaped blue resets the count to 3.
        GameManager.instance.blueCount--;
        if(GameManager.instance.blueCount == 0)
        {
            GameManager.instance.AddScore(points * 3);
            GameManager.instance.ShowComboScreen();
        }
    }

    public static void LoseLife()
    {
        lives--;
        if(AudioManager.instance != null)
        {
            AudioManager.instance.PlayLoseLife();
        }
        // Icons are marked in order as lives drop from 3 to 2 to 1 to 0; each marked icon pulses
        // to 1.5 scale for 0.1 s, then ResetLifeIcon returns it to 1.
        if (lives == 2)
        {
            GameManager.instance.life1.transform.GetChild(0).gameObject.SetActive(true);
            GameManager.instance.life1.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.1f).OnComplete(()=> { ResetLifeIcon(GameManager.instance.life1.transform); });
        }
        else if (lives == 1)
        {
            GameManager.instance.life2.transform.GetChild(0).gameObject.SetActive(true);
            GameManager.instance.life2.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.1f).OnComplete(() => { ResetLifeIcon(GameManager.instance.life2.transform); });

        }
        else if (lives <= 0)
        {
            GameManager.instance.life3.transform.GetChild(0).gameObject.SetActive(true);
            GameManager.instance.life3.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.1f).OnComplete(() => { ResetLifeIcon(GameManager.instance.life3.transform); });
            GameManager.instance.EndGame();
        }
    }
    static void ResetLifeIcon(Transform icon)
    {
        icon.DOScale(Vector3.one, 0.1f);
    }
    public static void LevelUp()
    {
        Debug.Log("LEVEL UP!");
        // Incremented before ChangeBackground so the sprite is chosen for the new level.
        level++;
        GameManager.instance.bgScript.ChangeBackground(level);
        GameManager.instance.CreateEffect(GameManager.instance.transformUpperBar.position,4, new Vector3(1.6f,0.2f, 0f));
        GameManager.instance.CreateEffect(GameManager.instance.lastBuffyPoppedPos, 6, Vector3.zero);
        GameManager.instance.levelBarPastHalf = false;
    }

}
