// Part of the plain stand-in of Unity (see README): the transform hierarchy, rotating about z only.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        private Vector3 localPos;
        private float localAngle;
        private Vector3 scale = new Vector3(1, 1, 1);

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public Transform parent
        {
            get { return parentTransform; }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            float worldAngle = angle;
            Vector3 worldScale = lossyScale;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                if (newParent.gameObject.isPrefab && !gameObject.isPrefab)
                {
                    Engine.makePrefab(gameObject);
                }
            }
            if (worldPositionStays)
            {
                Vector3 p = newParent == null ? new Vector3(1, 1, 1) : newParent.lossyScale;
                scale = new Vector3(p.x == 0 ? 0 : worldScale.x / p.x, p.y == 0 ? 0 : worldScale.y / p.y, p.z == 0 ? 0 : worldScale.z / p.z);
                position = world;
                angle = worldAngle;
            }
        }

        // the z rotation in the world, in degrees
        internal float angle
        {
            get { return parentTransform == null ? localAngle : parentTransform.angle + localAngle; }
            set { localAngle = parentTransform == null ? value : value - parentTransform.angle; }
        }

        public Vector3 lossyScale
        {
            get
            {
                if (parentTransform == null)
                {
                    return scale;
                }
                Vector3 p = parentTransform.lossyScale;
                return new Vector3(p.x * scale.x, p.y * scale.y, p.z * scale.z);
            }
        }

        internal static Vector3 rotate(Vector3 v, float degrees)
        {
            float r = degrees * Mathf.Deg2Rad;
            float c = Mathf.Cos(r);
            float s = Mathf.Sin(r);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }

        public Vector3 TransformPoint(Vector3 local)
        {
            Vector3 s = lossyScale;
            return position + rotate(new Vector3(local.x * s.x, local.y * s.y, local.z * s.z), angle);
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 s = lossyScale;
            Vector3 v = rotate(world - position, -angle);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public Vector3 position
        {
            get
            {
                checkAlive();
                return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos);
            }
            set
            {
                checkAlive();
                localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
            }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(0, 0, angle); }
            set { angle = value.eulerAngles.z; }
        }

        public Vector3 eulerAngles
        {
            get { return new Vector3(0, 0, Mathf.Repeat(angle, 360)); }
            set { angle = value.z; }
        }

        public Vector3 up
        {
            get { return rotate(Vector3.up, angle); }
        }

        public Vector3 right
        {
            get { return rotate(Vector3.right, angle); }
        }

        public void Rotate(Vector3 eulers)
        {
            // Only eulers.z is applied here; Unity also turns the transform about x and y.
            localAngle += eulers.z;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float degrees)
        {
            // Only the sign of axis.z counts in this stub, so any axis is taken as +z or -z; Unity
            // turns about the given 3D axis.
            float turn = axis.z >= 0 ? degrees : -degrees;
            Vector3 offset = position - point;
            position = point + rotate(offset, turn);
            angle += turn;
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part && !child.destroyed)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }
    }

    // Every transform is one, so that the UI scripts find it.
    public class RectTransform : Transform
    {
        /// <summary>
        /// In this stub these are plain fields that move nothing, unlike Unity, where setting them
        /// changes the transform's position or size.
        /// </summary>
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 offsetMax;

        public Rect rect
        {
            // The rect is always centred on the origin, as if the pivot were (0.5, 0.5); Unity
            // offsets it by the actual pivot.
            get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
        }
    }
}
