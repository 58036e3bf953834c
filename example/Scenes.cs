// The host's part of Unity for this game: the project's layers, a builder for each scene the code
// loads (its objects made in code, as the scene would hold them; every sprite and sound a named
// blank placeholder), the ad manager made once at start, and the player's input.
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Names of the sounds handed to AudioManager in Audio; each becomes a blank clip carrying that
    /// name.
    /// </summary>
    static readonly string[] soundNames =
    {
        "S_swipe", "S_gameover", "S_tapgod", "S_item1", "S_item2", "S_item3", "S_item4", "S_score",
        "S_butterfly", "S_start", "S_star", "S_levelUp", "S_stamp"
    };

    /// <summary>
    /// Layers, the step and the scene builders must all be set before the first Step, because
    /// loading a scene runs its builder and the builders read Engine.layers.
    /// </summary>
    public static void Start(bool online)
    {
        // These numbers are what the Box prefab and the fliers get as their layer in Level.
        Engine.layers["God"] = 8;
        Engine.layers["Box"] = 9;
        Engine.layers["CharFly"] = 10;
        Engine.step = 1f / 30;
        Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        Engine.scenes["Menu"] = Menu;
        // Level1 to Level4 share one builder; the scene name alone tells them apart.
        for (int level = 1; level <= 4; level++)
        {
            Engine.scenes["Level" + level] = Level;
        }
        // Play goes on with the saved map: its level, under that level's name.
        Engine.scenes["GamePlay"] = () =>
        {
            // The saved map index is zero-based: a saved map of 0 loads as Level1, a map of 2 as
            // Level3.
            Engine.sceneName = "Level" + (GameManager.LoadUserInfor().GetMap() + 1);
            Level();
        };
        SceneManager.LoadScene("Menu");
        // The first frame runs with the menu requested just above.
        Engine.Step();

        // The promo canvas is a prefab kept across scene loads, so every scene's ads can use the
        // same template.
        GameObject promo = Engine.Prefab("CanvasAdsOffline");
        Add<Image>("Promo", promo.transform);
        Object.DontDestroyOnLoad(promo);
        AdmobManager ads = Add<AdmobManager>("AdmobManager");
        ads.canvasAdsOffline = promo;
        // Three blank sprites named Promo0, Promo1 and Promo2.
        ads.adsOfflineSprite = Sprites("Promo", 3);
        // A second frame, the first in which the ad manager added here exists, so its Start can
        // run.
        Engine.Step();
    }

    public static void Tap(float x, float y)
    {
        // World coordinates go to screen space through the main camera, as a real tap would
        // arrive; the click lasts this one frame, since Step clears it at its end.
        Engine.Click(Camera.main.WorldToScreenPoint(new Vector3(x, y)));
        Engine.Step();
    }

    // A touch drawn from one world point to another over three frames.
    public static void Swipe(float x1, float y1, float x2, float y2)
    {
        // Both ends are turned into screen points first, so the midpoint is taken in screen space;
        // for world (0,0) to (4,0) the Moved touch lands on the screen point of (2,0).
        Vector2 from = Camera.main.WorldToScreenPoint(new Vector3(x1, y1));
        Vector2 to = Camera.main.WorldToScreenPoint(new Vector3(x2, y2));
        Engine.Touch(from, TouchPhase.Began);
        Engine.Step();
        Engine.Touch((from + to) * 0.5f, TouchPhase.Moved);
        Engine.Step();
        Engine.Touch(to, TouchPhase.Ended);
        Engine.Step();
    }

    public static bool Press(string name)
    {
        // GameObject.Find only finds active objects, so a control on a hidden page counts as
        // missing.
        Selectable control = GameObject.Find(name)?.GetComponent<Selectable>();
        bool pressed = control != null && control.Press();
        if (!pressed)
        {
            Debug.Log(control == null ? "No button or toggle named " + name + " shows" : name + " does not respond");
        }
        // A frame runs whether or not the press worked, so a failed press still advances time by
        // one step.
        Engine.Step();
        return pressed;
    }

    static void Menu()
    {
        MainCamera();
        GameManager game = Add<GameManager>("GameManager");
        MenuManager menu = Add<MenuManager>("MenuManager");
        Transform lands = Obj("Lands").transform;
        // Land1 to Land4 sit at x = i*2-5, that is -3, -1, 1 and 3, all at y 4 under Lands.
        menu.listLand = Enumerable.Range(1, 4).Select(i => Add<SpriteRenderer>("Land" + i, lands, i * 2 - 5, 4).gameObject).ToList();
        menu.city = Add<SpriteRenderer>("City", null, 0, -1).gameObject;
        ServiceManager service = Add<ServiceManager>("ServiceManager");
        Audio();

        Transform canvas = Canvas();
        Transform panel = Obj("MenuPanel", canvas).transform;
        Add<Image>("Title", panel);
        Transform buttons = Obj("Buttons", panel).transform;
        Button("Play", buttons, game.OnClickPlay);
        Button("Tuto", buttons, game.OnCLickTuto);
        Button("Rank", buttons, game.OnCLickRank);
        Button("Login", buttons, service.LogIn);
        Button("MoreGame", buttons, game.onClickMoreGame);
        Button("Exit", buttons, game.OnClickExit);
        // The toggle's new value is dropped: the handlers take no argument.
        Add<Toggle>("Sound", buttons).onValueChanged = isOn => game.OnChangeSoundSetting();
        Add<Toggle>("Music", buttons).onValueChanged = isOn => game.OnChangeMusicSetting();

        // The tutorial and exit pages start hidden and must stay direct children of Canvas under
        // these names, as UIManager.ShowPage finds pages by name among its own children.
        Transform tuto = Page("TutoPage", canvas, false);
        // Set writes private fields of GameManager by name, so these strings must match the field
        // names exactly.
        Set(game, "listSpriteTuto", Sprites("Tuto", 3));
        Set(game, "ContentTuto", Add<Image>("ContentTuto", tuto));
        Set(game, "btnNext", Button("Next", tuto, game.OnClickNextTuto));
        Set(game, "btnPre", Button("Pre", tuto, game.OnCLickPreTuto));
        Button("Close", tuto, game.OnCLickClose);
        Transform exit = Page("ExitPage", canvas, false);
        Button("Yes", exit, game.OnClickYesQuitGame);
        Button("No", exit, game.OnClickNoExit);
    }

    /// <summary>
    /// Everything is wired before any script's Awake, as Engine.Load awakens the roots only after
    /// the builder returns.
    /// </summary>
    static void Level()
    {
        MainCamera();
        GameManager game = Add<GameManager>("GameManager");
        GamePlay play = Add<GamePlay>("GamePlay");
        ChessBoard board = Add<ChessBoard>("ChessBoard");
        GamePlayEffectManager effects = Add<GamePlayEffectManager>("GamePlayEffectManager");
        Audio();
        Add<InputManager>("InputManager");
        IAPManager shop = Add<IAPManager>("IAPManager");
        Transform canvas = Canvas();
        Transform hud = Obj("HUD", canvas).transform;

        play.scoreObj = Add<Text>("Score", hud, 2, 9.5f).gameObject;
        play.startObj = Add<SpriteRenderer>("StartSign", null, 0, 2).gameObject;
        // The box is a template: it gets the Box layer, a Box script and a 0.45 radius collider,
        // and copies of it go under Boxes.
        play.box = Engine.Prefab("Box");
        play.box.layer = Engine.layers["Box"];
        play.box.AddComponent<Box>();
        play.box.AddComponent<CircleCollider2D>().radius = 0.45f;
        play.boxParent = Obj("Boxes").transform;

        board.pawn = Engine.Prefab("Pawn");
        board.pawn.AddComponent<CircleCollider2D>().radius = 0.45f;
        // One child per PawnTypes value, in the enum's order and None included: the two gods get a
        // skeleton and a mesh renderer, None gets nothing, and every other value a sprite named
        // after it; all start hidden.
        foreach (PawnTypes type in System.Enum.GetValues(typeof(PawnTypes)))
        {
            GameObject look = Obj(type.ToString(), board.pawn.transform);
            if (type == PawnTypes.God_red || type == PawnTypes.God_black)
            {
                look.AddComponent<SkeletonAnimation>();
                look.AddComponent<MeshRenderer>();
            }
            else if (type != PawnTypes.None)
            {
                look.AddComponent<SpriteRenderer>().sprite = new Sprite(type.ToString());
            }
            look.SetActive(false);
        }
        board.quad = Engine.Prefab("Hole");
        board.quad.AddComponent<SpriteRenderer>().sprite = new Sprite("Hole");
        board.listQuad = Obj("Holes").transform;

        // Sprites("Notice", 5) gives Notice0 to Notice4; the other lists follow the same naming.
        effects.listNoti = Sprites("Notice", 5);
        effects.listNotiRankUp = Sprites("Stamp", 3);
        effects.listBGRankUp = Sprites("RankUpTitle", 4);
        effects.bottle = Add<Image>("Bottle", hud, -4, 9).gameObject;
        Add<Image>("Icon", effects.bottle.transform, 0, -78);
        effects.NotiImg = Hidden(Add<SpriteRenderer>("Notice", null, 0, 6).gameObject);
        effects.Dra = Effect(Engine.Prefab("Dra"), "EndAniDra");
        effects.CrossA = Effect(Engine.Prefab("CrossA"), "EndCross");
        effects.CrossB = Effect(Engine.Prefab("CrossB"), "EndCross");
        // Red and Green are scene objects rather than templates, so they are hidden here until
        // used.
        effects.Red = Hidden(Effect(Obj("RedEffect"), "EndAniRed"));
        effects.Green = Hidden(Effect(Obj("GreenEffect"), "EndAniGreen"));
        effects.btnDragon = ItemButton("Dragon", hud, effects.OnClickDragon);
        effects.btnCross = ItemButton("Cross", hud, effects.OnClickCross);
        effects.btnRed = ItemButton("Red", hud, effects.OnClickRed);
        effects.btnGreen = ItemButton("Green", hud, effects.OnClickGreen);
        effects.btnUndo = Button("Undo", hud, effects.OnClickUndo);
        effects.Score5 = Look(Engine.Prefab("Score5"));
        effects.Score1 = Look(Engine.Prefab("Score1"));
        effects.Crys1 = Look(Engine.Prefab("Crys1"));
        // Stars 1 to 3 sit at x -2.5, -1.5 and -0.5, each with a hidden Earned child.
        effects.listStar = Enumerable.Range(1, 3).Select(i => Add<Image>("Star" + i, hud, i - 3.5f, 9.7f).gameObject).ToList();
        effects.listStar.ForEach(star => Hidden(Add<Image>("Earned", star.transform).gameObject));
        effects.godRed = Effect(Engine.Prefab("GodRedEffect"), "EndAniGod");
        effects.godBackMap1 = Effect(Engine.Prefab("GodBlackEffect"), "EndAniGod");
        effects.godAppear = Effect(Engine.Prefab("GodAppear"), "EndAniGod");
        effects.effectBlockAroundGodRed = Look(Engine.Prefab("BlockRedEffect"));
        effects.effectBlockAroundGodBlack = Look(Engine.Prefab("BlockBlackEffect"));
        effects.OutOfMoves = Hidden(Add<SpriteRenderer>("OutOfMoves", null, 0, 2).gameObject);
        effects.startFLy = Look(Engine.Prefab("StarFly"));
        effects.StartBigRankUp = Hidden(Add<SpriteRenderer>("BigStar").gameObject);
        // Both fliers are templates on the CharFly layer, with a collider of default size.
        effects.charFly = Flier("CharFly");
        effects.charFlyVer2 = Flier("CharFlyVer2");

        Button("Map", hud, game.OnClickMap);
        Button("Reset", hud, game.OnClickReset);
        Button("Book", hud, game.ClickBook);
        Button("Buy1", hud, shop.BuyPack1);
        Button("Buy2", hud, shop.BuyPack2);
        Button("Buy3", hud, shop.BuyPack3);
        Button("Restore", hud, shop.RestorePurchases);

        Transform reset = Page("ResetPage", canvas, false);
        Button("Yes", reset, game.OnClickYesReset);
        Button("No", reset, game.OnClickNoReset);

        // Only the book and game-over pages carry a GraphicRaycaster of their own; the other pages
        // rely on the canvas's.
        Transform book = Page("BookPage", canvas, true);
        effects.BGBook = Add<Image>("BookBG", book).gameObject;
        // The three tabs differ only in the number passed: 1 card, 2 story, 3 crystal.
        effects.btnCardBook = Button("Card", book, () => effects.OnClickTapBook(1));
        effects.btnStoryBook = Button("Story", book, () => effects.OnClickTapBook(2));
        effects.btnCrysBook = Button("Crystal", book, () => effects.OnClickTapBook(3));
        effects.btnNextBook = Button("Next", book, effects.OnClickNextBook);
        effects.btnPreBook = Button("Pre", book, effects.OnClickPreBook);
        effects.card = Add<Image>("CardArt", book).gameObject;
        effects.godInfo = Add<Image>("GodInfo", book).gameObject;
        effects.story = Add<Image>("StoryArt", book).gameObject;
        effects.listCrysBook = Obj("Crystals", book);
        for (int i = 1; i <= 4; i++)
        {
            Add<Image>("Crystal" + i, effects.listCrysBook.transform);
        }
        Button("Close", book, effects.OnClickCloseBook);
        // ToList because these fields are lists, while Sprites returns an array.
        effects.listSpriteButtonBook = Sprites("BookTab", 6).ToList();
        effects.listSpriteCrysBook = Sprites("BookCrystal", 5).ToList();
        effects.listSpriteInfoGodBook = Sprites("GodInfo", 5).ToList();
        effects.listSpriteCardBook = Sprites("Card", 6).ToList();
        effects.listSpriteBGBook = Sprites("BookBG", 3).ToList();
        effects.listStory = Sprites("Story", 5).ToList();

        Transform over = Page("GameOverPage", canvas, true);
        effects.txtYourScore = Add<Text>("YourScore", over);
        effects.txtGem = Add<Text>("Gem", over);
        effects.txtBest = Add<Text>("Best", over);
        effects.newHighScore = Add<Image>("NewBest", over).gameObject;
        Button("Continue", over, game.OnClickContinue);

        Transform rankUp = Page("RankUpPage", canvas, false);
        effects.titleRankUp = Add<Image>("Title", rankUp).gameObject;
        effects.cardUnlock = Obj("CardUnlock", rankUp);
        Add<Image>("Card", effects.cardUnlock.transform);
        Add<Image>("Seal", effects.cardUnlock.transform);
        effects.stamp1 = Add<Image>("Stamp", rankUp).gameObject;
        effects.btnRankUpOK = Button("OK", rankUp, effects.OnClickOkRankUp);
    }

    /// <summary>
    /// SetParent with false keeps the local values, and localPosition then places the object
    /// relative to the parent, or in the world when parent is null.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component, new()
    {
        return Obj(name, parent, x, y).AddComponent<T>();
    }

    static Sprite[] Sprites(string name, int count)
    {
        // Names run from name+0 to name+(count-1): Sprites("Stamp", 3) gives Stamp0, Stamp1 and
        // Stamp2.
        return Enumerable.Range(0, count).Select(i => new Sprite(name + i)).ToArray();
    }

    static void Set(object target, string field, object value)
    {
        // Only non-public instance fields are found; a public or misspelt field makes GetField
        // return null, and SetValue then throws a NullReferenceException.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }

    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    static GameObject Look(GameObject go)
    {
        // The sprite is named after the object, so the show command reveals which look is on
        // screen.
        go.AddComponent<SpriteRenderer>().sprite = new Sprite(go.name);
        return go;
    }

    // An effect whose animation ends by sending eventName to its AniManager.
    static GameObject Effect(GameObject go, string eventName)
    {
        // The AniManager sits on the same object as the Animator, so the animation's end event
        // reaches it.
        Look(go).AddComponent<AniManager>();
        Animator animator = go.AddComponent<Animator>();
        animator.eventName = eventName;
        animator.length = 1.2f;
        return go;
    }

    static GameObject Flier(string name)
    {
        GameObject flier = Look(Engine.Prefab(name));
        flier.layer = Engine.layers["CharFly"];
        flier.AddComponent<CharFly>();
        flier.AddComponent<Animator>();
        flier.AddComponent<CircleCollider2D>();
        return flier;
    }

    static Button Button(string name, Transform parent, System.Action onClick)
    {
        // The button's object also holds an Image, so it has something to show.
        Button button = Add<Image>(name, parent).gameObject.AddComponent<Button>();
        // Assigning replaces any earlier handler rather than adding one.
        button.onClick = onClick;
        return button;
    }

    static Button ItemButton(string name, Transform parent, System.Action onClick)
    {
        Button button = Button(name, parent, onClick);
        // The Count text child holds the item's remaining uses.
        Add<Text>("Count", button.transform);
        return button;
    }

    static Transform Page(string name, Transform canvas, bool ownRaycaster)
    {
        GameObject page = Obj(name, canvas);
        if (ownRaycaster)
        {
            page.AddComponent<GraphicRaycaster>();
        }
        // Every page starts hidden, and a copy with its own raycaster is hidden along with it.
        page.SetActive(false);
        return page.transform;
    }

    static Transform Canvas()
    {
        GameObject canvas = Obj("Canvas");
        canvas.AddComponent<GraphicRaycaster>();
        // The UIManager lives on each scene's Canvas, so the singleton lookup finds the new
        // scene's one.
        canvas.AddComponent<UIManager>();
        return canvas.transform;
    }

    // Orthographic, sized so the board, the fliers' paths and the score targets at y 9.5 show.
    static void MainCamera()
    {
        // A half-height of 18 around y 2 shows y from -16 to 20.
        Add<Camera>("Main Camera", null, 0, 2).orthographicSize = 18;
    }

    static void Audio()
    {
        GameObject go = Obj("AudioManager");
        // Two sources, both left to the AudioManager on the same object.
        go.AddComponent<AudioSource>();
        go.AddComponent<AudioSource>();
        go.AddComponent<AudioListener>();
        AudioManager audio = go.AddComponent<AudioManager>();
        audio.music_volume_max = 1;
        // The two music tracks, each a blank clip with its track name.
        audio.tracks = new[] { "M_map", "M_land" }.Select(name => new AudioManager.MusicTrack { name = name, track = new AudioClip(name) }).ToList();
        audio.sounds = soundNames.Select(name => new AudioManager.Sound { name = name, clips = { new AudioClip(name) } }).ToList();
    }
}
