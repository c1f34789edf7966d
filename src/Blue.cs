/*
 * Drives a blue target that counts down twice the shared lifetime and pauses while a combo is
 * active. Left alone, it shrinks away and then resets the shared blue counter to 3. Clicked, it
 * plays the pop sound, hands scoring and the combo count to BuffyBoomPlayer.PopBlue, and destroys
 * itself.
 */
using UnityEngine;
using DG.Tweening;

public class Blue : MonoBehaviour
{
    private float lifeTime;
    private float currentLifeTime;
    private int points;
    private bool isEscaping;

    #region Accessors
    public int Points
    {
        get
        {
            return points;
        }

        set
        {
            points = value;
        }
    }

    public float LifeTime
    {
        get
        {
            return lifeTime;
        }

        set
        {
            lifeTime = value;
        }
    }
    #endregion

    #region MonoBehaviour

    void Start()
    {
        lifeTime = currentLifeTime = GameManager.instance.globalLifeTime*2;
    }

    void Update()
    {
        if (!GameManager.instance.comboIsActive && !isEscaping)
        {
            currentLifeTime -= Time.deltaTime;
            if (currentLifeTime <= 0)
            {
                BlueEscape();
            }
        }
    }
    #endregion

    void BlueEscape()
    {
        // Set before the 0.2 s shrink so Update stops counting down and the tween starts only
        // once.
        isEscaping = true;
        transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack).OnComplete(DestroyBlue);
    }
    void DestroyBlue()
    {
        GameManager.instance.blueCount = 3;
        Destroy(gameObject);
    }

    public void OnClick()
    {
        if (AudioManager.instance != null)
        {
            AudioManager.instance.PlayBuffyPop();
        }
        BuffyBoomPlayer.PopBlue(points, transform);
        Destroy(gameObject);
    }
}
