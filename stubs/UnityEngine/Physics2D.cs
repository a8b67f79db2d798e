// Stand-in for the game engine's 2D trigger colliders, written for this project: a circle of a radius in
// world units; EngineHost sends OnTriggerEnter2D when two enabled colliders start to overlap.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public float radius = 50;

        internal float WorldRadius => radius * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));
    }
}
