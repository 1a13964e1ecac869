// Stand-in for UnityEngine.Camera (Unity engine): screen and world points map 1:1, no rendering.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        // The view has the screen's shape.
        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        public Vector3 WorldToScreenPoint(Vector3 position) => position;

        // From the screen point straight into the view.
        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(position), Vector3.forward);
    }
}
