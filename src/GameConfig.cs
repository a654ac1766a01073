/*
 * Holds static gameplay tuning values and four JSON tables parsed with JsonUtility, each loaded on
 * first access through its property. The role and task tables come from files in the config
 * directory when present, otherwise from Resources. The name and language tables come only from
 * Resources. Saving task progress rewrites Task.txt and then copies the new total into every role
 * unlocked by that task, rewriting PlayerConfig.txt. UnLockRoleUpdate marks roles whose progress
 * has reached their target. The save, update and text methods read the fields directly, so the
 * matching property or load method must run first.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Every field is kept as a string; UnlockingNum and complete go through int.Parse, so non-numeric
/// text throws.
/// </summary>
[Serializable]
public class PlayerInfo
{
    public string id;
    public string Role_id;
    public string StartState;
    public string Unlocking;
    public string UnlockingNum;
    public string complete;
    public string TaskLanguageId;
    public string BuyingWay;
    public string GoldBuy;
    public string RmbBuy;
    public string language;
}

[Serializable]
public class RoleNameInfo
{
    public string Name;
    public string ChineseName;
}

[Serializable]
public class TaskInfo
{
    public string taskId;
    public string TaskType;
    public string complete;

}
[Serializable]
public class LanguageInfo
{
    public string LanguageID;
    public string Chinese;
    public string English;
}

[Serializable]
public class Language
{
    public LanguageInfo[] LanguageConfig;
}

/// <summary>
/// JsonUtility cannot parse a top-level array, so each table is wrapped in an object whose field
/// name matches the JSON key, as in {"PlayerConfig":[...]}.
/// </summary>
[Serializable]
public class Role
{
    public PlayerInfo[] PlayerConfig;
}

[Serializable]
public class RoleNameConfig
{
    public RoleNameInfo[] RoleName;
}

[Serializable]
public class Task
{
    public TaskInfo[] TaskConfig;
}

public class GameConfig : AS.Singleton<GameConfig>
{

    /// <summary>
    /// Fixed defaults shared through static fields; nothing loads or saves them.
    /// </summary>
    public static float sEntityMoveSpeed = 5f;
    public static float sEntityTurnSpeed = 5f;
    public static float sCollideStateTime = 3f;
    public static float sCheckLvl1Distance = 10f;
    public static float sFireRange = 7f;
    public static float sFireForce = 3f;
    public static float sSpawnStarInterval = 2f;
    public static float sSpawnFollowerInterval = 2f;
    public static float sWarningTime = 1f;
    public static float sGameTime = 180f;

    public static int sObstacleInitCount = 9;
    public static int sRoleInitCount = 8;
    public static int sFollowerActiveCount = 20;


    public static int sGameSceneCount = 1;



    Role roleConfig;
    RoleNameConfig roleNameConfig;
    Task taskConfig;
    Language languageConfig;



    /// <summary>
    /// Creating the directory up front lets the later File.WriteAllText calls succeed.
    /// </summary>
    GameConfig()
    {
        LoadConfigPath(true);
    }

    public Role RoleConfig
    {
        get { if (roleConfig == null) LoadRoleConfig(); return roleConfig; }
    }

    public RoleNameConfig RoleName
    {
        get { if (roleNameConfig == null) LoadNameConfig(); return roleNameConfig; }
    }

    public Task TaskConfig
    {
        get { if (taskConfig == null) LoadTaskConfig(); return taskConfig; }
    }

    public Language LanguageConfig
    {
        get { if (languageConfig == null) LoadLanguageConfig(); return languageConfig; }
    }

    public void LoadRoleConfig()
    {
        //角色数据表
        string configPath = Path.Combine(LoadConfigPath(),"PlayerConfig.txt");

        // A file in the config directory takes precedence over the built-in resource, so saved
        // progress is read back instead of the defaults.
        if (File.Exists(configPath))
        {
            string configData = File.ReadAllText(configPath);

            roleConfig = JsonUtility.FromJson<Role>(configData);
        }
        else
        {
            string configData = Resources.Load<TextAsset>("PlayerConfig").text;

            roleConfig = JsonUtility.FromJson<Role>(configData);
        }
        
    }

    public void LoadTaskConfig()
    {
        //任务数据表
        string taskpath = Path.Combine(LoadConfigPath(), "Task.txt");

        if (File.Exists(taskpath))
        {
            string taskdata = File.ReadAllText(taskpath);

            taskConfig = JsonUtility.FromJson<Task>(taskdata);
        }
        else
        {
            string taskdata = Resources.Load<TextAsset>("Task").text;

            taskConfig = JsonUtility.FromJson<Task>(taskdata);
        }   
    }

    public void LoadNameConfig()
    {
        //随机名字表
        string NameData = Resources.Load<TextAsset>("RoleName").text;

        roleNameConfig = JsonUtility.FromJson<RoleNameConfig>(NameData);
    }

    public void LoadLanguageConfig()
    {
        //语言文字表
        string LanguageData = Resources.Load<TextAsset>("Language").text;

        languageConfig = JsonUtility.FromJson<Language>(LanguageData);
    }

    /// <summary>
    /// 存储任务的完成进度方法，签到任务直接覆盖，其余任务累加
    /// </summary>
    /// <param name="task_id">任务id</param>
    /// <param name="data">进度值</param>
    public void SaveTaskConfig(ETaskType task_id, string data)
    {
        // The enum value is used as an array index, so the rows of the task table must be in
        // ETaskType's numeric order.
        int n = (int)task_id;

        string path = LoadConfigPath();

        int d = int.Parse(taskConfig.TaskConfig[n].complete);

        int s = int.Parse(data);

        int m;

        // Sign-in progress is overwritten and other progress accumulates: stored "3" with data "2"
        // gives "5", or "2" for SIGNGAME.
        if (task_id == ETaskType.SIGNGAME)
        {
            m = s;
        }
        else
        {
            m = d + s;
        }

        taskConfig.TaskConfig[n].complete = m.ToString();

        string str = JsonUtility.ToJson(taskConfig, true);

        File.WriteAllText(Path.Combine(path, "Task.txt"), str);

        //进度改变后，令解锁角色的数据表也改变
        TaskUpdate(n, m.ToString());

    }

    /// <summary>
    /// 根据任务完成情况去修改解锁角色的脚本设置
    /// </summary>
    /// <param name="task_id"></param>
    /// <param name="data"></param>
    public void TaskUpdate(int task_id, string data)
    {
        bool need_save = false;

        // Roles match by text: task index 2 selects roles whose Unlocking is "2".
        string a = task_id.ToString();

        for (int i = 0; i < roleConfig.PlayerConfig.Length; i++)
        {
            if (roleConfig.PlayerConfig[i].Unlocking == a)
            {
                // The role receives the task's running total, not the increment.
                roleConfig.PlayerConfig[i].complete = data;
                need_save = true;
            }
        }

        if (need_save)
        {
            string path = LoadConfigPath();
            string str = JsonUtility.ToJson(roleConfig, true);
            File.WriteAllText(Path.Combine(path, "PlayerConfig.txt"), str);
        }
        
    }

    /// <summary>
    /// 获得文本方法
    /// </summary>
    /// <param name="language_id"></param>
    public string GetTextString(int language_id)
    {
        // language_id indexes the array position, not the LanguageID field, and only the Chinese
        // column is returned.
        return languageConfig.LanguageConfig[language_id].Chinese;
         
    }

    /// <summary>
    /// 获得需替换的文本
    /// </summary>
    public string GetTextString(int language_id, string[] data)
    {
        string str = languageConfig.LanguageConfig[language_id].Chinese;

        int n = 0, d = 1;

        // Placeholders are numbered from 1: data {"Tom","5"} replaces "%s1" with Tom and "%s2"
        // with 5.
        for (; n < data.Length; n++)
        {
            string c = "%s" + d;
            str = str.Replace(c, data[n]);
            d++;
        }

        return str;

    }


    /// <summary>
    /// 解锁角色的数据表更新
    /// </summary>
    public void UnLockRoleUpdate()
    {
        bool need_save = false;

        for (int i = 0; i < roleConfig.PlayerConfig.Length; i++)
        {

            int n = int.Parse(roleConfig.PlayerConfig[i].UnlockingNum);

            // A role unlocks once progress reaches the target: complete "5" with UnlockingNum "5"
            // sets StartState to "0", and roles already unlocked are saved again.
            if (int.Parse(roleConfig.PlayerConfig[i].complete) >= n)
            {         
                roleConfig.PlayerConfig[i].StartState = "0";
                need_save = true;
            }
        }

        if (need_save)
        {
            string path = LoadConfigPath();
            string str = JsonUtility.ToJson(roleConfig, true);
            File.WriteAllText(Path.Combine(path, "PlayerConfig.txt"), str);
        }
    }

    public string LoadConfigPath(bool create = false)
    {
        string path = Application.streamingAssetsPath;
        // On Android streamingAssetsPath is not a writable folder path, so saved files go to
        // persistentDataPath; on other platforms they are written into streamingAssetsPath.
        if (Application.platform == RuntimePlatform.Android)
        {
            path = Application.persistentDataPath;
        }

        // Only the constructor passes create, so the directory is checked once.
        if (create)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
        return path;
    }

}
