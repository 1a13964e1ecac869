// Stand-in for UnityEngine.UI.Slider (Unity UI): a value between its limits, no drawing.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] float minValueField;
        [SerializeField] float maxValueField = 1f;
        [SerializeField] float valueField;

        public float minValue { get => minValueField; set => minValueField = value; }
        public float maxValue { get => maxValueField; set => maxValueField = value; }
        public float value { get => valueField; set => valueField = Mathf.Clamp(value, minValueField, maxValueField); }
    }
}
