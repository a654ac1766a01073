/*
 * Child trigger collider that reports obstacle contacts to its parent Entity: a thrown obstacle
 * that may collide with the owner's camp opens a short collision window, and a grabbable obstacle
 * that is not thrown is grabbed.
 */
using UnityEngine;


public class EntityCollideTrigger : MonoBehaviour {
	[HideInInspector]
	public Entity owner;

	void Awake() {
		// The Entity must sit on the direct parent; the collider stays off until Start.
		owner = transform.parent.GetComponent<Entity>();
		Debug.Assert(owner != null);
		Collider c = GetComponent<Collider>();
		if (c)
			c.enabled = false; // avoid check collision in prefab
	}

	void Start() {
		Collider c = GetComponent<Collider>();
		if (c)
			c.enabled = true;
	}

	protected void OnTriggerExit(Collider other) {
	}


	protected void OnTriggerEnter(Collider other) {
		if (other.transform.tag == "Obstacle") {
			Obstacle obstacle = other.GetComponent<Obstacle>();
			if (obstacle) {
				if (obstacle.IsThrowing) {
					// collide
					if (obstacle.CanCollideWithCampId(owner.camp.id)) {
						// No new collision window opens while the owner is already stunned or
						// dead.
						if (owner.fsm.CurrentState != CollideState.Instance &&
							owner.fsm.CurrentState != DeadState.Instance) {
							owner.SetCollideOpen(true, 0.5f);
						}
					}
				} else {
					// grab
					if (obstacle.CanGrab) {
						owner.Grab(obstacle);
					}
				}
			}
		}
	}
}
