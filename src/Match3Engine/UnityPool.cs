/*
 * Extends Pool<T> for Unity objects, keeping pooled objects under one parent transform and calling
 * their pool hooks. CreateObject reparents a new object and sets its DespawnAction to PutObject.
 * GetObject calls OnPoolExit after taking an object from the base, while PutObject reparents the
 * item, hands it to the base and then calls OnPoolEnter.
 */
using System;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Pool for unity objects kept under a parent transform.
    /// </summary>
    public sealed class UnityPool<T> : Pool<T> where T : UnityEngine.Object, IUnityPoolable
    {
        //! Parent for pooled objects.
        private readonly Transform _parent;
        //! Objects are toggled active on exit and enter.
        private readonly bool _active;

        public UnityPool(Func<T> objGenerator, Transform parent, string name = null, bool activePool = false) : base(objGenerator)
        {
            // A null or empty name uses parent directly, so Clear later destroys the caller's own
            // parent GameObject rather than a dedicated container.
            if (string.IsNullOrEmpty(name))
            {
                _parent = parent;
            }
            else
            {
                var container = new GameObject(name);
                container.transform.SetParent(parent, false);
                _parent = container.transform;
            }

            _active = activePool;
            // With activePool false the parent is deactivated instead, hiding pooled children as a
            // group rather than one by one.
            _parent.gameObject.SetActive(_active);
        }

        public override T GetObject()
        {
            var obj = base.GetObject();
            if (_active)
            {
                obj.gameObject.SetActive(true);
            }

            obj.OnPoolExit();
            return obj;
        }

        public override void PutObject(T item)
        {
            if (_active)
            {
                item.gameObject.SetActive(false);
            }

            item.gameObject.transform.SetParent(_parent);
            base.PutObject(item);
            item.OnPoolEnter();
        }

        public override T CreateObject()
        {
            var obj = base.CreateObject();
            if (_active)
            {
                obj.gameObject.SetActive(false);
            }

            obj.gameObject.transform.SetParent(_parent);
            obj.DespawnAction = () => PutObject(obj);
            return obj;
        }

        //! Creates objects in advance and puts them into the pool.
        public void Cache(int count)
        {
            // Each cached object goes through CreateObject and then PutObject, so it is parented,
            // wired and given OnPoolEnter; a count of zero or less adds none.
            for (var i = 0; i < count; i++)
            {
                PutObject(CreateObject());
            }
        }

        public override void Clear()
        {
            base.Clear();
            UnityEngine.Object.Destroy(_parent.gameObject);
        }
    }
}
