/*
 * Scene and analytics hub reached through its singleton Instance: it loads scenes, directly or
 * through the Loading scene, cycles through the numbered game scenes, and sends item, mission and
 * task events. GetSection sorts counts into the labelled bands that dataSection holds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using AS;

public class PopCrashManager : MonoSingleton<PopCrashManager>
{
    /// <summary>
    /// Target of the last indirect load, read through NextSceneName once the Loading scene is up.
    /// </summary>
    private string _nextSceneName = "";
    public string NextSceneName {
        get {
            return _nextSceneName;
        }
    }


    /// <summary>
    /// Grows by one on each EnterGame, so replays cycle through the game scenes in turn.
    /// </summary>
    private int gameSceneIndex = 0;


    public string[] dataSection = new string[] { "1-4", "5-10", "11-20", "21-30", "31-50", "50+" };
    public string[] GameRank = new string[] { "starGame1","starGame2","starGame3","starGame4","starGame5","starGame6","starGame7","starGame8" };

    private Task taskConfig;

    void Start()
    {
        // Start sets both arrays again, so values set in the inspector are replaced at run time.
        dataSection = new string[] { "1-4", "5-10", "11-20", "21-30", "31-50", "50+" };
        GameRank = new string[] { "starGame1","starGame2","starGame3","starGame4","starGame5","starGame6","starGame7","starGame8" };
        taskConfig = Singleton<GameConfig>.Instance.TaskConfig;
    }

    private void Init() {
        Debug.Log("Unity SDK  init begin ");
        TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", "TalkingData");
        Debug.Log("Unity SDK  init completed ");
    }

    //0	小于等于4
    //1	大于等于5小于等于10
    //2	大于等于11小于等于20
    //3	大于等于21小于等于30
    //4	大于等于31小于等于50
    //5	大于等于大于50

    public void LoadScene(string name, bool asyn = false) {
        // The indirect path records the target and opens the Loading scene, not the target itself.
        if (asyn) {
            _nextSceneName = name;
            SceneManager.LoadScene("Loading");
        }
        else {
            SceneManager.LoadScene(name);
        }
    }

    public void EnterGame() {
        // If GameConfig.sGameSceneCount is 3, calls with index 0, 1, 2 and 3 load "Game 1", "Game
        // 2", "Game 3" and then "Game 1" again.
        int gameSceneID = gameSceneIndex++ % GameConfig.sGameSceneCount + 1;
        string sceneName = "Game " + gameSceneID;
        LoadScene(sceneName, true);
    }

    //获取道具
    public void GetProp(string key, string amount) {
        Debug.Log("获得奖励 ======> " + key + ":" + amount);
        Dictionary<string, System.Object> msg = new Dictionary<string, System.Object>();
        msg.Add("道具ID", key);
        msg.Add("道具数量", amount);
        TalkingDataGA.OnEvent("获得道具", msg);

    }
    //开始游戏统计
    public void StartGame() {
        TDGAMission.OnBegin("开始星星大作战");
    }
    //结束游戏统计
    public void OverGame() {
        TDGAMission.OnCompleted("结束星星大作战");

    }
    //任务统计
    public void FinshTask(ETaskType id) {
            // Indexes the task list by the enum's integer value. taskConfig is set in Start, so
            // this needs Start to have run.
            TDGAMission.OnCompleted(taskConfig.TaskConfig[(int)id].TaskType);
    }
    //游戏排名
    public void StarGameRank(string key) {
        TDGAItem.OnUse(key, 1);
    }
    //使用角色
    public void UseRoleName(string key) {
        TDGAItem.OnUse(key,1);
    }

    //获取数据区间
    public string GetSection(int num) {
        // Bands: up to 4 gives "1-4", 5–10 "5-10", 11–20 "11-20", 21–30 "21-30", 31–50 "31-50",
        // above 50 "50+". Zero and negatives fall in the first band, and 25 gives "21-30".
        if (num <= 4) {
            return dataSection[0];
        }
        else if (num > 4 && num < 11)
            return dataSection[1];
        else if (num >= 11 && num <= 20)
            return dataSection[2];
        else if (num > 20 && num <= 30)
            return dataSection[3];
        else if (num > 30 && num <= 50)
            return dataSection[4];
        else if (num > 50)
            return dataSection[5];
        return "";
    }
}
