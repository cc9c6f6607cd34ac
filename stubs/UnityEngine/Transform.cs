// Stand-in for Unity's Transform and RectTransform, written from the game's callers: a real
// parent/child hierarchy with local position, rotation and scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionValue;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localScaleValue = Vector3.one;

        public Transform parent { get { return parentValue; } set { SetParent(value, true); } }

        /// <summary>
        /// This is an internal method here, so game scripts cannot call it. Unity offers root as a
        /// public property.
        /// </summary>
        internal Transform root() { return parentValue == null ? this : parentValue.root(); }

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

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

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

        /// <summary>Moves along this object's own axes.</summary>
        public void Translate(Vector3 translation) { position += rotation * translation; }

        static float Divide(float a, float b) { return b == 0 ? 0 : a / b; }

        public void Rotate(float x, float y, float z) { localRotationValue = localRotationValue * Quaternion.Euler(x, y, z); }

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

        /// <summary>
        /// An out-of-range index throws List's ArgumentOutOfRangeException here. Unity throws a
        /// UnityException ("Transform child out of bounds").
        /// </summary>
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

        /// <summary>
        /// This enumerates a copy of the child list taken when the loop starts, so reparenting or
        /// destroying children inside a foreach changes nothing mid-loop. Unity's enumerator reads
        /// the live children by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        /// <summary>Makes this object's Transform a RectTransform, as adding a UI component does.</summary>
        internal RectTransform BecomeRect()
        {
            var rect = new RectTransform { gameObjectValue = gameObject };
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


        /// <summary>With the anchors together at the parent's centre, the local position.</summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get { return sizeDeltaValue; } set { sizeDeltaValue = value; } }

        public Rect rect
        {
            // The pivot is fixed at the centre, so the corner is always minus half the size. Unity
            // places the rect's corner by the RectTransform's pivot.
            get { return new Rect(-sizeDeltaValue.x / 2, -sizeDeltaValue.y / 2, sizeDeltaValue.x, sizeDeltaValue.y); }
        }
    }
}
