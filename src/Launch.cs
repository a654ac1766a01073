/*
 * Startup entry point: loads task and role config, asks for the hall scene, starts the analytics
 * SDK and an account keyed on the device id, then records the sign-in day count as a task value.
 */
using UnityEngine;
using System;
using AS;

public class Launch : MonoBehaviour
{
    private Task taskConfig;
    private Role roleConfig;

    void Start()
    {

        //初始化任务数据
        Singleton<GameConfig>.Instance.LoadTaskConfig();

        //初始化角色
        Singleton<GameConfig>.Instance.LoadRoleConfig();

        // Scene loading is requested before the SDK and login steps that follow in this method.
        PopCrashManager.Instance.LoadScene("Hall", true);

        Debug.Log("Unity SDK  init begin ");
        TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", "TalkingData");
        Debug.Log("Unity SDK  init completed ");

        // The device's unique identifier is the account id, so the account is tied to this device.
        TDGAAccount account = TDGAAccount.SetAccount(SystemInfo.deviceUniqueIdentifier);
        Debug.Log(SystemInfo.deviceName);
        Debug.Log(SystemInfo.deviceUniqueIdentifier);
        account.SetAccountName(SystemInfo.deviceName);
        account.SetAccountType(AccountType.REGISTERED);
        TDGAVirtualCurrency.OnChargeRequest("不需要", "测试", 0,
                                        "测试", 0, "测试");
        //登录游戏上报
        loginGame();
    }

    private void loginGame() {
        //查询当前天数
        if (PlayerPrefs.GetString("LoginTime") == "") {
            // The first launch stores the current time. Later launches keep that value, so day
            // counts are measured from the first launch.
            PlayerPrefs.SetString("LoginTime", System.DateTime.Now.ToString());
        }
        // Day count plus one, so the first launch day is stored as 1.
        var thenDays = LoginDay() + 1;
        Singleton<GameConfig>.Instance.SaveTaskConfig(ETaskType.SIGNGAME, thenDays.ToString());
    }

    public int LoginDay() {
        System.DateTime d2 = System.DateTime.Now;
        System.DateTime d1 = Convert.ToDateTime(PlayerPrefs.GetString("LoginTime"));
        // Whole days, truncated. A first launch 3 days and 5 hours ago gives TotalDays 3.2, which
        // becomes 3.
        int countDays = (int)d2.Subtract(d1).TotalDays;
        return countDays;
    }
    // Update is called once per frame
    void Update()
    {

    }
}
