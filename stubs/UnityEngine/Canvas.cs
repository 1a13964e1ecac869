// Stand-in for UnityEngine.Canvas (Unity engine): the UI root's scale factor, nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        [SerializeField] float scaleFactorValue = 1f;

        public float scaleFactor { get => scaleFactorValue; set => scaleFactorValue = value; }
    }
}
