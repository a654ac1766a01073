/*
 * Stores task progress counters and role unlock flags in PlayerPrefs, one key per task type and
 * one key per role name. SaveRoleTask adds to a counter chosen by ETaskType, GetRoleTask reads it
 * back by a plain integer, and the role methods write and read a "1" flag. The last SaveData to
 * run Awake is reachable through the static Instance.
 */
using UnityEngine;
using AS;

public class SaveData : MonoBehaviour
{
    public static SaveData Instance;
    private Role role;

    void Awake() {
        // Each Awake overwrites this, so with more than one SaveData the last one woken is the one
        // callers reach.
        Instance = this;
    }

    void Start() {
        //获取本地任务数据
        role = Singleton<GameConfig>.Instance.RoleConfig;
    }

    /// <summary>
    /// Adds to the stored value rather than replacing it. A missing key reads as 0, so stored 3
    /// plus data 2 saves 5. A task type with no branch here changes nothing.
    /// </summary>
    public void SaveRoleTask(ETaskType roleTask, int data) {
        if (roleTask == ETaskType.NONLOCK) {
            // Unity PlayerPrefs.GetInt returns 0 for a missing key, so the first save stores data
            // as it is.
            data += PlayerPrefs.GetInt("noLockTaskComplete");
            PlayerPrefs.SetInt("noLockTaskComplete", data);
        }
        else if (roleTask == ETaskType.PLAYALL) {
            data += PlayerPrefs.GetInt("PLAYALLTask");
            PlayerPrefs.SetInt("PLAYALLTask", data);
        }
        else if (roleTask == ETaskType.PLAYSTAR) {
            data += PlayerPrefs.GetInt("PLAYSTARTask");
            PlayerPrefs.SetInt("PLAYSTARTask", data);
        }
        else if (roleTask == ETaskType.PLAYCHICKEN) {
            data += PlayerPrefs.GetInt("PLAYCHICKENTask");
            PlayerPrefs.SetInt("PLAYCHICKENTask", data);
        }
        else if (roleTask == ETaskType.CHAOSWAR) {
            data += PlayerPrefs.GetInt("CHAOSWARTask");
            PlayerPrefs.SetInt("CHAOSWARTask", data);
        }
        else if (roleTask == ETaskType.SIGNGAME) {
            data += PlayerPrefs.GetInt("SIGNGAMETask");
            PlayerPrefs.SetInt("SIGNGAMETask", data);
        }
        else if (roleTask == ETaskType.STARFIRST) {
            data += PlayerPrefs.GetInt("STARFIRSTTask");
            PlayerPrefs.SetInt("STARFIRSTTask", data);
        }
        else if (roleTask == ETaskType.CHICKENFIRST) {
            data += PlayerPrefs.GetInt("CHICKENFIRSTTask");
            PlayerPrefs.SetInt("CHICKENFIRSTTask", data);
        }
        else if (roleTask == ETaskType.CHAOSWARFIRST) {
            data += PlayerPrefs.GetInt("CHAOSWARFIRSTTask");
            PlayerPrefs.SetInt("CHAOSWARFIRSTTask", data);
        }
        else if (roleTask == ETaskType.WATCH) {
            data += PlayerPrefs.GetInt("WATCHTask");
            PlayerPrefs.SetInt("WATCHTask", data);
        }
        else if (roleTask == ETaskType.KILLER) {
            data += PlayerPrefs.GetInt("KILLERTask");
            PlayerPrefs.SetInt("KILLERTask", data);
        }
    }

    /// <summary>
    /// Takes a plain integer, not ETaskType. Each number must read the same key that SaveRoleTask
    /// writes for that task, or saved progress reads back as 0.
    /// </summary>
    public int GetRoleTask(int taskType) {
        //0：不限制任务 1：全部玩完 2：星星吃10颗 3：活下来
        //4：获取胜利 5：坚持第3天 6：第一次吃到星星 7：第一次吃到鸡腿
        //8：第一次获取胜利 9：生存之道 10：终结者
        int getdata = 0;
        if (taskType == 0) {
            getdata = PlayerPrefs.GetInt("noLockTaskComplete");
        }
        else if (taskType == 1) {
            getdata = PlayerPrefs.GetInt("PLAYALLTask");
        }
        else if (taskType == 2) {
            getdata = PlayerPrefs.GetInt("PLAYSTARTask");
        }
        else if (taskType == 3) {
            getdata = PlayerPrefs.GetInt("PLAYCHICKENTask");
        }
        else if (taskType == 4) {
            getdata = PlayerPrefs.GetInt("CHAOSWARTask");
        }
        else if (taskType == 5) {
            getdata = PlayerPrefs.GetInt("SIGNGAMETask");
        }
        else if (taskType == 6) {
            getdata = PlayerPrefs.GetInt("STARFIRSTTask");
        }
        else if (taskType == 7) {
            getdata = PlayerPrefs.GetInt("CHICKENFIRSTTask");
        }
        else if (taskType == 8) {
            getdata = PlayerPrefs.GetInt("CHAOSWARFIRSTTask");
        }
        else if (taskType == 9) {
            getdata = PlayerPrefs.GetInt("WATCHTask");
        }
        else if (taskType == 10) {
            getdata = PlayerPrefs.GetInt("KILLERTask");
        }
        // A number outside 0–10 matches no branch and returns 0, the same as a task never saved.
        return getdata;
    }

    public void SaveRoleState(string role_name) {
        // The flag is keyed by the role name itself, so each distinct name has its own key.
        PlayerPrefs.SetString(role_name, "1");
    }

    public string RoleIsUnlock(string role_name) {
        // Returns "1" once SaveRoleState has run for this name, and an empty string if it has not.
        string lockstate = PlayerPrefs.GetString(role_name);
        return lockstate;
    }
}
