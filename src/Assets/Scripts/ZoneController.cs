using UnityEngine;
using UnityEngine.UI;

public class ZoneController : MonoBehaviour
{

    // Start is called before the first frame update
    private void Start()
    {
        
    }

    // Update is called once per frame
    private void Update()
    {
        
    }

    /// <summary>
    /// Any collider tagged "Enemy" entering the zone is reported to every Guardian in the scene,
    /// found by a scene-wide search on each entry.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Enemy") NotifyGuardian(collision.gameObject);
    }

    private void NotifyGuardian(GameObject enemy)
    {
        foreach (var guardian in FindObjectsOfType<Guardian>())
        {
            guardian.GetInfoAboutThreat(enemy);
        }
    }
}
