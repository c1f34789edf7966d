/*
 * Keeps one persistent audio object alive across scenes and offers play and stop calls for
 * background music and sound effects. Music uses the three AudioSource entries in sounds. Effects
 * are loaded once into a native Android pool at startup and played by the ids that loading
 * returned. Each play call first reads a stored setting, music or sound, and does nothing unless
 * it equals 1; the stop calls skip that check.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later duplicates destroy themselves, so callers reach a
    /// single manager through this field.
    /// </summary>
    public static AudioManager instance;

    public AudioSource[] sounds; // 0 = bgm menu, 1 = bgm game, 2 = bgm game over

    /// <summary>
    /// Ids returned by the native loader, kept in load order; each effect method reads a fixed
    /// index here, so reordering LoadSounds changes which clip each method plays.
    /// </summary>
    public List<int> soundIds;
    public AudioSource source;

    public AudioClip clip_buffy_pop;
    public AudioClip clip_bzzzt;
    public AudioClip clip_swoosh;
    public AudioClip clip_game_over;
    public AudioClip clip_game_over_speech;
    public AudioClip clip_buffy_spawn;
    public AudioClip clip_lose_life;
    public AudioClip clip_comboo;
    public AudioClip clip_click;

    void Awake()
    {
        // A second manager, such as one from reloading the scene that holds it, is removed before
        // it can replace the instance or load the pool again.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
        instance = this;

        soundIds = new List<int>();

        LoadSounds();
    }

    void LoadSounds()
    {
        // Pool size 9 equals the count of effects loaded below.
        AndroidNativeAudio.makePool(9);
        soundIds.Add(AndroidNativeAudio.load("SE/BuffyPop.wav"));
        soundIds.Add(AndroidNativeAudio.load("SE/Bzzzt.mp3"));
        soundIds.Add(AndroidNativeAudio.load("SE/Swoosh.mp3"));
        soundIds.Add(AndroidNativeAudio.load("SE/GameOver.wav"));
        soundIds.Add(AndroidNativeAudio.load("SE/BuffySpawn.wav"));
        soundIds.Add(AndroidNativeAudio.load("SE/LoseLife.wav"));
        // GameOverSpeech is loaded after LoseLife, so it sits at index 6 even though its clip
        // field is declared earlier.
        soundIds.Add(AndroidNativeAudio.load("SE/GameOverSpeech.mp3"));
        soundIds.Add(AndroidNativeAudio.load("SE/Comboo.wav"));
        soundIds.Add(AndroidNativeAudio.load("SE/click.wav"));
    }

    #region BGM Methods
    #region Play
    public void PlayBGMMenu()
    {
        if (SecuredPlayerPrefs.GetInt("music") == 1)
        {
            sounds[0].Play();
        }
    }

    public void PlayBGMGame()
    {
        if (SecuredPlayerPrefs.GetInt("music") == 1)
        {
            sounds[1].Play();
        }
    }

    public void PlayBGMGameOver()
    {
        if (SecuredPlayerPrefs.GetInt("music") == 1)
        {
            sounds[2].Play();
        }
    }
    #endregion

    #region Stop
    public void StopBGMMenu()
    {
        sounds[0].Stop();
    }

    public void StopBGMGame()
    {
        sounds[1].Stop();
    }

    public void StopBGMGameOver()
    {
        sounds[2].Stop();
    }
    #endregion
    #endregion

    #region SE Methods
    public void PlayBuffyPop() {
        if (SecuredPlayerPrefs.GetInt("sound") == 1) {
            AndroidNativeAudio.play(soundIds[0]);
        }
    }

    public void PlayBzzzt() {
        if (SecuredPlayerPrefs.GetInt("sound") == 1) {
            AndroidNativeAudio.play(soundIds[1]);
        }
    }

    public void PlaySwoosh() {
        if (SecuredPlayerPrefs.GetInt("sound") == 1) {
            AndroidNativeAudio.play(soundIds[2]);
        }
    }

    public void PlayGameOver() {
        if (SecuredPlayerPrefs.GetInt("sound") == 1) {
            AndroidNativeAudio.play(soundIds[3]);
        }
    }

    public void PlayBuffySpawn() {
        if (SecuredPlayerPrefs.GetInt("sound") == 1) {
            AndroidNativeAudio.play(soundIds[4]);
        }
    }

    public void PlayLoseLife() {
        if (SecuredPlayerPrefs.GetInt("sound") == 1) {
            AndroidNativeAudio.play(soundIds[5]);
        }
    }

    public void PlayGameOverSpeech() {
        if (SecuredPlayerPrefs.GetInt("sound") == 1) {
            AndroidNativeAudio.play(soundIds[6]);
        }
    }

    public void PlayComboo() {
        if (SecuredPlayerPrefs.GetInt("sound") == 1) {
            AndroidNativeAudio.play(soundIds[7]);
        }
    }

    public void PlayClick() {
        if (SecuredPlayerPrefs.GetInt("sound") == 1) {
            AndroidNativeAudio.play(soundIds[8]);
        }
    }
    #endregion
}
