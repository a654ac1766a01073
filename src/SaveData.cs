using UnityEngine;
using AS;

/// <summary>
/// Task progress and role unlocks kept in PlayerPrefs. Instance points to the last SaveData that
/// woke.
/// </summary>
public class SaveData : MonoBehaviour
{
    public static SaveData Instance;
    private Role role;

    void Awake() {
        Instance = this;
    }

    void Start() {
        //获取本地任务数据
        role = Singleton<GameConfig>.Instance.RoleConfig;
    }

    /// <summary>
    /// Adds to the stored total rather than replacing it. For example, stored 3 plus data 2 gives
    /// 5. A missing key reads as 0, and task types not listed change nothing.
    /// </summary>
    public void SaveRoleTask(ETaskType roleTask, int data) {
        if (roleTask == ETaskType.NONLOCK) {
            // Key names here must match the keys GetRoleTask reads.
            int complete = PlayerPrefs.GetInt("noLockTaskComplete");
            data += complete;
            PlayerPrefs.SetInt("noLockTaskComplete", data);
        }
        else if (roleTask == ETaskType.PLAYALL) {
            int playAll = PlayerPrefs.GetInt("PLAYALLTask");
            data += playAll;
            PlayerPrefs.SetInt("PLAYALLTask", data);
        }
        else if (roleTask == ETaskType.PLAYSTAR) {
            int playStar = PlayerPrefs.GetInt("PLAYSTARTask");
            data += playStar;
            PlayerPrefs.SetInt("PLAYSTARTask", data);
        }
        else if (roleTask == ETaskType.PLAYCHICKEN) {
            int playChicken = PlayerPrefs.GetInt("PLAYCHICKENTask");
            data += playChicken;
            PlayerPrefs.SetInt("PLAYCHICKENTask", data);
        }
        else if (roleTask == ETaskType.CHAOSWAR) {
            int PLAYCHAOSWARTask = PlayerPrefs.GetInt("CHAOSWARTask");
            data += PLAYCHAOSWARTask;
            PlayerPrefs.SetInt("CHAOSWARTask", data);
        }
        else if (roleTask == ETaskType.SIGNGAME) {
            int signgame = PlayerPrefs.GetInt("SIGNGAMETask");
            data += signgame;
            PlayerPrefs.SetInt("SIGNGAMETask", data);
        }
        else if (roleTask == ETaskType.STARFIRST) {
            int starfirst = PlayerPrefs.GetInt("STARFIRSTTask");
            data += starfirst;
            PlayerPrefs.SetInt("STARFIRSTTask", data);
        }
        else if (roleTask == ETaskType.CHICKENFIRST) {
            int chickenfirst = PlayerPrefs.GetInt("CHICKENFIRSTTask");
            data += chickenfirst;
            PlayerPrefs.SetInt("CHICKENFIRSTTask", data);
        }
        else if (roleTask == ETaskType.CHAOSWARFIRST) {
            int kingfirst = PlayerPrefs.GetInt("CHAOSWARFIRSTTask");
            data += kingfirst;
            PlayerPrefs.SetInt("CHAOSWARFIRSTTask", data);
        }
        else if (roleTask == ETaskType.WATCH) {
            int WATCH = PlayerPrefs.GetInt("WATCHTask");
            data += WATCH;
            PlayerPrefs.SetInt("WATCHTask", data);
        }
        else if (roleTask == ETaskType.KILLER) {
            int KILLER = PlayerPrefs.GetInt("KILLERTask");
            data += KILLER;
            PlayerPrefs.SetInt("KILLERTask", data);
        }
    }

    /// <summary>
    /// Reads by number, and each number is tied to one key written by SaveRoleTask; for example, 4
    /// reads CHAOSWARTask. Any other number returns 0.
    /// </summary>
    public int GetRoleTask(int taskType) {
        //0：不限制任务 1：全部玩完 2：星星吃10颗 3：活下来
        //4：获取胜利 5：坚持第3天 6：第一次吃到星星 7：第一次吃到鸡腿
        //8：第一次获取胜利 9：生存之道 10：终结者
        int getdata = 0;
        if (taskType == 0) {
            var task = PlayerPrefs.GetInt("noLockTaskComplete");
            getdata = task;
        }
        else if (taskType == 1) {
            var task = PlayerPrefs.GetInt("PLAYALLTask");
            getdata = task;
        }
        else if (taskType == 2) {
            var task = PlayerPrefs.GetInt("PLAYSTARTask");
            getdata = task;
        }
        else if (taskType == 3) {
            var task = PlayerPrefs.GetInt("PLAYCHICKENTask");
            getdata = task;
        }
        else if (taskType == 4) {
            var task = PlayerPrefs.GetInt("CHAOSWARTask");
            getdata = task;
        }
        else if (taskType == 5) {
            var task = PlayerPrefs.GetInt("SIGNGAMETask");
            getdata = task;
        }
        else if (taskType == 6) {
            var task = PlayerPrefs.GetInt("STARFIRSTTask");
            getdata = task;
        }
        else if (taskType == 7) {
            var task = PlayerPrefs.GetInt("CHICKENFIRSTTask");
            getdata = task;
        }
        else if (taskType == 8) {
            var task = PlayerPrefs.GetInt("CHAOSWARFIRSTTask");
            getdata = task;
        }
        else if (taskType == 9) {
            var task = PlayerPrefs.GetInt("WATCHTask");
            getdata = task;
        }
        else if (taskType == 10) {
            var task = PlayerPrefs.GetInt("KILLERTask");
            getdata = task;
        }
        return getdata;
    }

    public void SaveRoleState(string role_name) {
        // The role name itself is the key, so it must not match one of the task keys.
        PlayerPrefs.SetString(role_name, "1");
    }

    public string RoleIsUnlock(string role_name) {
        // Returns "1" for a role saved through SaveRoleState.
        string lockstate = PlayerPrefs.GetString(role_name);
        return lockstate;
    }
}
