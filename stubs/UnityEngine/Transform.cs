// Stand-in for Unity's Transform and RectTransform, written from the game's callers: a real
// parent/child hierarchy with local position, rotation and scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionValue;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localScaleValue = Vector3.one;

        public Transform parent { get { return parentValue; } set { SetParent(value, true); } }

        public Transform root { get { return parentValue == null ? this : parentValue.root; } }

        public int childCount { get { return children.Count; } }

        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }

        public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }

        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }

        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 localEulerAngles { get { return localRotationValue.eulerAngles; } set { localRotationValue = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, p);
            return parentValue == null ? local : parentValue.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = (parentValue == null ? p : parentValue.InverseTransformPoint(p)) - localPositionValue;
            q = Quaternion.Inverse(localRotationValue) * q;
            return new Vector3(Divide(q.x, localScaleValue.x), Divide(q.y, localScaleValue.y), Divide(q.z, localScaleValue.z));
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        static float Divide(float a, float b) { return b == 0 ? 0 : a / b; }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Rotate(Vector3 eulers) { localRotationValue = localRotationValue * Quaternion.Euler(eulers); }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir);
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = p;
            if (p != null)
            {
                p.children.Add(this);
                if (p.gameObject.scene != gameObject.scene) gameObject.MoveToScene(p.gameObject.scene);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScaleValue = new Vector3(Divide(scale.x, ps.x), Divide(scale.y, ps.y), Divide(scale.z, ps.z));
            }
            if (wasActive != gameObject.activeInHierarchy) StandIn.Player.ActiveChanged(gameObject, !wasActive);
        }

        public void SetAsLastSibling()
        {
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Add(this);
        }

        public void SetAsFirstSibling()
        {
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(0, this);
        }

        public int GetSiblingIndex() { return parentValue == null ? 0 : parentValue.children.IndexOf(this); }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>A child by name, or a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }

        public bool IsChildOf(Transform p) { return this == p || (parentValue != null && parentValue.IsChildOf(p)); }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        /// <summary>Makes this object's Transform a RectTransform, as adding a UI component does.</summary>
        internal RectTransform BecomeRect()
        {
            var rect = new RectTransform { gameObjectValue = gameObject, name = name };
            rect.parentValue = parentValue;
            rect.localPositionValue = localPositionValue;
            rect.localRotationValue = localRotationValue;
            rect.localScaleValue = localScaleValue;
            rect.children.AddRange(children);
            foreach (Transform c in children) c.parentValue = rect;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(this)] = rect;
            gameObject.components[0] = rect;
            return rect;
        }
    }

    public class RectTransform : Transform
    {
        Vector2 sizeDeltaValue = new Vector2(100, 100);

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>The position of the pivot against the anchors; with the anchors together it is the local position.</summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }

        public Vector2 sizeDelta { get { return sizeDeltaValue; } set { sizeDeltaValue = value; } }

        public Rect rect
        {
            get { return new Rect(-pivot.x * sizeDeltaValue.x, -pivot.y * sizeDeltaValue.y, sizeDeltaValue.x, sizeDeltaValue.y); }
        }

        public Vector2 offsetMin { get; set; }

        public Vector2 offsetMax { get; set; }
    }
}
