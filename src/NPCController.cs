/*
 * Computer-driven entity that keeps its state machine on PatrolState: it enters it on Start, and
 * goes back to it on reset and when firing ends. Its other hooks are empty.
 */
using UnityEngine;

public class NPCController : Entity {
    // Use this for initialization
    private void Awake() {
        // Calls Entity's own setup, which this Awake hides rather than overrides.
        base.Awake();
    }

    void Start () {
        base.Start();

        // start with patrol state
        fsm.ChangeState(PatrolState.Instance);
    }

    protected override void OnExecute() {
    }

    protected override void OnCollidedByObstacle() {
    }

    // reset entities status to normal
    protected override void ResetToNormalState() {
        fsm.ChangeState(PatrolState.Instance);
    }

    protected override void OnFollowerChange(bool add) {
    }

    protected override void OnEnterFire() {
    }

    /// <summary>
    /// Firing ends by going back to patrol, the same as ResetToNormalState.
    /// </summary>
    protected override void OnExitFire() {
        fsm.ChangeState(PatrolState.Instance);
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
