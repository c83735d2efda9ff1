// A plain stand-in for the Unity engine: 2D trigger colliders, circles overlapping in x and y.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal virtual float Reach => 0.5f;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float Reach => radius;
    }

    public static class Physics2D
    {
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignored.Add((layer1, layer2)); ignored.Add((layer2, layer1)); }
            else { ignored.Remove((layer1, layer2)); ignored.Remove((layer2, layer1)); }
        }

        internal static void Reset() => touching = new HashSet<(Collider2D, Collider2D)>();

        // Each frame: pairs that start to overlap get OnTriggerEnter2D, each with the other collider.
        internal static void Step()
        {
            var colliders = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            var spots = colliders.Select(c => c.transform.position).ToArray();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    float dx = spots[i].x - spots[j].x, dy = spots[i].y - spots[j].y, reach = a.Reach + b.Reach;
                    // Overlap here is only the x and y distance between transform positions,
                    // checked against the summed reaches, with no scale, offset, isTrigger or
                    // Rigidbody2D check; Unity takes all of these into account.
                    if (dx * dx + dy * dy >= reach * reach || ignored.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)) && !touching.Contains((b, a))) entered.Add((a, b));
                }
            touching = now;
            foreach (var (a, b) in entered)
            {
                // Only enter messages are sent; Unity also sends OnTriggerStay2D and
                // OnTriggerExit2D.
                if (a && b) Engine.SendMessage(a.gameObject, "OnTriggerEnter2D", b);
                if (a && b) Engine.SendMessage(b.gameObject, "OnTriggerEnter2D", a);
            }
        }
    }
}
