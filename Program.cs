// The start: does the Unity host's part. It builds the "Main" and "Game" scenes in code with blank
// placeholder art, loads "Main", then runs frames on commands typed one a line and prints what a
// player would see.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Inactive holder that Canvas makes anew for each scene; the builders parent templates to it,
    /// so Canvas must run first in a builder, or they would land under the last scene's holder.
    /// </summary>
    static Transform prefabs;

    static void Main()
    {
        Start();
        string line;
        // Input ends at end of stream or on a line that is "quit" after trimming; an empty line
        // still reaches Command and is reported as unknown.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // Number throws FormatException on a word that is not a number, as in "tap x 5"; the
            // line is reported and no frames run.
            try
            {
                Command(line);
            }
            catch (FormatException)
            {
                Console.WriteLine("unknown command: " + line);
            }
        }
    }

    public static void Start()
    {
        // Clears every object, coroutine, pending destroy and tween and sets the frame count to
        // zero, so a fresh run starts from frame 0.
        Engine.Reset();
        Engine.scenes["Main"] = BuildMain;
        Engine.scenes["Game"] = BuildGame;
        // This only marks Main as next: the first of the five 0.02 s frames in 0.1 s builds it at
        // its end and wakes its scripts, and the other four run Start and Update on it.
        SceneManager.LoadScene("Main");
        Engine.Run(0.1f);
        Show();
    }

    /// <summary>
    /// A button press or one frame of input, then 0.1 s of frames (or S of them for "wait S").
    /// </summary>
    public static void Command(string line)
    {
        // Empty entries are dropped, so "tap  100 200" with two spaces still has three words.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : "";
        // MainMenu.instance is static and outlives its scene, so it counts only while Main is
        // current; in Game every menu command falls through to unknown.
        MainMenu menu = Engine.scene == "Main" ? MainMenu.instance : null;
        // 0.1 s is five frames at the fixed 0.02 s step; "wait 1" gives 50, and "wait 0.005" gives
        // 0.25, which rounds to no frame at all.
        float seconds = 0.1f;
        if (menu != null && command == "play")
            menu.OnPlayButtonClicked();
        else if (menu != null && command == "music")
            menu.OnMusicButtonClicked();
        else if (menu != null && command == "sound")
            menu.OnSoundButtonClicked();
        else if (menu != null && command == "leaderboard")
            LeaderBoard.instance.ShowLeaderBoard();
        else if (menu != null && command == "login")
            FBUtils.instance.Login();
        else if (menu != null && command == "friends")
            LeaderBoard.instance.ShowFriendsScores();
        else if (menu != null && command == "global")
            LeaderBoard.instance.ShowGlobalScores();
        else if (menu != null && command == "close")
            LeaderBoard.instance.OnLeaderBoardCloseButtonClicked();
        else if (Engine.scene == "Game" && command == "tap" && words.Length == 3)
            Input.touches = new[] { new Touch { position = new Vector2(Number(words[1]), Number(words[2])) } };
        else if (Engine.scene == "Game" && command == "click" && words.Length == 3)
        {
            Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
            // Like a tap, the press lasts one frame: Frame clears touches and the held button at
            // the end of each frame, so only the first of the frames that follow sees it.
            Input.mouseHeld = true;
        }
        else if (command == "wait" && words.Length == 2)
            seconds = Number(words[1]);
        else
        {
            // An unknown word, or a known one in the wrong scene or with the wrong word count,
            // runs no frames and prints no state.
            Console.WriteLine("unknown command: " + line);
            return;
        }
        Engine.Run(seconds);
        Show();
    }

    static float Number(string word)
    {
        // Invariant culture makes "0.5" parse the same on any system locale; a bad word throws
        // FormatException, which Main catches.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Show()
    {
        Console.WriteLine("scene " + Engine.scene);
        // Each walk starts at a root object, in creation order; children are reached only through
        // Show(Transform).
        foreach (GameObject obj in Engine.objects.ToArray())
        {
            if (obj.transform.parent == null)
            {
                Show(obj.transform);
            }
        }
    }

    // An inactive object, or one scaled to zero, is not seen, nor is anything under it.
    static void Show(Transform transform)
    {
        GameObject obj = transform.gameObject;
        if (!obj.activeInHierarchy || transform.localScale.x == 0)
        {
            return;
        }
        // A leaderboard row prints as one line of its three texts, and its children are not listed
        // on their own.
        var row = obj.GetComponent<UserScorePanel>();
        if (row != null)
        {
            Console.WriteLine("row " + row.numberText.text + " " + row.usernameText.text + " " + row.scoreText.text);
            return;
        }
        // Anything with a collider prints its tag and screen pixel position. Example: a point 100
        // canvas units right of centre is 0.45 world units; times 128 pixels per unit that is
        // 57.6, plus the half width 360 gives 417.6, printed as 418.
        if (obj.GetComponent<Collider2D>() != null)
        {
            Vector3 point = Camera.main.WorldToScreenPoint(transform.position);
            Console.WriteLine(obj.tag + " at " + Math.Round(point.x) + " " + Math.Round(point.y));
        }
        var image = obj.GetComponent<Image>();
        if (image != null && image.enabled)
        {
            // The sprite is named in brackets only when it differs from the one MakeImage gave, as
            // in "LeaderBoardBackground [FriendsBackground]".
            string sprite = image.sprite != null && image.sprite.name != obj.name ? " [" + image.sprite.name + "]" : "";
            // Every transform is a RectTransform here, so the cast holds; a zero width, as on the
            // empty progress bar, is left out.
            float width = ((RectTransform)transform).sizeDelta.x;
            Console.WriteLine(obj.name + sprite + (width > 0 ? " width " + Math.Round(width) : ""));
        }
        var text = obj.GetComponent<Text>();
        // Blank texts are skipped, so a fresh Text prints nothing until something sets it.
        if (text != null && text.enabled && text.text != "")
        {
            Console.WriteLine(obj.name + ": " + text.text);
        }
        var raw = obj.GetComponent<RawImage>();
        if (raw != null && raw.texture != null)
        {
            Console.WriteLine(obj.name + " [" + raw.texture.name + "]");
        }
        foreach (Transform child in transform)
        {
            Show(child);
        }
    }

    static void BuildMain()
    {
        // All script fields are wired before any Awake: AddComponent wakes nothing, and the frame
        // calls AwakeAll only after the builder returns.
        AudioManager audio = Make("AudioManager", null).gameObject.AddComponent<AudioManager>();
        audio.sounds = new[] { Music("MenuMusic", audio.transform), Music("GameMusic", audio.transform), Music("GameOverMusic", audio.transform) };
        // On a return to Main a second FBUtils is built; its Awake destroys it, because the first
        // one was kept across the load and still holds instance.
        Make("FBUtils", null).gameObject.AddComponent<FBUtils>();
        // Must come before the row template below, since it sets prefabs for this scene.
        Transform canvas = Canvas();
        MainMenu menu = MakeImage("Menu", canvas, true).gameObject.AddComponent<MainMenu>();

        LeaderBoard board = Make("LeaderBoard", canvas).gameObject.AddComponent<LeaderBoard>();
        // At zero scale Show hides the board and everything under it.
        board.transform.localScale = Vector3.zero;
        board.bgSprites = new[] { new Sprite { name = "FriendsBackground" }, new Sprite { name = "GlobalBackground" } };
        board.bg = MakeImage("LeaderBoardBackground", board.transform, true);
        // Starts on index 0, whose name matches no object, so the board lists as
        // "[FriendsBackground]" once it is visible.
        board.bg.sprite = board.bgSprites[0];
        board.fbPanel = MakeImage("FacebookLoginPanel", board.transform, false).gameObject;
        board.highscoreText = MakeText("HighScore", board.transform);
        board.profilePic = Make("ProfilePic", board.transform).gameObject.AddComponent<RawImage>();
        board.profilePic.transform.localScale = Vector3.zero;
        board.grid = Make("Grid", board.transform);

        // The row template sits under the inactive holder, so it is never shown or woken; its zero
        // scale is copied into each clone.
        Transform row = Make("UserScorePanel", prefabs);
        row.localScale = Vector3.zero;
        UserScorePanel panel = row.gameObject.AddComponent<UserScorePanel>();
        panel.numberText = MakeText("NumberText", row);
        panel.usernameText = MakeText("NameText", row);
        panel.scoreText = MakeText("ScoreText", row);
        panel.avatar = MakeImage("ProfilePic", row, true);
        board.userScorePanelPrefab = row.gameObject;

        // Built last and inactive; ShowLoadingScreen and HideLoadingScreen toggle it.
        menu.loadingScreen = MakeImage("LoadingScreen", canvas, false).gameObject;
    }

    static void BuildGame()
    {
        Transform canvas = Canvas();
        GameManager game = Make("GameManager", null).gameObject.AddComponent<GameManager>();
        game.globalSpawnInterval = 1f;
        game.globalLifeTime = 3f;
        game.globalPoints = 10;
        game.levelScores = new int[1000];
        for (int i = 0; i < game.levelScores.Length; i++)
        {
            // Triangular numbers times 100: i = 0 gives 100, i = 1 gives 300, i = 2 gives 600, and
            // i = 999 gives 100 × 1000 × 1001 / 2 = 50,050,000, well inside int.
            game.levelScores[i] = 100 * (i + 1) * (i + 2) / 2;
        }

        Image background = MakeImage("Background", canvas, true);
        game.bgScript = background.gameObject.AddComponent<BackgroundScript>();
        // The first entry is the sprite MakeImage gave, named "Background" like its object, so
        // Show prints no bracket until another is set.
        game.bgScript.bgSprites = new[] { background.sprite, new Sprite { name = "Background2" }, new Sprite { name = "Background3" } };
        game.popHolder = Make("PopHolder", canvas);
        game.effectHolder = Make("EffectHolder", canvas);
        // The four Buffy variants share one tag; each prefab gets a circle collider and then its
        // script.
        game.popPrefabs = new[] { Creature<Buffy>("Buffy1", "Buffy"), Creature<Buffy>("Buffy2", "Buffy"), Creature<Buffy>("Buffy3", "Buffy"), Creature<Buffy>("Buffy4", "Buffy"), Creature<Blue>("Blue", "Blue"), Creature<Boom>("Boom", "Boom") };
        game.effectArr = new GameObject[12];
        for (int i = 0; i < game.effectArr.Length; i++)
        {
            // Twelve bare effect templates with no components, held under the inactive holder.
            game.effectArr[i] = Make("Effect" + i, prefabs).gameObject;
        }

        game.transformUpperBar = MakeImage("UpperBar", canvas, true).transform;
        game.progressBarMask = (RectTransform)MakeImage("ProgressBar", game.transformUpperBar, true).transform;
        // Zero width, so Show prints no width until the size grows.
        game.progressBarMask.sizeDelta = new Vector2(0, 100);
        game.scoreText = MakeText("Score", game.transformUpperBar);
        game.scoreText.text = "0";
        game.life1 = Life("Life1", game.transformUpperBar);
        game.life2 = Life("Life2", game.transformUpperBar);
        game.life3 = Life("Life3", game.transformUpperBar);

        game.comboBG = MakeImage("ComboBackground", canvas, true);
        // Disabled images are skipped by Show even though their objects are active.
        game.comboBG.enabled = false;
        game.comboImage = MakeImage("Combo", canvas, true);
        game.comboImage.enabled = false;
        // Starts at fifty times size, unseen while the image is disabled.
        game.comboImage.transform.localScale = new Vector3(50, 50, 50);
        game.gameOverScreen = MakeImage("GameOverScreen", canvas, false).gameObject;
        game.highScorePanel = MakeImage("HighScorePanel", canvas, false).gameObject;
        game.newHighScoreText = MakeText("NewHighScore", game.highScorePanel.transform);
    }

    /// <summary>
    /// A camera, a canvas whose 1200 x 2000 units fill the camera's view, and an inactive holder for
    /// prefabs, which never wake.
    /// </summary>
    static Transform Canvas()
    {
        // At z = -10 the camera's x and y are 0, the canvas centre, so canvas origin maps to
        // screen centre (360, 640).
        Make("Camera", null).gameObject.AddComponent<Camera>().transform.localPosition = new Vector3(0, 0, -10);
        prefabs = Make("Prefabs", null);
        prefabs.gameObject.SetActive(false);
        Transform canvas = Make("Canvas", null);
        // 0.0045 world units per canvas unit: 2000 units are 9 of the camera's 10-unit height, and
        // 1200 are 5.4 of its 5.625-unit width.
        canvas.localScale = new Vector3(0.0045f, 0.0045f, 1);
        return canvas;
    }

    static Transform Make(string name, Transform parent)
    {
        var obj = new GameObject(name);
        // false keeps the local values as given, so positions are in the parent's units; a null
        // parent makes a root.
        obj.transform.SetParent(parent, false);
        return obj.transform;
    }

    // A blank placeholder sprite named after the object.
    static Image MakeImage(string name, Transform parent, bool active)
    {
        Image image = Make(name, parent).gameObject.AddComponent<Image>();
        image.sprite = new Sprite { name = name };
        // Inactive objects are skipped by Show and their scripts get no Awake until activated.
        image.gameObject.SetActive(active);
        return image;
    }

    static Text MakeText(string name, Transform parent)
    {
        return Make(name, parent).gameObject.AddComponent<Text>();
    }

    static AudioSource Music(string name, Transform parent)
    {
        AudioSource source = Make(name, parent).gameObject.AddComponent<AudioSource>();
        // The clip takes the source's name, which AudioSource prints when it starts or stops.
        source.clip = new AudioClip { name = name };
        return source;
    }

    // A life icon with its hidden mark.
    static GameObject Life(string name, Transform parent)
    {
        Image life = MakeImage(name, parent, true);
        // The "Lost" mark is an inactive child, so only the icon prints at first.
        MakeImage(name + "Lost", life.transform, false);
        return life.gameObject;
    }

    // Scaled to zero: GameManager tweens each one up as it spawns.
    static GameObject Creature<T>(string name, string tag) where T : Component, new()
    {
        Transform creature = Make(name, prefabs);
        creature.gameObject.tag = tag;
        creature.localScale = Vector3.zero;
        // The radius is in the creature's own units and scales with lossyScale.x: at scale 1 under
        // the canvas it is 90 × 0.0045 = 0.405 world units, about 52 pixels, and at zero scale it
        // shrinks to a point.
        creature.gameObject.AddComponent<CircleCollider2D>().radius = 90;
        creature.gameObject.AddComponent<T>();
        return creature.gameObject;
    }
}
