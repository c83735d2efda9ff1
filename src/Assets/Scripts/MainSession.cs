/*
 * Runs the colony session. At Start it finds the Shop, Stock and WeatherController, rebuilds the
 * scene from the PlayerPrefs "json" save if one exists, queues a hint message and starts an
 * endless food spawner. The ant count lives here, and each AddAnt or RemoveAnt recomputes
 * maxDistanceLength, which the spawner uses to thin out food near the origin. SaveGame gathers the
 * live units, food, stock and shop state into a Saver and writes it back under the same key,
 * including on application pause. TestLoad rebuilds the scene from that same layout. On-screen
 * messages wait in real time, so they still play while the game is paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Tilemaps;

public class MainSession : MonoBehaviour
{
    /// <summary>
    /// Stays true for the whole run of FadeImage, so FoodDamage calls that arrive during a flash
    /// are ignored rather than starting overlapping fades.
    /// </summary>
    private bool isUnderAttack;
    /// <summary>
    /// Food prefabs. The spawners pick index 0 or 1 with Random.Range(0,2), so at least two entries
    /// are needed. Loading also looks prefabs up here by their food type name.
    /// </summary>
    public List<GameObject> foodList = new List<GameObject>(2);
    /// <summary>
    /// Set to false when TestLoad finds a saved game and to true otherwise.
    /// </summary>
    public bool isNewGame = true;
    private WeatherController weatherController;

    public Transform foodParent;
    public Text antCount;
    public Text foodCount;
    //Message keeper
    public GameObject messageKeeper;
    //variables for generation
    public GameObject[] decor;
    public GameObject[] undegroundDecor;
    public GameObject[] sandDecor;
    public GameObject black;
    public GameObject gold;
    public GameObject red;


    /// <summary>
    /// Ant count, changed only through AddAnt and RemoveAnt, which keeps the label and
    /// maxDistanceLength in step with it.
    /// </summary>
    private int ants;
    /// <summary>
    /// Changed only by AddApple and RemoveApple; GenerateFood calls AddApple once for each item it
    /// spawns.
    /// </summary>
    private int apples;
    private GameObject shop;
    private Environment environment;
    private Stock stock;
    /// <summary>
    /// Radius around the world origin inside which tilemap-spawned food appears only about 70% of
    /// the time; set by CaculateMaxDistance.
    /// </summary>
    public int maxDistanceLength {get; private set;}
    //Mini map variables
    public GameObject miniCamera;
    public GameObject miniMap;

    //Generator variables
    public Tilemap tilemap;
    private int foodonScene;

    /// <summary>
    /// Start runs after Awake, so environment is already assigned when TestLoad instantiates crabs
    /// and spiders from its prefabs.
    /// </summary>
    void Start()
    {
        shop = FindObjectOfType<Shop>().gameObject;
        stock = FindObjectOfType<Stock>();
        weatherController = GetComponent<WeatherController>();
        // Loading runs before the spawner starts, so restored food already counts toward CountFood
        // on the spawner's first pass.
        TestLoad();
        ShowMessage("We recommend create Scout first", 5);
        StartCoroutine(GenerateFoodByTilemap());
    }

    void Awake()
    {
        environment = FindObjectOfType<Environment>();
    }

    /// <summary>
    /// Searches the whole scene for Food components on every call, and GenerateFoodByTilemap calls
    /// it several times per cycle.
    /// </summary>
    int CountFood()
    {
        return FindObjectsOfType<Food>().Length; 
    }

    /// <summary>
    /// Endless coroutine that tries to spawn at most one food item per cycle. The wait base grows
    /// with the food on the map: 5 when there are over 40 and under 80 items, 20 when there are
    /// over 80, otherwise 2, so exactly 80 falls through to 2. Rain gives waits between the base
    /// and twice the base; dry weather gives 6 to 12 times the base. For example, 50 items in dry
    /// weather means the next try comes 30 to 60 seconds later.
    /// </summary>
    IEnumerator GenerateFoodByTilemap()
    {
        float minimalValue = 2f;
        float time = 0f;
        float posibility = 1;
        while(true)
        {
            if(CountFood() > 40 && CountFood() <80)
                minimalValue = 5f;
            else if(CountFood() > 80)
                minimalValue = 20;
            else
                minimalValue = 2f;
            // origin and size are integer values, so Random.Range below uses its int overload,
            // whose upper bound is exclusive: x runs from origin.x to origin.x + size.x - 1.
            var minX = tilemap.origin.x;
            var maxX = tilemap.origin.x + tilemap.size.x;
            var minY = tilemap.origin.y;
            var maxY = tilemap.origin.y + tilemap.size.y;
            if(weatherController.isRainig)
                time = Random.Range(minimalValue, minimalValue * 2);
            else
                time = Random.Range(minimalValue * 6, minimalValue * 12);
            Vector3 position = new Vector3(Random.Range(minX, maxX), Random.Range(minY, maxY), -2);
            // Within maxDistanceLength of the origin, a roll above 0.3 is needed, about a 70%
            // chance. At or beyond that distance posibility is 1, so the item always spawns.
            float distance = Vector3.Distance(new Vector3(0,0,0),position);
            if(distance < maxDistanceLength)
                posibility = Random.Range(0f, 1f);
            else
                posibility = 1;
            if(posibility > 0.3f)
                Instantiate(foodList[Random.Range(0,2)], position, Quaternion.identity, foodParent);
            // WaitForSeconds uses scaled time, so changing Time.timeScale speeds up or freezes
            // spawning.
            yield return new WaitForSeconds(time);
        }
    }
    /// <summary>
    /// Maps the ant count to the spawn radius. Under 10 ants gives 10; 10 to 99 gives ants/2 by
    /// integer division (37 ants gives 18); 100 or more is capped at 50. With 10 to 19 ants the
    /// radius is 5 to 9, below the under-10 value.
    /// </summary>
    void CaculateMaxDistance()
    {
        if(ants < 10)
            maxDistanceLength = 10;
        else
            maxDistanceLength = ants<100? ants/2 : 50;
    }

    /// <summary>
    /// Tells Environment the new count, then updates the label. TestLoad calls this once for each
    /// restored worker, scout and guardian.
    /// </summary>
    public void AddAnt()
    {
        ants++;
        environment.AntsCountChanged(ants);
        antCount.text = ants.ToString();
        CaculateMaxDistance();
    }

    /// <summary>
    /// Unlike AddAnt, this does not pass the new count to Environment.
    /// </summary>
    public void RemoveAnt()
    {
        ants--;
        antCount.text = ants.ToString();
        CaculateMaxDistance();
    }

    public int GetAntsCount()
    {
        return ants;
    }

    public void AddApple()
    {
        apples++;
    }

    public void RemoveApple()
    {
        apples--;
    }

    /// <summary>
    /// Only refreshes the label; the amount itself belongs to the caller.
    /// </summary>
    public void UpdateFoodInfo(int food)
    {
        foodCount.text = food.ToString();
    }

    /// <summary>
    /// Flashes the RawImage in the food counter's parents from dark green to red and back; ignored
    /// while a flash is already running.
    /// </summary>
    public void FoodDamage()
    {
        if(isUnderAttack)
            return;
        StartCoroutine(FadeImage(new Color32(34, 45, 37, 255), new Color32(159, 64, 58, 255), 0.15f, foodCount.GetComponentInParent<RawImage>()));
    }

    /// <summary>
    /// Two linear legs, each lasting duration, so 0.15 gives about 0.3 seconds in total.
    /// Time.deltaTime is scaled, so at a time scale of 0 the elapsed time never grows and
    /// isUnderAttack stays set until time resumes.
    /// </summary>
    IEnumerator FadeImage(Color32 from, Color32 to, float duration, RawImage image)
    {
        isUnderAttack = true;
        float ElapsedTime = 0f;
        while (ElapsedTime < duration)
        {
            ElapsedTime += Time.deltaTime;
            image.color = Color32.Lerp(from, to, ElapsedTime/ duration);
            yield return null;
        }
        ElapsedTime = 0f;
        while (ElapsedTime < duration)
        {
            ElapsedTime += Time.deltaTime;
            image.color = Color32.Lerp(to, from, ElapsedTime / duration);
            yield return null;
        }
        isUnderAttack = false;
    }

    /// <summary>
    /// Matches a prefab by the string its Food component returns from GetTypeOfFood, which is the
    /// value Saver.AddFood stores. Returns null when no prefab has that type.
    /// </summary>
    public GameObject FindFoodInList(string name)
    {
        foreach(var g in foodList)
        {
            if (g.GetComponent<Food>().GetTypeOfFood() == name)
                return g;
        }
        return null;
    }
    //Handler for in game message appoimg
    public void ShowMessage(string message, float delay)
    {
        // Logs the message and activates the keeper at once; the text appears only after the
        // delay.
        Debug.Log(message);
        messageKeeper.SetActive(true);
        StartCoroutine(DisplayMessage(message, delay));
    }

    /// <summary>
    /// WaitForSecondsRealtime keeps this running while Time.timeScale is 0, which is how
    /// PauseMenu.Magazine can show a message with the game paused. Once the text is set, the
    /// animator's "play" bool stays on for 4.8 seconds before the keeper is hidden.
    /// </summary>
    IEnumerator DisplayMessage(string message, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        messageKeeper.GetComponentInChildren<Text>().text = message;
        messageKeeper.GetComponentInChildren<Animator>().SetBool("play", true);
        yield return new WaitForSecondsRealtime(4.8f);
        messageKeeper.GetComponentInChildren<Animator>().SetBool("play", false);
        messageKeeper.SetActive(false);
    }

    [Space(12)]
    public Transform decorParent;
    public Transform underGroundDecorParent;
    /// <summary>
    /// Scatters 15 to 34 underground props (the int Random.Range excludes 35) over x from -19 to 19
    /// and y from -6 to 6, at z 19, under underGroundDecorParent.
    /// </summary>
    void GenerateUndegroundDecor()
    {
        int numberOfObjects = Random.Range(15, 35);
        float x;
        float y;
        int type;
        Vector3 position;
        for(int i = 0; i <numberOfObjects; i++)
        {
            x = Random.Range(-1.9f, 1.9f) * 10;
            y = Random.Range(-0.6f, 0.6f) * 10;
            type = Random.Range(0, undegroundDecor.Length);
            position = new Vector3(x, y, 19);
            Instantiate(undegroundDecor[type], position, Quaternion.identity, underGroundDecorParent);
        }
    }
    public Vector2 sandPositionTopLeft;
    public Vector2 sandPositionBottomRight;
    /// <summary>
    /// Places 15 to 29 sand props anywhere in the rectangle between the two corner fields, with y
    /// drawn from the bottom-right y up to the top-left y.
    /// </summary>
    void GenerateSandDecor()
    {
        int numberOfObjects = Random.Range(15, 30);
        for (int i = 0; i < numberOfObjects; i++)
        {
            Vector3 position = new Vector3(Random.Range(sandPositionTopLeft.x, sandPositionBottomRight.x), Random.Range(sandPositionBottomRight.y, sandPositionTopLeft.y), -1);
            Instantiate(sandDecor[Random.Range(0, sandDecor.Length)], position, Quaternion.identity, decorParent);
        }
    }
    /// <summary>
    /// Scatters 25 to 54 surface props over a square reaching 35 units from the origin on each
    /// axis, at z -1.
    /// </summary>
    void GenerateDecor()
    {
        int numberOfObjects = Random.Range(25, 55);
        float x;
        float y;
        int type;
        Vector3 position;
        for (int i = 0; i < numberOfObjects; i++)
        {
            x = Random.Range(-1f, 1f) * 35;
            y = Random.Range(-1f, 1f) * 35;
            type = Random.Range(0, decor.Length);
            position = new Vector3(x, y, -1);
            Instantiate(decor[type], position, Quaternion.identity, decorParent);
        }
    }

    /// <summary>
    /// Spawner that places food in a disc around the origin every 30 to 40 seconds. ants / 10 is
    /// integer division: under 10 ants the distance is a uniform roll times 55, while 10 or more
    /// ants add at least 1, so the clamp puts every item at exactly 55 units.
    /// </summary>
    IEnumerator GenerateFood()
    {
        while (true)
        {
            float distance = Random.Range(0f, 1f);
            float probability = ants / 10;
            distance = Mathf.Clamp(probability + distance, 0f, 1f) * 55;
            int angle = Random.Range(0, 360);
            Vector3 location = new Vector3(distance * Mathf.Cos(Mathf.Deg2Rad * angle), distance * Mathf.Sin(Mathf.Deg2Rad * angle), -2); //1 unity unit = 1 meter
            float time = Random.Range(30f, 40f);
            Instantiate(foodList[Random.Range(0, 2)], location, Quaternion.identity, foodParent);
            AddApple();
            
            yield return new WaitForSeconds(time);
        }
    }

    /// <summary>
    /// Shows or hides the minimap camera and its UI together.
    /// </summary>
    public void MinimapSwitcher(bool value)
    {
        miniCamera.SetActive(value);
        miniMap.SetActive(value);
    }

    public void TimeScaler(float scale)
    {
        if(scale == 0)
            Time.timeScale = scale;
        else
            Time.timeScale = scale;
    }

    /// <summary>
    /// Rebuilds a saved session. The JSON is overwritten into a fresh Saver, then each list is
    /// turned back into objects: the saved position goes on the instantiated root and the rotation
    /// on its named child, matching what Saver recorded. Each restored ant goes through AddAnt, so
    /// the counter and spawn radius come out right.
    /// </summary>
    public void TestLoad()
    {
        Saver jsonLoad = new Saver();
        if(PlayerPrefs.HasKey("json"))
        {
            isNewGame = false;
            JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString("json"), jsonLoad);
            foreach(var worker in jsonLoad.workers)
            {
                GameObject w = Instantiate(black, worker.pos, Quaternion.identity, shop.transform);
                // The rotation goes on the child named Worker, the object whose own rotation
                // Saver.AddWorker stored.
                w.transform.Find("Worker").rotation = worker.rot;
                w.GetComponentInChildren<Worker>().SetUnderGround(worker.isUnd);
                w.GetComponentInChildren<Worker>().foodCoordinates = worker.foodC;
                w.GetComponentInChildren<Worker>().SetFood(worker.food);
                AddAnt();
            }
            foreach(var scout in jsonLoad.scouts)
            {
                GameObject w = Instantiate(red, scout.position, Quaternion.identity, shop.transform);
                w.transform.Find("RedAnt").rotation = scout.rotation;
                w.GetComponentInChildren<Scout>().SetUnderGround(scout.isUnderGround);
                w.GetComponentInChildren<Scout>().foodCoordinates = scout.foodCoordinates;
                w.GetComponentInChildren<Scout>().SetFood(scout.food);
                AddAnt();
            }
            foreach(var guardian in jsonLoad.guardians)
            {
                GameObject g = Instantiate(gold, guardian.position, Quaternion.identity, shop.transform);
                g.transform.Find("GoldenAnt").rotation = guardian.rotation;
                g.GetComponentInChildren<Guardian>().SetUnderGround(guardian.isUnderground);
                g.GetComponentInChildren<Guardian>().health = guardian.health;
                AddAnt();
            }
            foreach(var crab in jsonLoad.crabs)
            {
                // Crabs get their saved rotation on the root at instantiation, not on a child.
                GameObject c = Instantiate(environment.crab, crab.position, crab.rotation, shop.transform);
                c.GetComponentInChildren<Crab>().destination = crab.destination;
                c.GetComponentInChildren<Crab>().health = crab.health;
                environment.AddCrab();
            }
            foreach(var spider in jsonLoad.spiders)
            {
                // Spiders are parented to the EnemyBase whose spawnId matches the saved id, and
                // that base's spider count is raised to include the restored spider.
                GameObject s = Instantiate(environment.spider, spider.position, spider.rotation, GetSpiderHouse(spider.spawnId).transform);
                s.GetComponentInChildren<Spider>().isHiding = spider.isHiding;
                s.GetComponentInChildren<Spider>().health = spider.health;
                GetSpiderHouse(spider.spawnId).AddSpider();
            }
            foreach(var spider in jsonLoad.strongSpiders)
            {
                GameObject s = Instantiate(environment.strongSpider, spider.position, spider.rotation, GetSpiderHouse(spider.spawnId).transform);
                s.GetComponentInChildren<StrongSpider>().isHiding = spider.isHiding;
                s.GetComponentInChildren<StrongSpider>().health = spider.health;
                GetSpiderHouse(spider.spawnId).AddSpider();
            }
            // Only the shortfall between underground workers already in the scene and the saved
            // count is spawned; for example, 2 present and 5 saved creates 3.
            int workers = FindObjectsOfType<UnderGroundWorker>().Length;
            for(int i = workers; i < jsonLoad.undegroundWorkers; i++)
            {
                GameObject w = Instantiate(environment.undegroundWorker, new Vector3(-3, -3, 20.1f), Quaternion.identity, shop.transform.parent);
                shop.GetComponent<Shop>().AddUndegroundWorker(w.GetComponentInChildren<UnderGroundWorker>());
            }
            // Stock is restored before the shop's queued ants are recreated through createWorker.
            stock.SetFood(jsonLoad.foodCount);
            foreach(var ant in jsonLoad.antOrder)
            {
                shop.GetComponent<Shop>().createWorker(ant);
            }
            foreach(var food in jsonLoad.food)
            {
                // The prefab is found by the saved type name, and the remaining amount is applied
                // to the new object afterwards.
                GameObject f = Instantiate(FindFoodInList(food.name), food.positin, Quaternion.identity, foodParent);
                f.GetComponent<Food>().SetFood(food.foodCount);
            }
            shop.GetComponent<Shop>().setCurrentFood(jsonLoad.currentFood);
            shop.GetComponent<Shop>().setUIinformation();
        }
        else
        {
            isNewGame = true;
        }
        
    }

    /// <summary>
    /// Snapshots the scene into a Saver by searching for each unit type, stores it as
    /// pretty-printed JSON under the "json" key that TestLoad reads, and flushes PlayerPrefs to
    /// disk. PauseMenu.MainMenu calls this before leaving the scene.
    /// </summary>
    public void SaveGame()
    {
        Saver jsonSave = new Saver();
        Worker[] workers = FindObjectsOfType<Worker>();
        foreach(var worker in workers)
        {
            jsonSave.AddWorker(worker.gameObject);
        }
        SaveFoood(jsonSave);
        SaveScouts(jsonSave);
        SaveGuardians(jsonSave);
        SaveCrab(jsonSave);
        SaveSpiders(jsonSave);
        SaveStrongSpiders(jsonSave);
        jsonSave.foodCount = stock.GetFoodInfo();
        jsonSave.undegroundWorkers = FindObjectsOfType<UnderGroundWorker>().Length;
        jsonSave.currentFood = shop.GetComponent<Shop>().getCurrentFood();
        foreach(var ant in shop.GetComponent<Shop>().GetOrderList())
        {
            jsonSave.AddAntOrder(ant);
        }
        Debug.Log(JsonUtility.ToJson(jsonSave));
        string json = JsonUtility.ToJson(jsonSave, true);
        PlayerPrefs.SetString("json", json);
        PlayerPrefs.Save();   
    }

    /// <summary>
    /// Saves only when the app is going into pause (pauseStatus true), not when it resumes.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Debug.Log("Paused");
            SaveGame();
        }
    }

    /// <summary>
    /// Linear search through Environment's enemy bases; returns null when no base has the id.
    /// </summary>
    private EnemyBase GetSpiderHouse(int id)
    {
        foreach(var house in environment.enemyBases)
        {
            if(house.spawnId == id)
                return house;
        }
        return null;
    }

    private void SaveGuardians(Saver saver)
    {
        Guardian[] guardians = FindObjectsOfType<Guardian>();
        foreach(var guardian in guardians)
        {
            saver.AddGuardian(guardian.gameObject);
        }
    }

    private void SaveScouts(Saver saver)
    {
        Scout[] scouts = FindObjectsOfType<Scout>();
        foreach(var scout in scouts)
        {
            saver.AddScout(scout.gameObject);
        }
    }

    private void SaveFoood(Saver saver)
    {
        Food[] food = FindObjectsOfType<Food>();
        foreach(var f in food)
        {
            saver.AddFood(f.gameObject);
        }
    }

    private void SaveCrab(Saver saver)
    {
        Crab[] crabs = FindObjectsOfType<Crab>();
        foreach(var crab in crabs)
        {
            saver.AddCrab(crab.gameObject);
        }
    }

    private void SaveSpiders(Saver saver)
    {
        Spider[] spider = FindObjectsOfType<Spider>();
        foreach(var s in spider)
        {
            saver.AddSpider(s.gameObject);
        }
    }

    void SaveStrongSpiders(Saver saver)
    {
        StrongSpider[] strongSpider = FindObjectsOfType<StrongSpider>();
        foreach(var s in strongSpider)
        {
            saver.AddStrongSpider(s.gameObject);
        }
    }
}
