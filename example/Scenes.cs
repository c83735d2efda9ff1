/*
 * Builds both scenes in code. Register links scene 0 to BuildMenu and scene 1 to BuildGame, and
 * stops the underground and surface layers from colliding. BuildGame first fills an inactive
 * Prefabs object with templates: health bar, floating text, food, ants and enemies. It then builds
 * the live objects (canvas UI, session and weather logic, tilemaps, the underground, anthill,
 * enemy bases, cameras and menus) and wires the templates into their fields. The ant and enemy
 * helpers return the script on the body object, and Root turns that into the body's parent, which
 * is the object other scripts receive.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

// What Unity's editor holds for this game: the menu scene, the game scene and the prefabs, built by the scripts' names.
public static class Scenes
{
    /// <summary>
    /// Layer numbers given to underground and surface objects. Register exempts this pair from
    /// colliding.
    /// </summary>
    public const int Underground = 8;
    public const int Surface = 9;

    public static void Register()
    {
        SceneManager.Register(0, BuildMenu);
        SceneManager.Register(1, BuildGame);
        // 2D physics ignores z. Without this, objects on the underground plane at z 20 would still
        // touch surface objects at the same x and y.
        Physics2D.IgnoreLayerCollision(Underground, Surface);
    }

    /// <summary>
    /// Parents the object first and only then sets its position, so x, y and z are world
    /// coordinates, not offsets from the parent. The layer defaults to 0.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, int layer = 0, params Type[] types)
    {
        var go = new GameObject(name, types) { layer = layer };
        go.transform.SetParent(parent);
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Adds a circle collider of the given radius and tags the object only when a tag is passed.
    /// Script T is added last and returned so callers can set its fields.
    /// </summary>
    static T Collider<T>(GameObject go, float radius, string tag = null) where T : Component
    {
        go.AddComponent<CircleCollider2D>().radius = radius;
        if (tag != null) go.tag = tag;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Returns the same object so it can wrap a Make call inline. Everything under it is inactive
    /// in the hierarchy as well.
    /// </summary>
    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Both scene builders call this, so each scene gets its own hidden screen and its own active
    /// Loading object pointing at it.
    /// </summary>
    static GameObject LoadingScreen()
    {
        var screen = Hidden(Make("LoadingScreen"));
        // The Image sits two levels down, at LoadingScreen/BarHandler/Progress, and starts empty.
        Make("Progress", Make("BarHandler", screen.transform).transform).AddComponent<Image>().fillAmount = 0;
        Make("Loading").AddComponent<LoadingScenController>().screen = screen;
        return screen;
    }

    public static void BuildMenu()
    {
        Make("MainMenu").AddComponent<MainMenu>();
        LoadingScreen();
    }

    public static void BuildGame()
    {
        // Templates hang under an inactive object, so their scripts don't run and they serve only
        // as originals for copies.
        var prefabs = Hidden(Make("Prefabs")).transform;
        var healthBar = Make("HealthBar", prefabs, types: typeof(RectTransform));
        Make("Bar", healthBar.transform).AddComponent<Image>();
        // GetChild(0) is the Bar just made, so HealthBar goes on the child that holds the Image,
        // not on the HealthBar object. FloatingText below follows the same pattern on its Text
        // child.
        healthBar.transform.GetChild(0).gameObject.AddComponent<HealthBar>();
        var floatingText = Make("FloatingText", prefabs);
        Make("Text", floatingText.transform).AddComponent<TextMesh>();
        floatingText.transform.GetChild(0).gameObject.AddComponent<FloatingText>();

        // FoodPrefab names each part after the template, e.g. Red_mushroom gives
        // Red_mushroom_part. That matches a FoodKeeper sprite name set in AntPrefab.
        var red = FoodPrefab(prefabs, "Red_mushroom");
        var brown = FoodPrefab(prefabs, "Brown_mushroom");
        var meat = FoodPrefab(prefabs, "Crab");

        // The worker, guardian and three enemy templates get the health bar; the scout and digger
        // don't. Only the worker body is retagged, to Worker.
        var worker = AntPrefab<Worker>(prefabs, "Worker", floatingText);
        worker.healthBar = healthBar;
        worker.tag = "Worker";
        var guardian = AntPrefab<Guardian>(prefabs, "GoldenAnt", floatingText);
        guardian.healthBar = healthBar;
        // Root returns the body's parent (e.g. WorkerRoot for the Worker body). These roots, not
        // the bodies, are handed to the session, shop and environment.
        GameObject black = Root(worker), gold = Root(guardian);
        var scout = Root(AntPrefab<Scout>(prefabs, "RedAnt", floatingText));
        var digger = Root(AntPrefab<UnderGroundWorker>(prefabs, "UnderGroundWorker", floatingText));
        var spider = EnemyPrefab<Spider>(prefabs, "Spider", floatingText);
        spider.healthBar = healthBar;
        var strongSpider = EnemyPrefab<StrongSpider>(prefabs, "StrongSpider", floatingText);
        strongSpider.healthBar = healthBar;
        var crab = EnemyPrefab<Crab>(prefabs, "Crab", floatingText);
        crab.healthBar = healthBar;
        crab.meat = meat;
        // The crab root gets a second, wider collider (radius 3) and the Crab tag. Its body keeps
        // the 1.5 collider and the Enemy tag from EnemyPrefab.
        Root(crab).AddComponent<CircleCollider2D>().radius = 3f;
        Root(crab).tag = "Crab";

        var canvas = Make("Canvas");
        var logic = Make("GameLogic");
        var session = logic.AddComponent<MainSession>();
        var weather = logic.AddComponent<WeatherController>();
        // 80 by 50 cells from (-40, -25) covers x -40 to 39 and y -25 to 24.
        var surface = Make("Tilemap", layer: Surface).AddComponent<Tilemap>();
        surface.origin = new Vector3Int(-40, -25, 0);
        surface.size = new Vector3Int(80, 50, 1);
        // The order red, brown, meat is the same as the FoodKeeper sprite order in AntPrefab.
        session.foodList.AddRange(new[] { red, brown, meat });
        session.foodParent = Make("Food").transform;
        session.antCount = Make("AntCount", canvas.transform).AddComponent<Text>();
        session.antCount.text = "0";
        var foodPanel = Make("FoodPanel", canvas.transform);
        foodPanel.AddComponent<RawImage>();
        session.foodCount = Make("FoodCount", foodPanel.transform).AddComponent<Text>();
        session.messageKeeper = Hidden(Make("MessageKeeper", canvas.transform));
        Make("Message", session.messageKeeper.transform, types: new[] { typeof(Text), typeof(Animator) });
        session.black = black;
        session.red = scout;
        session.gold = gold;
        session.tilemap = surface;
        weather.particle = Make("Rain", types: typeof(ParticleSystem));
        weather.weatherCurtain = Make("WeatherCurtain", canvas.transform).AddComponent<RawImage>();
        // Starts fully transparent, with alpha 0.
        weather.weatherCurtain.color = new Color(0, 0, 0, 0);

        // The underground plane sits at z 20 on its own layer. Its 32 by 22 cells from (-12, -4)
        // span x -12 to 19 and y -4 to 17, the same 32 by 22 size given to the sprite below.
        var under = Make("Underground", null, 0, 0, 20, Underground, typeof(Tilemap));
        var underTiles = under.GetComponent<Tilemap>();
        underTiles.origin = new Vector3Int(-12, -4, 0);
        underTiles.size = new Vector3Int(32, 22, 1);
        var underworld = under.AddComponent<SpriteRenderer>();
        underworld.sprite = new Sprite("Underworld", new Rect(4, 8, 32, 22));
        underworld.size = new Vector2(32, 22);

        // Children of the underground are placed by world coordinates with z 20 so they share its
        // plane. The digger copy below starts at this same point, (-2, 2, 20).
        Make("Stock", under.transform, -2, 2, 20, Underground).AddComponent<Stock>();
        // One hidden curtain is shared by the shop and the pause menu.
        var curtain = Hidden(Make("Curtain", canvas.transform, types: typeof(Image)));
        var shop = Collider<Shop>(Make("Shop", under.transform, 6, 8, 20, Underground), 1f);
        shop.ShopUI = Hidden(Make("ShopUI", canvas.transform));
        // The status path is ShopUI/Grid/GameObject/<Black|Red|Gold>/Status. Each status has a
        // Count text starting at "0" and an empty BarFiller.
        var grid = Make("GameObject", Make("Grid", shop.ShopUI.transform).transform).transform;
        foreach (var type in new[] { "Black", "Red", "Gold" })
        {
            var status = Make("Status", Make(type, grid).transform).transform;
            Make("Count", status).AddComponent<Text>().text = "0";
            Make("BarFiller", status).AddComponent<Image>().fillAmount = 0;
        }
        shop.BlackWorker = black;
        shop.RedWorker = scout;
        shop.GoldWorker = gold;
        shop.antInfo = Hidden(Make("AntInfo", canvas.transform));
        Make("Info", shop.antInfo.transform).AddComponent<Text>();
        shop.curtain = curtain;

        var environment = Make("Environment").AddComponent<Environment>();
        environment.crab = Root(crab);
        environment.spider = Root(spider);
        environment.strongSpider = Root(strongSpider);
        environment.undegroundWorker = digger;
        environment.parent = under;
        // Places one digger copy in the underground at start; the template stays under Prefabs.
        UnityEngine.Object.Instantiate(digger, new Vector3(-2, 2, 20), Quaternion.identity, under.transform);
        Collider<AnthillExit>(Make("AnthillExit", under.transform, 10, 14, 20, Underground), 1f);

        var anthill = Make("Anthill", null, 0, 0, 0, Surface, typeof(SpriteRenderer));
        Collider<Anthill>(anthill, 5f).floatingText = floatingText;
        // Two mirrored bases: id 0 at (-16, 10) and id 1 at (16, -10). Each has maxCount 3 and
        // both spider roots.
        for (int id = 0; id < 2; id++)
        {
            var home = Make("EnemyBase", null, id == 0 ? -16 : 16, id == 0 ? 10 : -10, 0, Surface).AddComponent<EnemyBase>();
            home.spawnId = id;
            home.maxCount = 3;
            home.enemy = Root(spider);
            home.strongEnemy = Root(strongSpider);
        }
        Collider<ZoneController>(Make("Zone", null, 0, 0, 0, Surface), 12f);
        var title = Make("LocalizedText", canvas.transform, types: typeof(Text));
        title.GetComponent<Text>().text = "Scout";
        title.AddComponent<LocalizedText>().key = "scout";

        // Orthographic size is half the visible height, so the mini camera's 20 shows twice the
        // height of the main camera's 10.
        var camera = Make("Main Camera", null, 0, 0, -10, types: typeof(Camera));
        camera.tag = "MainCamera";
        camera.GetComponent<Camera>().orthographicSize = 10;
        var cameraController = camera.AddComponent<CameraController>();
        cameraController.tilemapTop = surface;
        cameraController.underground = underTiles;
        cameraController.underworld = underworld;
        session.miniCamera = Make("MiniCamera", null, 0, 0, -10, types: typeof(Camera));
        session.miniCamera.GetComponent<Camera>().orthographicSize = 20;
        var miniCamera = session.miniCamera.AddComponent<MiniCamera>();
        miniCamera.underworld = underworld;
        miniCamera.tilemapTop = surface;
        session.miniMap = Make("MiniMap", canvas.transform, types: typeof(RawImage));

        var pause = Make("PauseMenu", canvas.transform);
        Hidden(Make("MenuKeeper", pause.transform));
        pause.AddComponent<PauseMenu>().curtain = curtain;
        LoadingScreen();
        Make("HidableCanvas", types: typeof(RectTransform)).GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
        Make("PopUpTextParent");
        Make("EventSystem").AddComponent<EventSystem>();
    }

    /// <summary>
    /// A surface-layer template with a radius 1 collider and the Food tag. Its sprites array is
    /// left empty.
    /// </summary>
    static GameObject FoodPrefab(Transform prefabs, string name)
    {
        var food = Make(name, prefabs, layer: Surface, types: typeof(SpriteRenderer));
        var script = Collider<Food>(food, 1f, "Food");
        script.typeOfFood = name + "_part";
        script.sprites = new Sprite[0];
        return food;
    }

    /// <summary>
    /// The script's object must have a parent, as the bodies built by AntPrefab and EnemyPrefab do;
    /// otherwise this fails on null.
    /// </summary>
    static GameObject Root(Component script) => script.transform.parent.gameObject;

    /// <summary>
    /// Builds &lt;name&gt;Root/&lt;name&gt; with the body on the Underground layer. The body has a
    /// hidden FoodKeeper child holding three food-part sprites, a 1.5 collider and no tag.
    /// </summary>
    static T AntPrefab<T>(Transform prefabs, string name, GameObject floatingText) where T : BasicAnt
    {
        var body = Make(name, Make(name + "Root", prefabs).transform, layer: Underground, types: typeof(Animator));
        var keeper = Hidden(Make("FoodKeeper", body.transform, types: typeof(SpriteRenderer)));
        keeper.AddComponent<FoodKeeper>().sprites = new[] { new Sprite("Red_mushroom_part"), new Sprite("Brown_mushroom_part"), new Sprite("Crab_part") };
        var ant = Collider<T>(body, 1.5f);
        ant.floatingText = floatingText;
        return ant;
    }

    /// <summary>
    /// Builds &lt;name&gt;/&lt;name&gt;Body on the Surface layer. The body carries the Animator,
    /// SpriteRenderer, a 1.5 collider, the Enemy tag and the returned script.
    /// </summary>
    static T EnemyPrefab<T>(Transform prefabs, string name, GameObject floatingText) where T : BasicEnemy
    {
        var root = Make(name, prefabs, layer: Surface);
        var body = Make(name + "Body", root.transform, layer: Surface, types: new[] { typeof(Animator), typeof(SpriteRenderer) });
        var enemy = Collider<T>(body, 1.5f, "Enemy");
        enemy.floatingText = floatingText;
        return enemy;
    }
}
