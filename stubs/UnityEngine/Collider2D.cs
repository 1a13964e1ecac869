// Stand-in for UnityEngine.Collider2D and BoxCollider2D (Unity engine): a box on its transform, its world bounds and whether a point is inside; no physics.
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public abstract bool OverlapPoint(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 sizeValue = Vector2.one;

        // The box's corners taken to world space; the bounds hold them all.
        public Bounds bounds
        {
            get
            {
                Vector2 half = sizeValue * 0.5f;
                var box = new Bounds(transform.TransformPoint(-half), Vector3.zero);
                box.Encapsulate(new Bounds(transform.TransformPoint(half), Vector3.zero));
                box.Encapsulate(new Bounds(transform.TransformPoint(new Vector2(half.x, -half.y)), Vector3.zero));
                box.Encapsulate(new Bounds(transform.TransformPoint(new Vector2(-half.x, half.y)), Vector3.zero));
                return box;
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(local.x) <= sizeValue.x * 0.5f && Mathf.Abs(local.y) <= sizeValue.y * 0.5f;
        }
    }
}
