// Stand-in for UnityEngine.RectTransform (Unity engine): plain rectangle values, no layout or rendering.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 sizeDeltaValue = new Vector2(100f, 100f);
        Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get => sizeDeltaValue; set => sizeDeltaValue = value; }

        /// <summary>
        /// This is always the local x and y, whatever the anchors and parent; Unity measures it
        /// from the anchor reference point, so the two agree only when that point sits at the
        /// parent's local origin.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Scale(sizeDeltaValue, pivotValue);
            set => SetOffsets(value, offsetMax);
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Scale(sizeDeltaValue, Vector2.one - pivotValue);
            set => SetOffsets(offsetMin, value);
        }

        void SetOffsets(Vector2 min, Vector2 max)
        {
            sizeDeltaValue = max - min;
            anchoredPosition = min + Scale(sizeDeltaValue, pivotValue);
        }

        public Rect rect
        {
            get
            {
                Vector2 parentSize = Vector2.zero;
                if (parent is RectTransform parentRect)
                {
                    Rect parentBox = parentRect.rect;
                    parentSize = new Vector2(parentBox.width, parentBox.height);
                }
                Vector2 size = sizeDeltaValue + Scale(anchorMaxValue - anchorMinValue, parentSize);
                return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);
            }
        }

        // Bottom left, top left, top right, bottom right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // Unity logs an error and returns when the array is null or holds fewer than four
            // elements, while here that throws instead.
            Rect box = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(box.xMin, box.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(box.xMin, box.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(box.xMax, box.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(box.xMax, box.yMin));
        }

        static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

        internal override void CopyLocalFrom(Transform other)
        {
            base.CopyLocalFrom(other);
            if (other is RectTransform otherRect)
            {
                sizeDeltaValue = otherRect.sizeDeltaValue;
                pivotValue = otherRect.pivotValue;
                anchorMinValue = otherRect.anchorMinValue;
                anchorMaxValue = otherRect.anchorMaxValue;
            }
        }
    }
}
