/*
 * A ranking row whose CompareTo puts higher counts first and, on equal counts, the smaller
 * lastTime first, so an ascending sort lists cells by rank.
 */
using UnityEngine;

public class RankCell : System.IComparable<RankCell> {

    public int uid;
    public string name;
    public int count;
    public float lastTime;

    public RankCell(int uid, string name, int count, float lastTime) {
        this.uid = uid;
        this.name = name;
        this.count = count;
        this.lastTime = lastTime;
    }

    // 排序大小
    public int CompareTo(RankCell other) {
        // A null other sorts after this cell. Example: counts 5 and 3 give -1, which puts the 5
        // first.
        if (other == null)
            return -1;

        // 排序规则一
        if (count > other.count)
            return -1;
        else if (count == other.count) {
            // Equal counts put the earlier lastTime first.
            return lastTime.CompareTo(other.lastTime);
        } else
            return 1;
    }
}
