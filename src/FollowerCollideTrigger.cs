/*
 * Child trigger of a Follower. While following, a thrown obstacle that may collide with the
 * leader's camp opens the follower's collision window. While idle, touching a Player-tagged Entity
 * makes that entity the leader, provided the entity accepts it through AddFollower.
 */
using UnityEngine;


public class FollowerCollideTrigger : MonoBehaviour {
	[HideInInspector]
	public Follower owner;

	void Awake() {
		owner = transform.parent.GetComponent<Follower>();
		Collider c = GetComponent<Collider>();
		if (c)
			c.enabled = false; // avoid check collision in prefab
	}

	void Start() {
		Collider c = GetComponent<Collider>();
		if (c)
			c.enabled = true;
	}

	protected void OnTriggerEnter(Collider other) {
		if (other.tag == "Obstacle") {
			if(owner.state == Follower.State.Follow && owner.Leader) {
				Obstacle obstacle = other.GetComponent<Obstacle>();
				if (obstacle && obstacle.IsThrowing && obstacle.CanCollideWithCampId(owner.Leader.camp.id))
				{
					owner.SetCollideOpen(true, 0.5f);
				}
			}
		} else if(other.tag == "Player" && owner.state == Follower.State.Idle) {
			if (owner.Leader) {
				Debug.Log("already has leader");
				return;
			}
			// not has leader, try join the leader
			Entity leader = other.GetComponent<Entity>();
			// AddFollower must accept first; only then is Leader set, which enters Follow.
			if(leader && leader.AddFollower(owner)) {
				owner.Leader = leader;
			}
		}
	}
}
