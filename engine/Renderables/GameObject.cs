using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using XnaGame.Actions;

namespace XnaGame.Renderables
{
    /// <summary>
    /// A node of the scene tree: a transform, a queue of actions and children.
    /// </summary>
    public class GameObject
    {
        /// <summary>
        /// Children list that sets and clears each child's Parent, so Clear detaches them all.
        /// </summary>
        public class ChildCollection : Collection<GameObject>
        {
            private GameObject _owner;

            public ChildCollection(GameObject owner) { _owner = owner; }

            protected override void InsertItem(int index, GameObject item)
            {
                base.InsertItem(index, item);
                item.Parent = _owner;
            }

            protected override void RemoveItem(int index)
            {
                this[index].Parent = null;
                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                foreach (GameObject child in this)
                    child.Parent = null;
                base.ClearItems();
            }
        }

        public Vector3 Position;
        public Vector3 Scale = Vector3.One;
        public Quaternion Rotation = Quaternion.Identity;
        public Vector3 Pivot;
        public Color Color = Color.White;
        public bool Visible = true;
        /// <summary>
        /// Pool flag only: true on a new object, cleared when a level takes it from a pool.
        /// </summary>
        public bool IsDead = true;
        public GameObject Parent { get; private set; }
        public ChildCollection Children { get; private set; }

        private List<GameAction> _actions = new List<GameAction>();

        public GameObject()
        {
            Children = new ChildCollection(this);
        }

        public void AddChild(GameObject child)
        {
            child.RemoveFromParent();
            Children.Add(child);
        }

        public void RemoveFromParent()
        {
            if (Parent != null)
                Parent.Children.Remove(this);
        }

        /// <summary>
        /// Queues an action; queued actions run one after another.
        /// </summary>
        public void RunAction(GameAction action)
        {
            _actions.Add(action);
        }

        public void KillAllActions()
        {
            _actions.Clear();
        }

        public bool HasNoActions
        {
            get { return _actions.Count == 0; }
        }

        /// <summary>
        /// Runs the actions, then OnTick, then the children, over a copy since ticking may remove
        /// objects.
        /// </summary>
        public void Tick(TimeSpan dt)
        {
            TimeSpan left = dt;
            while (_actions.Count > 0)
            {
                GameAction action = _actions[0];
                bool done = action.Step(this, ref left);
                if (!done)
                    break;
                // A callback may have cleared or refilled the queue.
                if (_actions.Count > 0 && _actions[0] == action)
                    _actions.RemoveAt(0);
            }
            OnTick(dt);
            foreach (GameObject child in new List<GameObject>(Children))
                child.Tick(dt);
        }

        protected virtual void OnTick(TimeSpan dt)
        {
        }

        /// <summary>
        /// Transform from this object's space into its parent's: the pivot lands on Position.
        /// </summary>
        public Matrix LocalTransform
        {
            get
            {
                return Matrix.CreateTranslation(-Pivot) * Matrix.CreateScale(Scale) * Matrix.CreateFromQuaternion(Rotation) * Matrix.CreateTranslation(Position);
            }
        }

        public Matrix WorldTransform
        {
            get { return Parent == null ? LocalTransform : LocalTransform * Parent.WorldTransform; }
        }

        protected virtual BoundingBox GetBoundingBox()
        {
            return ChildrenBoundingBox;
        }

        /// <summary>
        /// The children's boxes in this object's space.
        /// </summary>
        public BoundingBox ChildrenBoundingBox
        {
            get
            {
                bool any = false;
                BoundingBox box = new BoundingBox();
                foreach (GameObject child in Children)
                {
                    BoundingBox childBox = child.GetBoundingBox();
                    if (childBox.Min == childBox.Max)
                        continue;
                    Vector3[] corners = childBox.GetCorners();
                    Matrix transform = child.LocalTransform;
                    for (int i = 0; i < corners.Length; i++)
                        corners[i] = Vector3.Transform(corners[i], transform);
                    BoundingBox moved = BoundingBox.CreateFromPoints(corners);
                    box = any ? BoundingBox.CreateMerged(box, moved) : moved;
                    any = true;
                }
                return box;
            }
        }

        /// <summary>
        /// The box of this object and everything below it, in its own space.
        /// </summary>
        public BoundingBox WorldBoundingBox
        {
            get { return GetBoundingBox(); }
        }
    }
}
