/*
 * Keeps one list of reusable effect objects per EffectType, filled lazily from the prefab mapped
 * to that type in Awake. GetEffect hands out an inactive pooled object if there is one, otherwise
 * instantiates a new child under this transform unless lockPoolSize is set. GetActiveCount counts
 * the active objects of one type. A single currentIndex is shared by every type's list.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : AS.MonoSingleton<EffectManager>
{

    public enum EffectType
    {
        kBomb,
        kDeath,
        kGetStar,
        kWalk
    }


    private Dictionary<EffectType, List<GameObject>> pooledObjects = new Dictionary<EffectType, List<GameObject>>();

    public GameObject prefabBomb;
    public GameObject prefabDeath;
    public GameObject prefabGetStar;
    public GameObject prefabWalk;

    public bool lockPoolSize;

    private Dictionary<EffectType, GameObject> prefabs;

    int currentIndex;

    // Awake is called when the script instance is being loaded.
    void Awake()
    {

        prefabs = new Dictionary<EffectType, GameObject>();
        prefabs[EffectType.kBomb] = prefabBomb;
        prefabs[EffectType.kDeath] = prefabDeath;
        prefabs[EffectType.kGetStar] = prefabGetStar;
        prefabs[EffectType.kWalk] = prefabWalk;
        foreach (EffectType type in System.Enum.GetValues(typeof(EffectType)))
        {
            pooledObjects[type] = new List<GameObject>();
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    public int GetActiveCount(EffectType type)
    {
        int count = 0;
        var list = pooledObjects[type];
        for (int i = 0; i < list.Count; i++)
        {
            // The rotated start does not change the result, since each element is visited exactly
            // once.
            int k = (currentIndex + i) % list.Count;


            if (list[k].activeInHierarchy)
            {
                count++;

            }
        }
        return count;
    }

    public GameObject GetEffect(EffectType type, bool active = true, bool cache = true)
    {
        // The pools hold one list per enum value (four), so any cast value of 4 or more returns
        // null.
        if ((int)type >= pooledObjects.Count)
            return null;
        var list = pooledObjects[type];
        for (int i = 0; i < list.Count; i++)
        {
            int k = (currentIndex + i) % list.Count;


            if (!list[k].activeInHierarchy)
            {
                // The next search starts just after the object handed out: in a list of 3, taking
                // index 2 sets currentIndex to 0.
                currentIndex = (k + 1) % list.Count;
                GameObject o = list[k];
                o.SetActive(active);
                return o;
            }
        }
        if (!lockPoolSize)
        {
            GameObject o = Instantiate(prefabs[type], transform);
            o.SetActive(active);
            // With cache false the new object is never added to a list, so it is neither reused
            // nor counted.
            if (cache)
            {
                pooledObjects[type].Add(o);
            }
            return o;
        }
        // Reached only when lockPoolSize is set and every pooled object of this type is active, so
        // callers must handle null.
        return null;
    }

}
