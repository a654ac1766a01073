/*
 * Pools follower objects. GetPooledObject reuses an inactive one, searching round-robin from
 * currentIndex, or instantiates a new one unless lockPoolSize is set. It then resets the follower
 * to Idle with the idle avatar. GetActiveCount counts the active ones.
 */
using System.Collections.Generic;
using AS;
using UnityEngine;

public class FollowerManager : MonoSingleton<FollowerManager> {
	GameObject prefabFollower;
	public bool lockPoolSize = false; // whether lock the number of allocated objects to scene camp size
	List<GameObject> pooledObjects;
	int currentIndex = 0;
	GameObject _avatarPrefab;

	void Awake () {
		pooledObjects = new List<GameObject>();
		prefabFollower = Resources.Load("Prefab/Role/Follower") as GameObject;
		_avatarPrefab = Resources.Load("Prefab/Role/FollowerAvatar") as GameObject;
		// The avatar prefab is kept inactive; Follower.AvatarIdle activates each copy it makes.
		_avatarPrefab.SetActive(false);
	}

	void Start() {
	}

	public int GetActiveCount() {
		int res = 0;
		for (int i = 0; i < pooledObjects.Count; i ++) {
			int index = (currentIndex + i) % pooledObjects.Count;
			if (pooledObjects[index].activeInHierarchy) {
				res ++;
			}
		}

		return res;
	}

	public GameObject GetPooledObject(bool active = true) {
		// 查找处于停用状态的用户, 重复利用其资源(从当前查找点开始找)
		//遍历所有对象=>是否不存在
		GameObject obj = null;
		for (int i = 0; i < pooledObjects.Count; i ++) {
			// Example: with 4 objects and currentIndex 2 the search order is 2, 3, 0, 1; taking
			// index 3 sets currentIndex to 0.
			int index = (currentIndex + i) % pooledObjects.Count;
			if (pooledObjects[index].activeInHierarchy == false) {
				currentIndex = (index + 1) % pooledObjects.Count;
				obj = pooledObjects[index];
				break;
			}
		}

		// 如果不存在，自动创建新的加入池中切换对象
		if (obj == null && !lockPoolSize) {
			// A new object leaves currentIndex unchanged. When the pool is locked and full, obj
			// stays null and null is returned.
			obj = Instantiate(prefabFollower);
			pooledObjects.Add(obj);
		}
		if (obj != null) {
			// 设置是否显示
			obj.SetActive(active);
			if (active) {
				// init follower
				Follower follower = obj.GetComponent<Follower>();
				follower.AvatarIdle = _avatarPrefab;
				if (follower.uid <= 0)
					follower.uid = pooledObjects.Count;
				follower.state = Follower.State.Idle;
			}
		}
		return obj;
	}
}
