/*
 * Save-game data model that MainSession converts to and from JSON with Unity's JsonUtility. Saver
 * holds one list per unit type plus plain stock and shop values. Each Add method reads a live
 * GameObject and appends a record, creating its list on first use. Unit records take position from
 * the object's parent and rotation from the object itself, which is how MainSession.TestLoad puts
 * them back: position on the instantiated root, rotation on the named child. The two structs hold
 * copies of Quaternion and Vector3 and convert implicitly in both directions.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Four-float copy of a Quaternion. The implicit operators let it be assigned to and from
/// Quaternion without a cast.
/// </summary>
[System.Serializable]
public struct SerializableQuaternion
{
    public float x;
    public float y;
    public float z;
    public float w;
 
    // Represents a Quaternion as a string
    public override string ToString()
    {
        // For the identity rotation this prints "[0, 0, 0, 1]".
        return string.Format("[{0}, {1}, {2}, {3}]", x, y, z, w);
    }
   
    public SerializableQuaternion(float rX, float rY, float rZ, float rW)
    {
        x = rX;
        y = rY;
        z = rZ;
        w = rW;
    }

    // Automatic conversion from SerializableQuaternion to Quaternion
    public static implicit operator Quaternion(SerializableQuaternion rValue)
    {
        return new Quaternion(rValue.x, rValue.y, rValue.z, rValue.w);
    }
 
    // Automatic conversion from Quaternion to SerializableQuaternion
    public static implicit operator SerializableQuaternion(Quaternion rValue)
    {
        return new SerializableQuaternion(rValue.x, rValue.y, rValue.z, rValue.w);
    }
}
 
/// <summary>
/// Three-float copy of a Vector3, with implicit conversions in both directions.
/// </summary>
[System.Serializable]
public struct SerializableVector3
{
    public float x;
    public float y;
    public float z;
 
    // Represents the Vector3 as a string
    public override string ToString()
    {
        return string.Format("[{0}, {1}, {2}]", x, y, z);
    }
   
    // Constructor
    public SerializableVector3(float rX, float rY, float rZ)
    {
        x = rX;
        y = rY;
        z = rZ;
    }
   
    // Implicit conversion from SerializableVector3 to Vector3   
    public static implicit operator Vector3(SerializableVector3 rValue)
    {
        return new Vector3(rValue.x, rValue.y, rValue.z);
    }
 
    // Implicit conversion from Vector3 to SerializableVector3   
    public static implicit operator SerializableVector3(Vector3 rValue)
    {
        return new SerializableVector3(rValue.x, rValue.y, rValue.z);
    }
}

/// <summary>
/// Root of the save record. Each list stays null until the matching Add call creates it.
/// MainSession.SaveGame fills a fresh instance on every save.
/// </summary>
[System.Serializable]
public class Saver
{
    public List<ScoutSaver> scouts;
    public List<CrabSaver> crabs;
    public List<GuardianSaver> guardians;
    [SerializeField]
    public List<FoodSaver> food;
    [SerializeField]
    public List<WorkerSaver> workers;
    [SerializeField]
    public List<string> antOrder;
    public List<SpiderSaver> spiders;
    public List<StrongSpiderSaver> strongSpiders;
    /// <summary>
    /// currentFood comes from Shop.getCurrentFood, foodCount from Stock.GetFoodInfo, and
    /// undegroundWorkers is the number of UnderGroundWorker objects. TestLoad hands each value back
    /// to the same owner.
    /// </summary>
    public int currentFood;
    public int foodCount;
    public int undegroundWorkers;

    public void AddScout(GameObject scout)
    {
        // The Scout component sits on this object, while the stored position is taken from its
        // parent.
        var newScout = new ScoutSaver(scout.transform.parent.position, scout.transform.rotation, 
                                        scout.GetComponent<Scout>().foodCoordinates, scout.GetComponent<Scout>().isUnderGround, 
                                        scout.GetComponent<Scout>().GetFoodInfo());
        if(scouts == null)
        {
            scouts = new List<ScoutSaver>();
        }
        scouts.Add(newScout);
    }

    public void AddCrab(GameObject crab)
    {
        var newCrab = new CrabSaver(crab.GetComponent<Crab>().destination, 
                                    crab.transform.parent.position, 
                                    crab.transform.rotation, 
                                    crab.GetComponent<Crab>().health);
        if(crabs == null)
        {
            crabs = new List<CrabSaver>();
        }
        crabs.Add(newCrab);
    }

    public void AddGuardian(GameObject guardian)
    {
        var newGuardian = new GuardianSaver(guardian.transform.parent.position, 
                                            guardian.transform.rotation, 
                                            guardian.GetComponent<Guardian>().isUnderGround,
                                            guardian.GetComponent<Guardian>().health);
        if(guardians == null)
        {
            guardians = new List<GuardianSaver>();
        }
        guardians.Add(newGuardian);
    }
    
    public void AddWorker(GameObject worker)
    {
        var newWorker = new WorkerSaver(worker.transform.parent.position, worker.transform.rotation, 
                                        worker.GetComponent<Worker>().foodCoordinates, worker.GetComponent<Worker>().isUnderGround,
                                        worker.GetComponent<Worker>().health, worker.GetComponent<Worker>().GetFoodInfo()); 
        if(workers == null)
        {
            workers = new List<WorkerSaver>();
        }
        workers.Add(newWorker);
    }

    public void AddFood(GameObject food)
    {
        // Food stores its own position rather than its parent's. Its type name is the key
        // FindFoodInList matches when loading.
        var newFood = new FoodSaver(food.transform.position, food.GetComponent<Food>().GetTypeOfFood(), food.GetComponent<Food>().GetFoodCount());
        if(this.food == null)
        {
            this.food = new List<FoodSaver>();
        }
        this.food.Add(newFood);
    }

    /// <summary>
    /// Only the type string is kept. TestLoad passes each string back to Shop.createWorker in list
    /// order, so the queue order is preserved.
    /// </summary>
    public void AddAntOrder(BasicAnt ant)
    {
        if(antOrder == null)
        {
            antOrder = new List<string>();
        }
        antOrder.Add(ant.antType);
    }

    public void AddSpider(GameObject spider)
    {
        // GetBaseId supplies the spawnId that TestLoad uses to find the owning EnemyBase.
        var newSpider = new SpiderSaver(spider.transform.parent.position, spider.transform.rotation,
                                        spider.GetComponent<Spider>().isHiding, spider.GetComponent<Spider>().health, spider.GetComponent<Spider>().GetBaseId());
        if(spiders == null)
        {
            spiders = new List<SpiderSaver>();
        }
        spiders.Add(newSpider);                         
    }

    public void AddStrongSpider(GameObject spider)
    {
        var newSpider = new StrongSpiderSaver(spider.transform.parent.position, spider.transform.rotation,
                                        spider.GetComponent<StrongSpider>().isHiding, spider.GetComponent<StrongSpider>().health, spider.GetComponent<StrongSpider>().GetBaseId());
        if(strongSpiders == null)
        {
            strongSpiders = new List<StrongSpiderSaver>();
        }
        strongSpiders.Add(newSpider);
    }
}

/// <summary>
/// JsonUtility matches JSON keys to these field names, so renaming a field leaves it at its default
/// when an older save is loaded.
/// </summary>
[System.Serializable]
public class ScoutSaver
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 foodCoordinates;
    public bool isUnderGround;
    public string food;

    public ScoutSaver(Vector3 position, Quaternion rotation, Vector3 foodCoordinates, bool isUnderGround, string food)
    {
        this.position = position;
        this.rotation = rotation;
        this.foodCoordinates = foodCoordinates;
        this.isUnderGround = isUnderGround;
        this.food = food;
    }
}

[System.Serializable]
public class CrabSaver
{
    /// <summary>
    /// Restored onto Crab.destination when loading.
    /// </summary>
    public Vector3 destination;
    public Vector3 position;
    public Quaternion rotation;
    public int health;

    public CrabSaver(Vector3 destination, Vector3 position, Quaternion rotation, int health)
    {
        this.destination = destination;
        this.position = position;
        this.rotation = rotation;
        this.health = health;
    }
}

[System.Serializable]
public class DecorSaver
{
    public Vector3 position;
    public string name;
}

[System.Serializable]
public class FoodSaver
{
    /// <summary>
    /// The field name positin is also the JSON key, read back in TestLoad as food.positin.
    /// </summary>
    public Vector3 positin;
    public string name;
    public int foodCount;

    public FoodSaver(Vector3 positin, string name, int foodCount)
    {
        this.positin = positin;
        this.name = name;
        this.foodCount = foodCount;
    }
}

[System.Serializable]
public class GuardianSaver
{
    public Vector3 position;
    public Quaternion rotation;
    public bool isUnderground;
    public int health;

    public GuardianSaver(Vector3 position, Quaternion rotation, bool isUnderground, int health)
    {
        this.position = position;
        this.rotation = rotation;
        this.isUnderground = isUnderground;
        this.health = health;
    }
}

 

[System.Serializable]
public class SpiderSaver
{
    public Vector3 position;
    public Quaternion rotation;
    public bool isHiding;
    public int health;
    /// <summary>
    /// Identifies the EnemyBase the spider belongs to; loading reparents the spider there and adds
    /// it to that base's count.
    /// </summary>
    public int spawnId;

    public SpiderSaver(Vector3 position, Quaternion rotation, bool isHiding, int health, int spawnId)
    {
        this.position = position;
        this.rotation = rotation;
        this.isHiding = isHiding;
        this.health = health;
        this.spawnId = spawnId;
    }
}

/// <summary>
/// Same shape as SpiderSaver, but kept in its own list so loading instantiates the strong spider
/// prefab.
/// </summary>
[System.Serializable]
public class StrongSpiderSaver
{
    public Vector3 position;
    public Quaternion rotation;
    public bool isHiding;
    public int health;
    public int spawnId;

    public StrongSpiderSaver(Vector3 position, Quaternion rotation, bool isHiding, int health, int spawnId)
    {
        this.position = position;
        this.rotation = rotation;
        this.isHiding = isHiding;
        this.health = health;
        this.spawnId = spawnId;
    }
}
