/*
 * Collectable star: when an object tagged Player enters its trigger, the Entity on it gets the
 * star through CatchStar. The star then turns off and plays a pickup effect at its own position
 * and rotation.
 */
using UnityEngine;

public class Star : MonoBehaviour {
    // 算分系统
    public int score = 1;

	// Use this for initialization
	void Start () {
	}

    // 被拾取
    void OnCatched(GameObject go) {
        Entity entity = go.GetComponent<Entity>();
        // An object tagged Player with no Entity still turns the star off and plays the effect,
        // but nothing collects it.
        if (entity) {
            entity.CatchStar(this);
        }

        // The star is deactivated, not destroyed. Its transform stays readable for the effect
        // placement below.
        gameObject.SetActive(false);

        // 播放拾取特效
        GameObject effect = EffectManager.Instance.GetEffect(EffectManager.EffectType.kGetStar, true, true);
        effect.transform.position = gameObject.transform.position;
        effect.transform.rotation = gameObject.transform.rotation;
    }

    //触发碰撞检测（基于物理引擎）
    void OnTriggerEnter(Collider other) {
        // Only objects tagged Player trigger pickup. Anything else passes through.
        if (other.gameObject.tag == "Player") {
            OnCatched(other.gameObject);
        }
    }
}
