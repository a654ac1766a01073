/*
 * For a player-driven Entity this state only handles firing: each frame, while the entity holds an
 * obstacle, it asks FindTarget with true for a target and fires when that target is in range.
 * Movement is not touched here.
 */
using AS;
using UnityEngine;

public class PlayerControlState : FSMState {
	// Singleton
	public static PlayerControlState Instance {
		get {
			if (mInstance == null) {
				lock (mLock) {
					if (mInstance == null)
						mInstance = new PlayerControlState();
				}
			}
			return mInstance;
		}
	}

	public virtual void Dispose() {
		mInstance = null;
	}

	public override void Execute(FSMEntity owner) {
		Entity entity = owner as Entity;

		if (entity.IsGrabObstacle()) {
			Entity target = entity.FindTarget(0, true);
			if (entity.CheckTargetInFireRange(target)) {
				// The aim vector runs from the entity to the target and is passed unnormalized.
				Vector3 direction = target.transform.position - entity.transform.position;
				entity.EnterFire(direction, entity.FireForce, target);
			}
		}
	}

	public override bool Enter(FSMEntity owner) {
		return true;
	}

	public override bool Exit(FSMEntity owner) {
		return true;
	}

	public PlayerControlState() { }
	protected static PlayerControlState mInstance;
	private static readonly object mLock = new object();
}
