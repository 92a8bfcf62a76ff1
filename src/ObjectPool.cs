/*
 * Keeps a fixed number of reusable behaviours. Each slot creates its instance on first use, parked
 * inactive under poolTransform. Get hands out the first free slot's object. When every slot is in
 * use, Get either reuses the oldest one or returns null. Free finds the slot by object reference
 * and marks it available again. PoolableBehaviour stores the pool and slot references, so an
 * object can return itself. Get never activates an object; the caller has to.
 */
using UnityEngine;

public class ObjectPool<T> where T : PoolableBehaviour<T>
{
    ObjectPoolSlot<T>[] _objects;
    public T prefab;
    public Transform poolTransform;

    bool _automaticallyFreeOldestObject;

    public ObjectPool(T prefab, int size, Transform poolTransform, bool automaticallyFreeOldestObject = true)
    {
        _objects = new ObjectPoolSlot<T>[size];

        this.prefab = prefab;
        this.poolTransform = poolTransform;
        _automaticallyFreeOldestObject = automaticallyFreeOldestObject;

        for (int i = 0; i < _objects.Length; i++)
        {
            _objects[i] = new ObjectPoolSlot<T>(this, this.prefab);
            // Each slot points to itself, so Start can hand the object its own slot.
            _objects[i].mySlot = _objects[i];
        }
    }

    public T Get()
    {
        // When automatic freeing is on, the start value is +Infinity, so any used slot is older.
        // When it is off, the start value is −Infinity, so no slot qualifies and a full pool
        // yields null.
        float oldestTime = (_automaticallyFreeOldestObject ? 1 : -1) * Mathf.Infinity;
        int oldestIndex = -1;

        for (int i = 0; i < _objects.Length; i++)
        {
            var slot = _objects[i];

            if (slot.available)
            {
                slot.available = false;
                slot.usedTime = Time.time;

                slot.Start();

                return _objects[i].obj;
            }
            else
            {
                if (slot.usedTime < oldestTime)
                {
                    oldestTime = slot.usedTime;
                    oldestIndex = i;
                }
            }
        }

        // A reused slot only gets a fresh timestamp. Its object is not reset or re-parented, so it
        // is handed out in whatever state it was in.
        if (oldestIndex != -1)
        {
            _objects[oldestIndex].usedTime = Time.time;
            return _objects[oldestIndex].obj;
        }

        return null;
    }

    public void Free(T obj)
    {
        for (int i = 0; i < _objects.Length; i++)
        {
            if (_objects[i].obj == obj)
            {
                _objects[i].Free();
                break;
            }
        }
    }

    /// <summary>
    /// Creates the pool object. Basicly everything thats needed to make the slot ready for Instantiate.
    /// </summary>
    public class ObjectPoolSlot<T1> where T1 : PoolableBehaviour<T1>
    {
        public bool available;
        public float usedTime;
        public T1 obj;

        ObjectPool<T1> _pool;

        public ObjectPool<T1>.ObjectPoolSlot<T1> mySlot;

        T1 _prefab;

        public ObjectPoolSlot(ObjectPool<T1> pool, T1 prefab)
        {
            _prefab = prefab;

            _pool = pool;

            Reset();
        }

        public void Start()
        {
            if (obj == null)
            {
                // The instance is created only once per slot and kept for later Get calls. It
                // starts inactive and far off-screen, under the pool transform.
                obj = GameObject.Instantiate(_prefab);
                obj.gameObject.SetActive(false);

                obj.transform.position = -Vector3.one * 666f;
                obj.transform.parent = _pool.poolTransform;

                obj.pool = _pool;
                obj.slot = mySlot;
            }
        }

        public void Free()
        {
            Reset();
        }

        protected void Reset()
        {
            // Resetting stamps the current time, so a freed and reused slot counts as recently
            // used.
            available = true;
            usedTime = Time.time;

            if (obj != null)
            {
                obj.transform.parent = _pool.poolTransform;
                obj.gameObject.SetActive(false);
            }
        }
    }
}

public class PoolableBehaviour<T> : MonoBehaviour where T : PoolableBehaviour<T>
{
    public ObjectPool<T> pool;
    public ObjectPool<T>.ObjectPoolSlot<T> slot;

    public virtual void Free()
    {
        pool.Free(this as T);
    }
}
