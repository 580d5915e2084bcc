/*
 * Keeps a queue of inactive pooled components and pre-creates them, at most one per frame, until
 * maxPoolCount instances exist. GetObject takes a queued item or, when the queue is empty,
 * instantiates a new child. In both cases it resets the local transform, activates the item and
 * fires onGetObject. ReleaseObject deactivates an item, fires onReleaseObject and queues it, so
 * items must come back through it to be reused. Awake, Start and Update are not virtual, so
 * subclasses hook in through OnAwake, OnStart and OnUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ItemPooler<T> : MonoBehaviour where T : Component
{
    public T prefab;
    public Transform poolRoot;
    /// <summary>
    /// Caps only the background pre-creation in Update; GetObject still creates instances past this
    /// count when the queue is empty.
    /// </summary>
    public int maxPoolCount;
    /// <summary>
    /// Counts every instance this pooler has created, including those currently handed out.
    /// </summary>
    public int instanceCount;

    public System.Action<T> onReleaseObject;
    public System.Action<T> onGetObject;

    protected Queue<T> _queue = new Queue<T>();

    #region Unity Methods

    protected void Awake()
    {
        OnAwake();
    }

    protected void Start()
    {
        OnStart();
    }

    protected void Update()
    {
        if (Application.isPlaying)
        {
            if(poolRoot != null)
            {
                // One instance per frame at most: with maxPoolCount 20 and an empty pool, filling
                // it takes 20 frames.
                if (instanceCount < maxPoolCount)
                    _CreateObject();
            }
        }

        OnUpdate();
    }

    #endregion

    protected virtual void OnAwake(){}
    protected virtual void OnStart() { }
    protected virtual void OnUpdate() { }

    #region Public Methods

    public T GetObject(Transform root = null)
    {
        T item;
        Transform cachedTransform;

        // A queued item is reused only when poolRoot is set; with a null root it is parented back
        // under poolRoot.
        if (poolRoot != null && _queue.Count > 0)
        {
            item = _queue.Dequeue();
            cachedTransform = item.transform;

            if (root != null)
            {
                if (root != cachedTransform.parent)
                {
                    cachedTransform.parent = root;
                }
            }
            else
            {
                cachedTransform.parent = poolRoot;
            }
        }
        else
        {
            // A new instance is parented to root when one is given, else to poolRoot.
            GameObject go = NGUITools.AddChild(root == null ? poolRoot.gameObject : root.gameObject, prefab.gameObject);
            item = go.GetComponent<T>();
            cachedTransform = item.transform;

            instanceCount++;
        }

        // Reused and new items both get this reset, so callers always receive a zeroed local
        // transform under the chosen parent.
        cachedTransform.localPosition = Vector3.zero;
        cachedTransform.localScale = Vector3.one;
        cachedTransform.localRotation = Quaternion.identity;

        if (!item.gameObject.activeSelf)
            item.gameObject.SetActive(true);

        if (onGetObject != null)
            onGetObject(item);

        return item;
    }

    protected void _CreateObject()
    {
        GameObject go = NGUITools.AddChild(poolRoot.gameObject, prefab.gameObject);

        T component = go.GetComponent<T>();

        Transform cachedTransform = component.transform;

        cachedTransform.localPosition = Vector3.zero;
        cachedTransform.localScale = Vector3.one;
        cachedTransform.localRotation = Quaternion.identity;

        // Routing the new instance through ReleaseObject deactivates it and runs onReleaseObject
        // before it enters the queue.
        ReleaseObject(component);

        instanceCount++;
    }

    public void ReleaseObject(T item)
    {
        if (item.gameObject.activeSelf)
            item.gameObject.SetActive(false);

        if (onReleaseObject != null)
            onReleaseObject(item);

        _queue.Enqueue(item);
    }

    #endregion

    public static T1 Create<T1>(Transform poolRoot, T backgroundPrefab, int maxPoolCount) where T1 :ItemPooler<T>
    {
        // The pooler is added to the GUIMainBase singleton's poolRoot object; the poolRoot
        // argument only becomes the parent of pooled instances.
        T1 pooler = ((Component)SingletonBase<GUIMainBase>.Instance.poolRoot).gameObject.AddComponent<T1>();

        pooler.prefab = backgroundPrefab;
        pooler.poolRoot = poolRoot;
        pooler.maxPoolCount = maxPoolCount;

        return pooler;
    }
}
