/*
 * Holds an Entity in place for a collision stun: each frame it counts down collideStateTimeRemain
 * and zeroes the rigidbody's velocity, and when the time runs out it calls Dead or
 * RecoverFromCollide depending on IsDead. Setup and teardown are left to the entity's
 * EnterCollideState and ExitCollideState.
 */
using AS;
using UnityEngine;

public class CollideState : FSMState {
	// Singleton
	public static CollideState Instance {
		get {
			if (mInstance == null) {
				lock (mLock) { // Leave this, useful in a few rare cases, not that expesive
					if (mInstance == null)
						mInstance = new CollideState();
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

		entity.collideStateTimeRemain -= Time.deltaTime;

		Rigidbody rigidbody = entity.GetComponent<Rigidbody>();
		// Zeroed on every frame, so the entity does not drift while stunned.
		rigidbody.velocity = Vector3.zero;

		if (entity.collideStateTimeRemain <= 0) {
			if (entity.IsDead) {
				entity.Dead();
			} else {
				entity.RecoverFromCollide();
			}
		}
	}

	public override bool Enter(FSMEntity owner) {
		Entity entity = owner as Entity;

		entity.EnterCollideState();
		return true;
	}

	public override bool Exit(FSMEntity owner) {
		Entity entity = owner as Entity;

		entity.ExitCollideState();
		return true;
	}

	public CollideState() { }
	protected static CollideState mInstance;
	private static readonly object mLock = new object();
}
