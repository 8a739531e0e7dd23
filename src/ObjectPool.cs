/*
 * Reuses GameObjects by keeping inactive instances in one queue per object name. GetObject
 * reactivates a queued instance or instantiates a new one when the queue is empty. PutObject
 * deactivates and enqueues an instance, or destroys it once the queue holds MaxCount. Preload
 * fills a queue in advance. Awake must run before any call, because it sets the static instance
 * and creates the dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 对象池
/// </summary>
public class ObjectPool : MonoBehaviour {

    public static ObjectPool instance;

    // 对象池，池中每种物体都用一个队列存储
    private Dictionary<string, Queue<GameObject>> pool;
    // 设置每种物体池中存储的物体的最大数量
    private int maxCount = int.MaxValue;
    public int MaxCount
    {
        get { return maxCount; }
        set
        {
            // Negative values become 0, and with 0 PutObject destroys every object handed back.
            maxCount = Mathf.Clamp(value, 0, int.MaxValue);
        }
    }
    // Use this for initialization
    void Awake()
    {
        instance = this;
        pool = new Dictionary<string, Queue<GameObject>>();
    }

    // 获取物体的方法
    public GameObject GetObject(GameObject go,Vector3 position,Quaternion rotation,Transform parent, Space space = Space.World)
    {
        // 判断池中有没有某物体对应的 队列，若没有，说明池中还没有放入该物体，也表示队列中的物体都已经被取出，此时要实例化一个新的物体。
        if (!pool.ContainsKey(go.name))
        {
            pool.Add(go.name, new Queue<GameObject>());
        }

        // 若该种物体对应的所有都被取出，说明池中已没有该物体，那么就实例化一个新的物体
        if (pool[go.name].Count == 0)
        {
            // The clone gets the prefab's name, because the name is the pool key it will be
            // returned under.
            GameObject 新对象 = Instantiate(go, position, rotation, parent);
            新对象.name = go.name;
            return 新对象;
        }

        // 取出要使用的物体，并设置位置和角度，然后激活该物体
        GameObject newObj = pool[go.name].Dequeue();
        // The position is assigned after reparenting, so the new parent does not shift the final
        // placement.
        newObj.transform.SetParent(parent);
        newObj.SetActive(true);
        if (space == Space.World)
        {
            newObj.transform.position = position;
        }
        else
        {
            // With Space.Self the position is local to the new parent, while the rotation below is
            // always set in world space.
            newObj.transform.localPosition = position;
        }
        newObj.transform.rotation = rotation;

        return newObj;
    }

    // 将使用完的物体放入对象池中 （就是回收物体）
    public void PutObject(GameObject go,float t)
    {
        // 判断相应物体队列的物体数量是否大于某个数，若是，则直接销毁该物体。
        if (pool[go.name].Count >= MaxCount)
        {
            // The delay t applies only on this destroy path; objects that are pooled are
            // deactivated immediately.
            Destroy(go, t);
            return;
        }

        go.SetActive(false);
        // 将物体放入对应队列中
        pool[go.name].Enqueue(go);
    }
          // 预加载
    public void Preload(GameObject go, int number,Transform parent)//直接调用即可。
    {
        if (!pool.ContainsKey(go.name))
        {
            pool.Add(go.name, new Queue<GameObject>());
        }

        for (int i = 0; i < number; i++)
        {
            GameObject newObj = Instantiate(go, parent);
            // Renamed for the same reason as in GetObject, so PutObject later finds the matching
            // queue.
            newObj.name = go.name;
            newObj.SetActive(false);
            pool[go.name].Enqueue(newObj);
        }
    }
   
}
