// Stand-in for UnityEngine.Canvas (Unity engine): the UI root's scale factor and sorting order, nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        [SerializeField] float scaleFactorValue = 1f;

        [SerializeField] int sortingOrderValue;

        public float scaleFactor { get => scaleFactorValue; set => scaleFactorValue = value; }
        public int sortingOrder { get => sortingOrderValue; set => sortingOrderValue = value; }
    }
}
