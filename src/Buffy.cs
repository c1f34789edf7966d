/*
 * Drives the main target, which counts down the shared lifetime and pauses while a combo is active
 * or once escaping begins. If the timer runs out, it shrinks over 0.2 s and then costs a life. If
 * it is clicked first, it plays the pop sound, passes its points and position to
 * BuffyBoomPlayer.PopBuffy, and is destroyed at once.
 */
using UnityEngine;
using DG.Tweening;

public class Buffy : MonoBehaviour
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
        lifeTime = currentLifeTime = GameManager.instance.globalLifeTime;
    }

    void Update()
    {
        if (!GameManager.instance.comboIsActive && !isEscaping)
        {
            currentLifeTime -= Time.deltaTime;
            if(currentLifeTime <= 0)
            {
                BuffyEscape();
            }
        }
    }
    #endregion

    void BuffyEscape()
    {
        isEscaping = true;
        transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack).OnComplete(DestroyBuffy);
    }
    void DestroyBuffy()
    {
        // The life is lost only when the tween completes, after the target has shrunk from view.
        BuffyBoomPlayer.LoseLife();
        Destroy(gameObject);
    }

    public void OnClick()
    {
        if (AudioManager.instance != null)
        {
            AudioManager.instance.PlayBuffyPop();
        }
        BuffyBoomPlayer.PopBuffy(points, transform);
        Destroy(gameObject);
    }
}
