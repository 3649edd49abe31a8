// The start: does the engine's part for the game. It builds the two scenes in code, as the editor
// would hold them, runs the frames of the engine stand-in with the taps, drags and keys read from
// standard input, and prints the engine log and the screen.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public const string Usage = "usage: wait SECONDS | tap X Y | drag X Y DX | key escape";
    static Material ballMaterial;

    public static void Main()
    {
        Engine.Log = Console.WriteLine;
        Setup();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (Run(line))
            {
                Print();
            }
            else
            {
                Console.WriteLine(Usage);
            }
        }
    }

    /// <summary>
    /// A portrait phone screen, the two scenes under their names, and the menu loaded first.
    /// </summary>
    public static void Setup()
    {
        Screen.width = 720;
        Screen.height = 1280;
        Engine.AddScene("MenuScene", BuildMenu);
        Engine.AddScene("GameScene", BuildGame);
        Engine.Load("MenuScene");
    }

    /// <summary>
    /// Runs the frames of one command, in GUI coordinates (origin top left); false when the line
    /// is no command.
    /// </summary>
    public static bool Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 2 && words[0] == "key" && words[1] == "escape")
        {
            Engine.Frame(null, KeyCode.Escape);
            return true;
        }
        float[] numbers = new float[words.Length];
        for (int i = 1; i < words.Length; i++)
        {
            if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
            {
                return false;
            }
        }
        switch (words.Length == 0 ? "" : words[0] + " " + (words.Length - 1))
        {
            case "wait 1":
                for (int i = 0; i < Math.Round(numbers[1] / Engine.FrameTime) && !Engine.QuitRequested; i++)
                {
                    Engine.Frame(null);
                }
                return true;
            case "tap 2":
                Engine.Frame(Touch(TouchPhase.Began, numbers[1], numbers[2], 0));
                return true;
            case "drag 3":
                Engine.Frame(Touch(TouchPhase.Moved, numbers[1], numbers[2], numbers[3]));
                return true;
        }
        return false;
    }

    static Touch Touch(TouchPhase phase, float x, float y, float dx)
    {
        return new Touch { phase = phase, position = new Vector2(x, Screen.height - y), deltaPosition = new Vector2(dx, 0) };
    }

    /// <summary>
    /// The screen: the GUI lines of the last frame, the skybox and the ball's texture, and where
    /// each object with a collider is, so that it can be tapped.
    /// </summary>
    static void Print()
    {
        Console.WriteLine("-- " + Application.loadedLevelName);
        foreach (GuiLine line in Engine.Gui)
        {
            Console.WriteLine("   " + line);
        }
        if (RenderSettings.skybox != null)
        {
            Console.WriteLine("   skybox " + RenderSettings.skybox.name + ", ball wears " + ballMaterial.mainTexture.name);
        }
        foreach (GameObject gameObject in Engine.Objects)
        {
            if (gameObject.GetComponents(typeof(Collider)).Length == 0)
            {
                continue;
            }
            Vector3 point = Camera.main.WorldToScreenPoint(gameObject.transform.position);
            if (point.z > 0)
            {
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "   {0} at {1:0} {2:0}", gameObject.name, point.x, Screen.height - point.y));
            }
        }
    }

    static void BuildMenu()
    {
        GameObject camera = MainCamera();
        camera.AddComponent<AudioSource>();
        MenuScript menu = camera.AddComponent<MenuScript>();
        menu.menuBackTexture = Named<Texture>("menuBackTexture");
        menu.logoTexture = Named<Texture>("logoTexture");
        menu.buttonTextures = Many(Named<Texture>, "buttonTextures", 4);
        menu.ballPictures = Many(Named<Texture>, "ballPictures", 6);
        menu.tickTexture = Named<Texture>("tickTexture");
        menu.facebookTexture = Named<Texture>("facebookTexture");
        menu.twitterTexture = Named<Texture>("twitterTexture");
        menu.buttonStyles = Many(Style, "buttonStyles", 4);
        menu.rateStyles = Many(Style, "rateStyles", 3);
        menu.ballPictureStyle = Style("ballPictureStyle");
        menu.menuBackStyle = Style("menuBackStyle");
        menu.loadingStyle = Style("loadingStyle");
        menu.clickSound = Named<AudioClip>("clickSound");
        menu.showLdb = Prefab("showLdb");
        menu.showAds = Prefab("showAds");
        menu.hideAds = Prefab("hideAds");
    }

    static void BuildGame()
    {
        GameObject camera = MainCamera();
        camera.AddComponent<AudioSource>();
        AudioSource music = camera.AddComponent<AudioSource>();
        music.clip = Named<AudioClip>("music");
        GameScript game = camera.AddComponent<GameScript>();
        game.skyBoxes = Many(Named<Material>, "skyBoxes", 3);
        game.aimTextures = Many(Named<Texture>, "aimTextures", 51);
        game.ballTextures = Many(Named<Texture>, "ballTextures", 6);
        game.gameOverTextures = Many(Named<Texture>, "gameOverTextures", 20);
        game.ballTexture = Named<Texture>("ballTexture");
        game.distanceLabelStyle = Style("distanceLabelStyle");
        game.ballCountStyle = Style("ballCountStyle");
        game.scoreLabelStyle = Style("scoreLabelStyle");
        game.pauseStyle = Style("pauseStyle");
        game.resumeStyle = Style("resumeStyle");
        game.mainMenuStyle = Style("mainMenuStyle");
        game.basketAudio = Named<AudioClip>("basketAudio");
        game.ballMaterial = ballMaterial = Named<Material>("ballMaterial");
        game.particles = Prefab("particles");
        game.showAd = Prefab("showAd");
        GameObject ball = new GameObject("ball");
        ball.tag = "ball";
        ball.transform.position = new Vector3(78.5f, 1.195424f, -10);
        ball.AddComponent<Rigidbody>().useGravity = false;
        ball.AddComponent<Collider>().radius = 0.12f;
        Vector3 hoop = new Vector3(78.5f, 2.9f, -16);
        game.ballTarget = new GameObject("ballTarget").transform;
        game.ballTarget.position = hoop;
        GameObject target = new GameObject("target");
        target.tag = "target";
        target.transform.position = hoop;
        music.Play();
    }

    static GameObject MainCamera()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        return camera;
    }

    /// <summary>
    /// A blank placeholder named after its field.
    /// </summary>
    static T Named<T>(string name) where T : UnityEngine.Object, new()
    {
        T placeholder = new T();
        placeholder.name = name;
        return placeholder;
    }

    static GUIStyle Style(string name)
    {
        return new GUIStyle { name = name };
    }

    /// <summary>
    /// An array field's entries, named after the field and their index.
    /// </summary>
    static T[] Many<T>(Func<string, T> make, string name, int count)
    {
        T[] entries = new T[count];
        for (int i = 0; i < count; i++)
        {
            entries[i] = make(name + "[" + i + "]");
        }
        return entries;
    }

    /// <summary>
    /// A plain prefab: an object outside the scene, for Instantiate to copy.
    /// </summary>
    static Transform Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        Engine.Objects.Remove(prefab);
        return prefab.transform;
    }
}
