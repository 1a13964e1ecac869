// Stand-in for UnityEngine.Transform (Unity engine): plain hierarchy and positions, no rendering.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        Vector3 localPositionValue = Vector3.zero;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localScaleValue = Vector3.one;

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
        public Quaternion localRotation { get => localRotationValue; set => localRotationValue = value; }
        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }

        public Vector3 localEulerAngles
        {
            get => localRotationValue.eulerAngles;
            set => localRotationValue = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue);
            set => localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue;
            set => localRotationValue = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>
        /// The per-axis product of the parents' scales, ignoring rotation. Unity derives lossyScale
        /// from the full world matrix, so the two differ once a rotated child sits under a
        /// non-uniform scale.
        /// </summary>
        public Vector3 lossyScale =>
            parentTransform == null ? localScaleValue : Multiply(parentTransform.lossyScale, localScaleValue);

        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        /// <summary>
        /// Scales by lossyScale, then rotates and offsets, so no skew ever appears. Unity's
        /// localToWorldMatrix does skew points under rotated, non-uniformly scaled parents.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + rotation * Multiply(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point) =>
            Divide(Quaternion.Inverse(rotation) * (point - position), lossyScale);

        public void Rotate(Vector3 eulerAngles) => localRotationValue = localRotationValue * Quaternion.Euler(eulerAngles);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        static Vector3 Multiply(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentTransform)
                return;
            if (parent != null && parent.IsChildOf(this))
            {
                Debug.LogError("Cannot make " + name + " a child of its own descendant " + parent.name);
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = Lifecycle.IsLiveAndActive(gameObject);
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            else
                EngineHost.RemoveRoot(gameObject);
            parentTransform = parent;
            if (parent != null)
                parent.children.Add(this);
            else
                EngineHost.AddRoot(gameObject);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScale = parent == null ? worldScale : Divide(worldScale, parent.lossyScale);
            }
            Lifecycle.AfterActivityChange(gameObject, wasActive);
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform current = this; current != null; current = current.parentTransform)
                if (current == parent)
                    return true;
            return false;
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string step in path.Split('/'))
            {
                if (step.Length == 0)
                    continue;
                Transform next = null;
                foreach (Transform child in current.children)
                    if (child.name == step)
                    {
                        next = child;
                        break;
                    }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        List<Transform> Siblings()
        {
            if (parentTransform != null)
                return parentTransform.children;
            return EngineHost.RootTransforms();
        }

        public int GetSiblingIndex() => Siblings().IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null)
            {
                EngineHost.MoveRoot(gameObject, index);
                return;
            }
            parentTransform.children.Remove(this);
            index = index < 0 ? 0 : index > parentTransform.children.Count ? parentTransform.children.Count : index;
            parentTransform.children.Insert(index, this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal virtual void CopyLocalFrom(Transform other)
        {
            localPositionValue = other.localPositionValue;
            localRotationValue = other.localRotationValue;
            localScaleValue = other.localScaleValue;
        }
    }
}
