/*
 * Spawns spiders at this position roughly once a minute. Spawning is capped by maxCount, paused
 * while it rains and limited to one spider per ten ants, and each spawn has a chance of being a
 * strong spider instead. count changes only through AddSpider and RemoveSpider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyBase : MonoBehaviour
{
    public GameObject enemy;
    public GameObject strongEnemy;
    public int maxCount; // enemies onscreen
    public int spawnId;

    private int count;
    private WeatherController weather;
    private MainSession mainSession;

    private void Start()
    {
        weather = FindObjectOfType<WeatherController>();
        mainSession = FindObjectOfType<MainSession>();
        StartCoroutine(Spawn());
    }

    public void AddSpider()
    {
        count++;
    }

    private IEnumerator Spawn()
    {
        while (true)
        {
            float time = Random.Range(55f, 70f);
            // With 2 spiders alive, a third needs more than 20 ants. The wait is drawn beforehand
            // and applies whether or not anything spawns.
            if (count < maxCount && !weather.isRainig && count * 10 < mainSession.GetAntsCount())
            {
                float probability = mainSession.GetAntsCount() / 100;
                if (Random.Range(0f, 1f) < probability)
                {
                    Instantiate(strongEnemy, transform.position, Quaternion.identity, transform);
                }
                else
                {
                    // Regular spiders are placed at z -2, while strong ones keep the base's own z.
                    Instantiate(enemy, new Vector3(transform.position.x, transform.position.y, -2), Quaternion.identity, transform);
                }
                AddSpider();
            }
            yield return new WaitForSeconds(time);
        }
    }

    public void RemoveSpider()
    {
        count--;
    }

    // Update is called once per frame
    private void Update()
    {
        
    }
}
