/*
 * Destroys its parent object `time` seconds (0.6 by default) after starting.
 */
using UnityEngine;

public class FloatingText : MonoBehaviour
{
    public float time = 0.6f;

    private void Start()
    {
        Destroy(this.transform.parent.gameObject, time);
    }
}
