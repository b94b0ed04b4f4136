/*
 * Builds each scene's objects in code by registering one builder per scene name with Engine. Both
 * builders first call Common, which makes the camera, sound, ads, an inactive holder of template
 * objects, and the leaderboard, name-entry and settings panels; the builder then wires these into
 * the scene's own objects. Buttons get closures that pass a fixed index to the owning component's
 * click method. Object names also serve as lookup keys: the name a click command in Player passes
 * to Engine.Click, and the name ObjectPool matches prefabs by. Panels are switched off once their
 * children are attached.
 */
using System.Linq;
using EvmeTo;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the "Home" and "GameScreen" scenes as the editor would: the objects, their public
/// fields and the buttons' handlers. Art is blank sprites.
/// </summary>
public static class Scenes
{
    static readonly string[] sounds = { "btn", "put1", "put2", "erase", "sound_good", "sound_great", "sound_amazing", "sound_exilent", "over", "newbest" };

    /// <summary>The pieces, rows from the top; the first cell, top left, is trans[0].</summary>
    static readonly string[] pieces = { "#", "##", "#/#", "###/###/###", "###", "#/#/#", "####", "#/#/#/#", "##/##", "##/#.", "##/.#", "###/#../#..", "#####", "#/#/#/#/#" };

    /// <summary>
    /// Local y of every tray piece, set on each Block template in MakeBlock; since the holder sits
    /// unscaled at the origin, it is also the template's world y.
    /// </summary>
    public const float TrayY = -4.5f;

    /// <summary>
    /// Each builder closes over port, so both scenes point their LeaderBoard at the server that
    /// Player started on that same port.
    /// </summary>
    public static void Register(int port)
    {
        Engine.RegisterScene("Home", () => BuildHome(port));
        Engine.RegisterScene("GameScreen", () => BuildGameScreen(port));
    }

    /// <summary>
    /// The parent is set before the position, so x, y and z are relative to the parent; with no
    /// parent the object sits at the scene root and they are world coordinates.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject o = new GameObject(name);
        o.transform.parent = parent;
        o.transform.localPosition = new Vector3(x, y, z);
        return o;
    }

    /// <summary>
    /// The name is what a "click NAME" command in Player hands to Engine.Click, so renaming a
    /// button changes the command that reaches it.
    /// </summary>
    static Button MakeButton(string name, Transform parent, UnityAction onClick)
    {
        Button button = Make(name, parent).AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static Text MakeText(string name, Transform parent)
    {
        return Make(name, parent).AddComponent<Text>();
    }

    /// <summary>
    /// Blank sprites named by index: Sprites("audio", 2) gives "audio0" and "audio1".
    /// </summary>
    static Sprite[] Sprites(string name, int count)
    {
        return Enumerable.Range(0, count).Select(i => new Sprite { name = name + i }).ToArray();
    }

    static AudioSource Music(Transform parent)
    {
        AudioSource music = Make("music", parent).AddComponent<AudioSource>();
        music.clip = new AudioClip { name = "music" };
        return music;
    }

    /// <summary>What both scenes hold: camera, sound, ads, the prefab holder and the three panels.</summary>
    static Transform Common(int port, bool game, out LeaderBoard leaderBoard, out BInputField bInputField, out SettingLayer settingLayer)
    {
        // Tagged MainCamera so that Camera.main finds it; Player turns typed world points into
        // screen points through this camera, which sits at z -10, in front of the z 0 plane those
        // points lie on.
        GameObject camera = Make("Main Camera", null, 0f, 0f, -10f);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographicSize = 8f;
        camera.AddComponent<ControllingCameraAspectScript>();

        GameObject sound = Make("SoundManager");
        SoundManager soundManager = sound.AddComponent<SoundManager>();
        soundManager.audioSource = sound.AddComponent<AudioSource>();
        // One clip per entry of sounds, named the same, because SoundManager.PlaySound finds clips
        // by name.
        soundManager.clips = sounds.Select(s => new AudioClip { name = s }).ToArray();
        Make("TestAdmob").AddComponent<TestAdmob>();

        // An inactive root whose children act as templates: they stay inactive under it, and
        // copies get their active state from whoever makes them, as ObjectPool.GetObjectForType
        // does.
        Transform holder = Make("Prefabs").transform;
        holder.gameObject.SetActive(false);
        GameObject notice = Make("Notice", holder, 0f, 0f, -5f);
        GameObject noticeClose = Make("notice_close", notice.transform, 0f, -1f, 0f);
        // PKButton reacts in OnMouseUpAsButton, which needs a collider on the object, hence the 2
        // by 1 box on the close button.
        noticeClose.AddComponent<BoxCollider2D>().size = new Vector2(2f, 1f);
        notice.AddComponent<Notice>().closeButton = noticeClose.AddComponent<PKButton>();
        Engine.RegisterResource("Notice", notice);

        leaderBoard = MakeLeaderBoard(port);
        GameObject nameEntry = Make("NameEntry");
        // A plain local copy of the out parameter is kept because a lambda may not capture an out
        // parameter; the OK and cancel handlers below use this copy.
        BInputField field = bInputField = nameEntry.AddComponent<BInputField>();
        field.inputField = Make("name_input", nameEntry.transform).AddComponent<InputField>();
        MakeButton("name_ok", nameEntry.transform, () => field.ButtonClicked(0));
        MakeButton("name_cancel", nameEntry.transform, () => field.ButtonClicked(1));
        nameEntry.SetActive(false);
        settingLayer = MakeSettingLayer(game);
        return holder;
    }

    static HiScore[] Rows(string name, Transform parent)
    {
        // Eight rows per list, each an Image with a HiScore whose three texts are named after the
        // row: Rows("day", ...) gives "day_0" to "day_7", and "day_3" holds "day_3_rank",
        // "day_3_name" and "day_3_score".
        return Enumerable.Range(0, 8).Select(i =>
        {
            GameObject row = Make(name + "_" + i, parent);
            row.AddComponent<Image>();
            HiScore hiScore = row.AddComponent<HiScore>();
            hiScore.txtStt = MakeText(name + "_" + i + "_rank", row.transform);
            hiScore.txtName = MakeText(name + "_" + i + "_name", row.transform);
            hiScore.txtScore = MakeText(name + "_" + i + "_score", row.transform);
            return hiScore;
        }).ToArray();
    }

    static LeaderBoard MakeLeaderBoard(int port)
    {
        GameObject panel = Make("LeaderBoard");
        LeaderBoard board = panel.AddComponent<LeaderBoard>();
        // Must match the prefix LeaderboardServer listens on for the same port, or the board's
        // requests miss the server.
        board.link = "http://127.0.0.1:" + port + "/leaderboard/inapp/public/";
        board.btns = Make("btns", panel.transform);
        board.all = Make("all", panel.transform);
        board.day = Make("day", panel.transform);
        board.week = Make("week", panel.transform);
        // The all, day and week lists each get their own eight rows; day and week start hidden, so
        // the all-time list is the one shown first.
        board.hiScores = Rows("all", board.all.transform);
        board.hiScoresDay = Rows("day", board.day.transform);
        board.hiScoresWeek = Rows("week", board.week.transform);
        board.day.SetActive(false);
        board.week.SetActive(false);
        board.spr = new Sprite { name = "highlight" };
        board.loadingObject = Make("loading", panel.transform);
        board.loadingObject.AddComponent<Spinner>();
        board.noti = Make("noti", panel.transform);
        // The board's click indices are 0 rename, 1 close, 2 to 4 the tabs, and 5 the notice
        // close.
        MakeButton("noti_close", board.noti.transform, () => board.PKButton_Clicked(5));
        board.noti.SetActive(false);
        MakeButton("rename", board.btns.transform, () => board.PKButton_Clicked(0));
        MakeButton("leaderboard_close", board.btns.transform, () => board.PKButton_Clicked(1));
        string[] tabs = { "tab_day", "tab_week", "tab_all" };
        // Enumerable.Range gives each lambda call its own i, so every tab's closure keeps its own
        // index: tab_week, with i 1, calls PKButton_Clicked(3).
        board.btn = Enumerable.Range(0, 3).Select(i =>
        {
            Button tab = MakeButton(tabs[i], board.btns.transform, () => board.PKButton_Clicked(i + 2));
            // btnHigSprite.changeSpr sets the sprite on this Image, so the Image must exist; the
            // sprites are named after the tab, e.g. "tab_day_on" and "tab_day_off".
            tab.gameObject.AddComponent<Image>();
            btnHigSprite sprite = tab.gameObject.AddComponent<btnHigSprite>();
            sprite.sprHig = new Sprite { name = tabs[i] + "_on" };
            sprite.sprNormal = new Sprite { name = tabs[i] + "_off" };
            return tab;
        }).ToArray();
        panel.SetActive(false);
        return board;
    }

    /// <summary>The home screen has no game to restart, so no restart button.</summary>
    static SettingLayer MakeSettingLayer(bool game)
    {
        GameObject panel = Make("SettingLayer");
        SettingLayer layer = panel.AddComponent<SettingLayer>();
        // SettingLayer click indices are 0 resume, 1 restart, 2 ranking, 3 sound and 4 social; the
        // sound button also carries an Image and doubles as btnSou.
        layer.pkButtons = MakeButton("setting_sound", panel.transform, () => layer.Clicked(3));
        layer.pkButtons.gameObject.AddComponent<Image>();
        layer.audioSprites = Sprites("audio", 2);
        layer.pauseIcon = Make("pauseIcon", panel.transform);
        layer.btnPlay = MakeButton("setting_resume", panel.transform, () => layer.Clicked(0)).gameObject;
        // btnRe is filled either way; on Home it is a plain "restart" object without a Button, so
        // nothing there sends index 1.
        layer.btnRe = game ? MakeButton("setting_restart", panel.transform, () => layer.Clicked(1)).gameObject : Make("restart", panel.transform);
        layer.btnSou = layer.pkButtons.gameObject;
        layer.btnHome = MakeButton("setting_social", panel.transform, () => layer.Clicked(4)).gameObject;
        layer.btnRank = MakeButton("setting_ranking", panel.transform, () => layer.Clicked(2)).gameObject;
        panel.SetActive(false);
        return layer;
    }

    static void BuildHome(int port)
    {
        LeaderBoard leaderBoard;
        BInputField bInputField;
        SettingLayer settingLayer;
        // Home keeps no templates, so the holder that Common returns is dropped here.
        Common(port, false, out leaderBoard, out bInputField, out settingLayer);
        GameObject o = Make("Home");
        Home home = o.AddComponent<Home>();
        home.btnPlay = MakeButton("play", o.transform, home.OnClickPlay).gameObject;
        home.btnPlay.AddComponent<SkeletonAnimation>();
        home.logo = Make("logo", o.transform);
        home.logo.AddComponent<SkeletonAnimation>();
        home.settingLayer = settingLayer;
        home.leaderBoard = leaderBoard;
        home.bInputField = bInputField;
        home.bgMusic = Music(o.transform);
        MakeButton("share", o.transform, home.Share);
        MakeButton("rate", o.transform, home.Rate);
        // The settings button goes through Home's click method with index 0, while the ranking
        // button opens the leaderboard directly.
        MakeButton("settings", o.transform, () => home.PKButton_Clicked(0));
        MakeButton("ranking", o.transform, home.GameOver_ShowLeaderBoard);
    }

    static void BuildGameScreen(int port)
    {
        LeaderBoard leaderBoard;
        BInputField bInputField;
        SettingLayer settingLayer;
        Transform holder = Common(port, true, out leaderBoard, out bInputField, out settingLayer);

        GameObject o = Make("BlockLayer");
        BlockLayer layer = o.AddComponent<BlockLayer>();
        layer.idtestxxxx = -1;
        layer.leaderBoard = leaderBoard;
        layer.bInputField = bInputField;
        layer.cellPrefab = MakeCell(holder);
        layer.effect_objs = Make("Effects");
        layer.efect = new[] { "good", "great", "amazing", "excellent" }.Select(n => Make(n, holder)).ToArray();
        // Sprite arrays are named by index, e.g. "cell_small0" to "cell_small31" and "block0" to
        // "block3".
        layer.sprites_cell_small = Sprites("cell_small", 32);
        layer.sprites_cell_small_gameover = Sprites("cell_small_gameover", 32);
        layer.sprite_blocks = Sprites("block", 4);
        layer.sprite_gameover_blocks = Sprites("block_gameover", 4);
        layer.sprite_musics = Sprites("music", 2);
        layer.cameraUITOP = Make("UICamera").AddComponent<Camera>();
        layer.boardGame = Make("Board");
        layer.close = Make("Close", null, 0f, 1.04f, -1f);
        layer.top_boder = Make("top_boder");
        layer.top_boder_ui = Make("top_boder_ui");
        layer.highScoreObject = Make("NewBest");
        layer.highScoreObject.SetActive(false);
        layer.highScoreUI = Make("NewBestUI");
        layer.highScoreUI.SetActive(false);
        layer.Txtscore = MakeText("Score", null);
        layer.Txtscore.text = "0";
        layer.bgMusic = Music(o.transform);
        // The Image goes on the sound button's own object and is kept as image_button_sound.
        layer.image_button_sound = MakeButton("sound", null, layer.SetSound).gameObject.AddComponent<Image>();
        MakeButton("replay", null, layer.Replay);
        // settingLayer is an ordinary local here, not an out parameter, so the lambda may capture
        // it.
        MakeButton("pause", null, () => settingLayer.show(0));

        layer.viewVideo = Make("ViewVideo");
        // Its countdown Image starts with fillAmount 0; watch_video calls ShowVideoUnityAds,
        // no_thanks closes the panel through ViewVideoLayer(false), and the panel starts hidden.
        layer.cicle_chicken = Make("countdown", layer.viewVideo.transform).AddComponent<Image>();
        layer.cicle_chicken.fillAmount = 0f;
        MakeButton("watch_video", layer.viewVideo.transform, layer.ShowVideoUnityAds);
        MakeButton("no_thanks", layer.viewVideo.transform, () => layer.ViewVideoLayer(false));
        layer.viewVideo.SetActive(false);

        GameObject panel = Make("GameOver");
        GameOver gameOver = layer.gameOver = panel.AddComponent<GameOver>();
        gameOver.Txtscore = MakeText("over_score", panel.transform);
        gameOver.TxtHigh = MakeText("over_best", panel.transform);
        gameOver.rate = Make("rate_panel", panel.transform);
        // GameOver click indices are 0 home, 1 ranking, 2 rate later, 4 facebook and 5 rate now;
        // rate_later and rate_now sit inside the rate panel, which starts hidden.
        MakeButton("over_home", panel.transform, () => gameOver.OnClick(0));
        MakeButton("over_ranking", panel.transform, () => gameOver.OnClick(1));
        MakeButton("rate_later", gameOver.rate.transform, () => gameOver.OnClick(2));
        MakeButton("over_facebook", panel.transform, () => gameOver.OnClick(4));
        MakeButton("rate_now", gameOver.rate.transform, () => gameOver.OnClick(5));
        gameOver.rate.SetActive(false);
        panel.SetActive(false);

        GameObject particle = Make("woodcubeparticle", holder);
        particle.AddComponent<ParticleSystem>();
        particle.AddComponent<ParTest>();
        GameObject suggest = Make("suggest_cell", holder);
        suggest.AddComponent<SpriteRenderer>();
        ObjectPool pool = Make("ObjectPool").AddComponent<ObjectPool>();
        // The prefabs are Block0 to Block13, one per entry of pieces, followed by woodcubeparticle
        // and suggest_cell. GetObjectForType matches these names and gives each copy the same
        // name, so PoolObject files returned copies under that key.
        pool.objectPrefabs = Enumerable.Range(0, pieces.Length).Select(i => MakeBlock(i, holder))
            .Concat(new[] { particle, suggest }).ToArray();
    }

    static GameObject MakeCell(Transform holder)
    {
        GameObject o = Make("Cell", holder);
        Cell cell = o.AddComponent<Cell>();
        cell.spriteRenderer = o.AddComponent<SpriteRenderer>();
        cell.small_cell = Make("small_cell", o.transform).AddComponent<SpriteRenderer>();
        cell.shadown = Make("shadown", o.transform).AddComponent<SpriteRenderer>();
        return o;
    }

    /// <summary>A tray piece at scale Data.scale_bottom: one child cell a '#', Data.distanceBlock apart.</summary>
    static GameObject MakeBlock(int id, Transform holder)
    {
        // Each piece string is split into rows, top row first.
        string[] rows = pieces[id].Split('/');
        GameObject o = Make("Block" + id, holder, 0f, TrayY, 0f);
        // Child cells are placed in local units, so in the world they sit Data.distanceBlock times
        // Data.scale_bottom apart.
        o.transform.localScale = new Vector3(Data.scale_bottom, Data.scale_bottom, Data.scale_bottom);
        BlockNew block = o.AddComponent<BlockNew>();
        block.id = id;
        // Lists the '#' cells row by row, with row r and column k; '.' only pads. For "##/#." this
        // gives (0,0), (0,1) and (1,0), so trans[0] is the top-left cell.
        var cells = rows.SelectMany((row, r) => row.Select((c, k) => new { c, r, k })).Where(p => p.c == '#').ToArray();
        block.trans = new Transform[cells.Length];
        block.spriteRenderersSmallCell = new SpriteRenderer[cells.Length];
        block.shadows = new GameObject[cells.Length];
        block.cells_small_shadows = new GameObject[cells.Length];
        for (int i = 0; i < cells.Length; i++)
        {
            // Column k goes right and row r goes down: for "##/#." the three cells sit at (0,0),
            // (d,0) and (0,-d), where d is Data.distanceBlock.
            GameObject cell = Make("cell", o.transform, cells[i].k * Data.distanceBlock, -cells[i].r * Data.distanceBlock, 0f);
            cell.AddComponent<SpriteRenderer>();
            block.trans[i] = cell.transform;
            block.spriteRenderersSmallCell[i] = Make("small", cell.transform).AddComponent<SpriteRenderer>();
            block.shadows[i] = Make("shadow", cell.transform);
            block.cells_small_shadows[i] = Make("small_shadow", cell.transform);
        }
        BoxCollider2D collider = o.AddComponent<BoxCollider2D>();
        // The box covers the piece's bounding rectangle, taken from the first row's length and the
        // row count, so every row must be as long as the first, hence the '.' padding. For
        // "###/#../#..", the offset is (d, -d) and the size is (3d, 3d), centring the box on a
        // grid whose first cell is at the origin.
        collider.offset = new Vector2((rows[0].Length - 1) * Data.distanceBlock / 2f, -(rows.Length - 1) * Data.distanceBlock / 2f);
        collider.size = new Vector2(rows[0].Length * Data.distanceBlock, rows.Length * Data.distanceBlock);
        return o;
    }
}
