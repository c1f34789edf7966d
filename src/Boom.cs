/*
 * Drives a bomb target that counts down the shared lifetime and pauses while a combo is active.
 * Clicking it ends the game at once. Letting it expire shrinks it away and then awards its points.
 */
using UnityEngine;
using DG.Tweening;

public class Boom : MonoBehaviour
{
    private int points;
    private float lifeTime;
    private float currentLifeTime;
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
            if (currentLifeTime <= 0)
            {
                BoomEscape();
            }
        }
    }
    #endregion

    void BoomEscape()
    {
        isEscaping = true;
        transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack).OnComplete(DestroyBoom);
    }
    /// <summary>
    /// Runs when the shrink tween finishes, so the score is added only after the bomb has fully
    /// shrunk.
    /// </summary>
    void DestroyBoom()
    {
        GameManager.instance.AddScore(points);
        Destroy(gameObject);
    }

    public void OnClick()
    {
        GameManager.instance.EndGame();
    }
}
