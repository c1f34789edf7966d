using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Main scene menu: plays the menu music, starts a fresh game and switches music and sound.
/// </summary>
public class MainMenu : MonoBehaviour
{
    public static MainMenu instance;

    // Shown while the scores load after a Facebook login.
    public GameObject loadingScreen;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        AudioManager.instance.PlayBGMMenu();
    }

    public void ShowLoadingScreen()
    {
        loadingScreen.SetActive(true);
    }

    public void HideLoadingScreen()
    {
        loadingScreen.SetActive(false);
    }

    /// <summary>
    /// The player's state is static, so it is reset here before each game.
    /// </summary>
    public void OnPlayButtonClicked()
    {
        AudioManager.instance.PlayClick();
        BuffyBoomPlayer.score = 0;
        BuffyBoomPlayer.lives = 3;
        BuffyBoomPlayer.level = 1;
        SceneManager.LoadScene("Game");
    }

    public void OnMusicButtonClicked()
    {
        AudioManager.instance.PlayClick();
        if (SecuredPlayerPrefs.GetInt("music") == 1)
        {
            SecuredPlayerPrefs.SetInt("music", 0);
            AudioManager.instance.StopBGMMenu();
        }
        else
        {
            SecuredPlayerPrefs.SetInt("music", 1);
            AudioManager.instance.PlayBGMMenu();
        }
    }

    public void OnSoundButtonClicked()
    {
        AudioManager.instance.PlayClick();
        SecuredPlayerPrefs.SetInt("sound", SecuredPlayerPrefs.GetInt("sound") == 1 ? 0 : 1);
    }
}
