// Stand-in for Unity's UnityEngine.Transform and RectTransform (plain replacement for the engine, not Unity's code).
// Kept simple: position = parent's position + localPosition (no parent rotation or scale applied);
// rotation = parent's rotation * localRotation. On a RectTransform anchoredPosition is localPosition's
// x/y, and its screen rect is centred on position with size sizeDelta times the scales up the chain
// (screen coordinates equal world coordinates here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        internal Vector3 LossyScale
        {
            get
            {
                Vector3 s = localScale;
                for (Transform p = parentT; p != null; p = p.parentT) s = new Vector3(s.x * p.localScale.x, s.y * p.localScale.y, s.z * p.localScale.z);
                return s;
            }
        }

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Unity also keeps the world scale when worldPositionStays is true, by adjusting
        /// localScale; this stub restores only position and rotation and leaves localScale
        /// unchanged.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            for (Transform a = p; a != null; a = a.parentT)
            {
                if (a == this)
                {
                    Console.Error.WriteLine("SetParent: " + name + " cannot be parented under itself or a child");
                    return;
                }
            }
            Vector3 wp = position;
            Quaternion wr = rotation;
            bool live = gameObject.IsLive;
            Detach();
            Attach(p, live);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
            }
            FrameDriver.Activate(gameObject);
        }

        // Raw re-linking without messages: under p (last sibling), else a scene root when toScene.
        internal void Attach(Transform p, bool toScene = false)
        {
            if (p != null)
            {
                parentT = p;
                p.children.Add(this);
            }
            else if (toScene && !gameObject.inScene)
            {
                gameObject.inScene = true;
                FrameDriver.roots.Add(gameObject);
            }
        }

        internal void Detach()
        {
            if (parentT != null)
            {
                parentT.children.Remove(this);
                parentT = null;
            }
            else if (gameObject.inScene)
            {
                FrameDriver.roots.Remove(gameObject);
                gameObject.inScene = false;
            }
        }

        // A child's name or a slash path of names; inactive children are found too.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children)
                {
                    if (c.gameObject.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        internal RectTransform()
        {
        }

        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// Unity places this rect by the pivot (x = -pivot.x * width); this stub always centres it,
        /// which matches Unity only for a pivot of 0.5, 0.5.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);

        /// <summary>
        /// Unity sets the size relative to the current anchors; this stub writes sizeDelta
        /// directly, which matches Unity only when the anchors meet at one point.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 s = sizeDelta;
            if (axis == Axis.Horizontal) s.x = size;
            else s.y = size;
            sizeDelta = s;
        }

        internal Rect ScreenRect
        {
            get
            {
                Vector3 p = position, s = LossyScale;
                float w = sizeDelta.x * Math.Abs(s.x), h = sizeDelta.y * Math.Abs(s.y);
                return new Rect(p.x - w / 2f, p.y - h / 2f, w, h);
            }
        }
    }
}
