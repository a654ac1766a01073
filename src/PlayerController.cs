/*
 * Player-driven entity: the state machine starts in PlayerControlState and goes back to it on
 * reset and when firing ends. Each OnExecute reads the joystick and either moves on the ground
 * plane or stops.
 */
using UnityEngine;

public class PlayerController : Entity {
    /// <summary>
    /// Hidden from the inspector, so it must be assigned by code before OnExecute first runs,
    /// because it is read there without a null check.
    /// </summary>
    [HideInInspector]
    public JoySticks joySticks;

    // Use this for initialization
    private void Awake() {
        // Calls Entity's setup, which this Awake hides rather than overrides.
        base.Awake();
    }

    void Start () {
        base.Start();

        // start with player controll state
        fsm.ChangeState(PlayerControlState.Instance);
    }

    protected override void OnExecute() {
        // move
        if (joySticks.IsWorking) {
            float h = joySticks.Horizontal;
            float v = joySticks.Vertical;

            // Stick vertical maps to world z, so pushing up moves forward on the x–z plane with no
            // y part.
            Vector3 moveDir = new Vector3(h, 0, v);

            // The stick values are not normalized, so moveDir can be as long as the joystick's
            // maxRadius.
            Move(moveDir, Time.deltaTime * MoveSpeed);
        }
        else {
            // Releasing the stick stops movement instead of leaving the last direction active.
            MoveStop();
        }
    }

    protected override void OnCollidedByObstacle() {
	}

    // reset entities status to normal
    protected override void ResetToNormalState() {
        fsm.ChangeState(PlayerControlState.Instance);
    }

    protected override void OnFollowerChange(bool add) {
    }

    protected override void OnEnterFire() {
    }

    protected override void OnExitFire() {
        fsm.ChangeState(PlayerControlState.Instance);
    }

    protected override void OnWillBeAttack(Obstacle obstacle) {
    }

    protected override void OnDodge(Obstacle obstacle) {
    }

    protected override void OnDead(Entity killer) {
    }

    protected override void OnRevive() {
    }
}
