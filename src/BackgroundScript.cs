/*
 * Sets the attached Image sprite per level and cycles; with 3 sprites, level 4 reuses index 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundScript : MonoBehaviour {
    public Sprite[] bgSprites;

    public void ChangeBackground(int level) {
        GetComponent<Image>().sprite = bgSprites[(level-1) % bgSprites.Length];
    }
}
