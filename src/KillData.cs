/*
 * Pairs an entity id with a time, both set at construction.
 */
using UnityEngine;

public class KillData
{
   public int entityId;
    public float time;

    public KillData(int entityId, float time)
    {
        this.entityId = entityId;
        this.time = time;
    }
}
