/*
 * Keeps count of live crabs and spawns new ones as the ant colony grows, and grants extra
 * underground workers when the ant count reaches milestones. Awake caches the enemy bases, shop
 * and session so that Start can launch the spawner, which checks the session's ant count every 102
 * seconds. Crabs lower crabsCount through RemoveCrab when they die.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Environment : MonoBehaviour {
    public GameObject crab;
    public GameObject spider;
    public GameObject strongSpider;
    public GameObject undegroundWorker;
    public GameObject parent;
    int crabsCount;
    MainSession mainSession;
    Shop shop;
    bool isGetSecondWorker;
    public EnemyBase[] enemyBases { get; private set; }
    // Use this for initialization
    void Start () {
        CheckData();
    }

    private void Awake()
    {
        enemyBases = FindObjectsOfType<EnemyBase>();
        shop = FindObjectOfType<Shop>();
        mainSession = FindObjectOfType<MainSession>();
    }

    public void CheckData()
    {
        // Each call starts another spawner loop alongside any that are already running.
        StartCoroutine(EnemySpawner());
    }

    public void RemoveCrab()
    {
        crabsCount--;
    }

    public void AddCrab()
    {
        crabsCount++;
    }

    public void AntsCountChanged(int count)
    {
        // Milestones depend on how many workers exist. At 83 or more ants, one worker grows to
        // three (two are added) and two workers grow to three. From 24 to 82 ants, one worker
        // grows to two. New workers appear at (-3, -3, 20.1) under parent and are registered with
        // the shop.
        if(count >= 83)
        {
            if(FindObjectsOfType<UnderGroundWorker>().Length == 1)
            {
                GameObject undeground1 = Instantiate(undegroundWorker, new Vector3(-3, -3, 20.1f), Quaternion.identity, parent.transform);
                shop.AddUndegroundWorker(undeground1.GetComponentInChildren<UnderGroundWorker>());
                GameObject undeground2 = Instantiate(undegroundWorker, new Vector3(-3, -3, 20.1f), Quaternion.identity, parent.transform);
                shop.AddUndegroundWorker(undeground2.GetComponentInChildren<UnderGroundWorker>());
            }
            else if (FindObjectsOfType<UnderGroundWorker>().Length == 2)
            {
                mainSession.ShowMessage("You got third worker!", 0);
                GameObject undeground1 = Instantiate(undegroundWorker, new Vector3(-3, -3, 20.1f), Quaternion.identity, parent.transform);
                shop.AddUndegroundWorker(undeground1.GetComponentInChildren<UnderGroundWorker>());
            }
        }else if(count >= 24 && FindObjectsOfType<UnderGroundWorker>().Length == 1)
        {
            mainSession.ShowMessage("You got second worker!", 0);
            GameObject undeground = Instantiate(undegroundWorker, new Vector3(-3, -3, 20.1f), Quaternion.identity, parent.transform);
            shop.AddUndegroundWorker(undeground.GetComponentInChildren<UnderGroundWorker>());
        }
    }
    private IEnumerator EnemySpawner()
    {
        while (true)
        {
            int ants = mainSession.GetAntsCount();
            if (ants > 25)
            {
                // A crab is rolled only while there is less than one crab per 30 ants. With 40
                // ants, one crab allows a roll and two do not.
                if(crabsCount*30 < ants) SpawnCrabs(ants);
            }
            yield return new WaitForSeconds(102);
        }
    }
    
    void SpawnCrabs(int ants)
    {
        // The chance grows with the colony: 100 ants gives 50 + 25 = 75 against Random.Range(0,
        // 100), which returns 0 to 99, so a 75% chance. From 200 ants the spawn always succeeds.
        // Crabs enter at x 66 with y between -6 and 6.
        float percentage = 50 + ants / 4;
        if(Random.Range(0, 100) < percentage)
        {
            AddCrab();
            Instantiate(crab, new Vector3(66, Random.Range(-6f, 6f), -4), Quaternion.identity, transform);
            
        }
    }

}
