/*
 * Runs a role selection screen in which the player swipes between roles and unlocks them. Start
 * reads the configs, restores the saved index and gold, spawns one prefab per role and calls
 * UpdateUnlockDisplay. Update turns a mouse drag inside a vertical band into at most one swipe per
 * press, and toAddFingerAction uses horizontal swipes to shift PlayerCanvas and refresh the
 * buttons. The button handlers write gold, role name and index to PlayerPrefs and then load
 * another scene. now_child_index indexes both role_config.PlayerConfig and the player list, so the
 * two must be in the same order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Select : MonoBehaviour
{
    /// <summary>
    /// Compared with the parsed StartState of a role entry, so a value of 0 means the role is
    /// already unlocked.
    /// </summary>
    public enum isLock
    {
        unLock,//不锁
        isLock,//锁
    }
    /// <summary>
    /// Compared with the parsed BuyingWay: 0 is both ways, 1 is gold only and 2 is rmb only.
    /// </summary>
    public enum BuyWay
    {
        all,    //所有途径购买
        gold,   //只能用金币购买
        rmb,     //只能使用内购人民币购买
    }

    public enum unLock
    {
        unLock,         //不锁
        playAll,        //完成多少关卡累计通关（不区分游戏模式和难度）
        playStar,       //完成多少关卡累计通关（星球战争）
        playChicken,    //完成多少关卡累计通关（吃鸡大战）
        chaosWar,       //完成多少关卡累计通关（混乱之战）
        ChickenFirst,   //累计获得多少个吃鸡大战第一名
        StarFirst,      //累计获得多少个星球战争第一名
        chaosWarFirst,  //累计获得多少个混乱之战第一名
        watch,          //累计观看广告多少个
        killer,
    }







    /// <summary>
    /// Minimum drag length in pixels before a swipe counts. Start sets it again to 5% of the screen
    /// width, for example 54 px on a 1080-wide screen.
    /// </summary>
    private float fingerActionSensitivity = Screen.width * 0.05f;
    /// <summary>
    /// Touch states: NULL (0) is idle, TOUCH (1) is pressed and tracking, and ADD (2) means the
    /// swipe is already handled until release, so one drag fires at most once.
    /// </summary>
    private int FINGER_STATE_TOUCH = 1;
    private int FINGER_STATE_ADD = 2;

    //开始状态的相机位置
    public Vector3 offset = new Vector3(0, 1.0f, 0);
    //手指操作UI
    private float fingerBeginX;
    private float fingerBeginY;
    private float fingerCurrentX;
    private float fingerCurrentY;
    private float fingerSegmentX;//手指滑动线段向量 
    private float fingerSegmentY;
    private int fingerTouchState = 0;
    private int FINGER_STATE_NULL = 0;
    /// <summary>
    /// Start restores it from the "NowIndex" key. Swipes keep it within 0 and player.Count - 1.
    /// </summary>
    private int now_child_index;//记录摄像机看向的物体

    //点击更换人物时，生成的角色放到PlayerCanvas、player下
    public GameObject PlayerCanvas;
    /// <summary>
    /// Start fills it from the direct children of PlayerCanvas in hierarchy order. GetRoleName
    /// reads names from it by now_child_index.
    /// </summary>
    public List<GameObject> player;
    public GameObject Canvas;
    public GameObject gold_num;
    /// <summary>
    /// Read once in Start. OnBtnGold saves the reduced amount to PlayerPrefs and then reloads
    /// another scene instead of changing this field.
    /// </summary>
    private int PlayerGold;
    public GameObject GetGold;//存储金币无法解锁时弹窗
    public GameObject BtnBack;
    public GameObject BtnGoldBuy;//金币解锁
    public GameObject BtnRmbBuy;//rmb购买
    public GameObject task;//进度任务文本
    public Text wacth_num;//观看广告进度
    public Text wacth_Max;
    public Transform player_sp;

    /// <summary>
    /// Start assigns both role_config and roleConfig from GameConfig.Instance.RoleConfig, and the
    /// methods read from either one.
    /// </summary>
    Role role_config;//人物信息配置类
    public Text txt_gold;//解锁所需金币数
    public Text txt_rmb;//解锁所需人民币
    public Text Task_txt;
    public Transform PosGold;//金币购买位置
    public Transform PosRmb;//rmb购买位置
    public Transform PosOne;//只有一个购买方式
    Role roleConfig;

    public AudioSource audioSource;
    private Rect BtnGoldRect;
    private Rect BtnBackRect;
    private Rect BtnRmbRect;
    Language language;
    bool isUi = false;
    void Start()
    {
        language = GameConfig.Instance.LanguageConfig;
        roleConfig = GameConfig.Instance.RoleConfig;

        //为适应不同屏幕大小的设备
        fingerActionSensitivity = Screen.width * 0.05f;

        player = new List<GameObject>();
        fingerBeginX = 0;
        fingerBeginY = 0;
        fingerCurrentX = 0;
        fingerCurrentY = 0;
        fingerSegmentX = 0;
        fingerSegmentY = 0;
        fingerTouchState = FINGER_STATE_NULL;
        // Sets now_child_index before UpdateUnlockDisplay runs at the end of Start, so the first
        // display matches the restored role.
        GetCamera();
        // PlayerPrefs.GetInt returns 0 when "Gold" was never saved.
        PlayerGold = PlayerPrefs.GetInt("Gold");
        gold_num.GetComponent<Text>().text = PlayerGold.ToString();
        BtnBackRect = BtnBack.GetComponent<RectTransform>().rect;
        BtnGoldRect = BtnGoldBuy.GetComponent<RectTransform>().rect;
        BtnRmbRect = BtnRmbBuy.GetComponent<RectTransform>().rect;
        //从resource 中加载人物

        //加载人物预制体
        role_config = GameConfig.Instance.RoleConfig;
        for (int i = 0; i < role_config.PlayerConfig.Length; i++)
        {
            string  role_name = role_config.PlayerConfig[i].Role_id;
            Debug.Log(role_name);
            Debug.Log("Prefab/Role/RoleSelect/" + role_name);
            // Loads the prefab from Resources at Prefab/Role/RoleSelect/ followed by the Role_id.
            // The as cast gives null if the asset is not a GameObject.
            GameObject roleobj = GameObject.Instantiate(Resources.Load("Prefab/Role/RoleSelect/" + role_name) as GameObject, player_sp.position, player_sp.rotation);
            roleobj.name = role_name;

            roleobj.transform.Rotate(0, 180, 0, Space.Self);
            // Spaces the roles 1.8 world units apart along x, so role 2 sits 3.6 units from
            // player_sp. The 1.8 matches the step that each swipe moves.
            roleobj.transform.Translate(new Vector3(i, 0, 0) * 18 / 10, Space.World);


            // Set after positioning, because assigning transform.parent keeps the world position.
            roleobj.transform.parent = player_sp;
        }

        //挂载变换类（物体）
        foreach (Transform child in PlayerCanvas.transform)
        {
            player.Add(child.gameObject);
        }
        for (int i = 0; i < player.Count; i++)
        {
            Debug.Log(player[i].name);
        }

        UpdateUnlockDisplay();
    }

    void Update()
    {

        // Only presses whose y lies between 500 and 1700 pixels start or track a swipe. The
        // release check below sits outside this band, so the state resets wherever the button is
        // released.
        if (Input.mousePosition.y < 1700 && Input.mousePosition.y>500)
        {

            //开始Touch(Began)  获取第一个点
            if (Input.GetKeyDown(KeyCode.Mouse0) && fingerTouchState == FINGER_STATE_NULL)
            {
                //将fingerTouchState状态设置为FINGER_STATE_TOUCH
                fingerTouchState = FINGER_STATE_TOUCH;
                //获取手指初始位置
                fingerBeginX = Input.mousePosition.x;
                fingerBeginY = Input.mousePosition.y;
            }
            //手指接触屏幕在滑动过程（Move）
            if (fingerTouchState == FINGER_STATE_TOUCH)
            {
                //获取手指当前实时位置 
                fingerCurrentX = Input.mousePosition.x;
                fingerCurrentY = Input.mousePosition.y;

                // Measured from the press point on every frame, not from the previous frame.
                fingerSegmentX = fingerCurrentX - fingerBeginX;
                fingerSegmentY = fingerCurrentY - fingerBeginY;
            }
            //如果位移量大于指定距离，触发操作 
            if (fingerTouchState == FINGER_STATE_TOUCH && fingerSegmentX * fingerSegmentX + fingerSegmentY * fingerSegmentY > fingerActionSensitivity * fingerActionSensitivity)
            {
                toAddFingerAction();
            }

        } 
        //触屏结束（End）, inside the band or outside it
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            fingerTouchState = FINGER_STATE_NULL;
        }
             
    }


    /// <summary>
    /// Switches to ADD first, so later frames of the same drag cannot fire again. Zeroing the
    /// smaller axis picks the direction, and a tie counts as vertical.
    /// </summary>
    void toAddFingerAction()
    {
        fingerTouchState = FINGER_STATE_ADD;
        //手指滑动偏向横向还是竖向 取实际滑动线段水平和垂直分量的绝对值中，更大的值作为为判定的依据
        //==若绝对值fingerSegmentX大于绝对值fingerSegmentY，则判定 滑动路线偏向横向 
        if (Mathf.Abs(fingerSegmentX) > Mathf.Abs(fingerSegmentY))
        {
            fingerSegmentY = 0;
        }
        //==若绝对值fingerSegmentX小于等于绝对值fingerSegmentY，则判定 滑动路线偏向竖向
        else
        {

            fingerSegmentX = 0;
        }
        if (fingerSegmentX == 0)
        {
            // Vertical swipes only log and change nothing.
            if (fingerSegmentY > 0) Debug.Log("up");
            else Debug.Log("down");
        }
        else if (fingerSegmentY == 0)
        {
            // A leftward drag (negative x) moves to the next role and shifts PlayerCanvas by -1.8
            // in its own space. The index check stops it at the last entry of player.
            if (fingerSegmentX < 0)
            {
                if (now_child_index < player.Count - 1)
                {
                    Debug.Log("right");
                    now_child_index++;
                    PlayerCanvas.transform.Translate(new Vector3(-1, 0, 0) * 18 / 10);
                    UpdateUnlockDisplay();
                }
            }
            else
            {
                if (now_child_index > 0)
                {
                    now_child_index--;
                    Debug.Log("left");
                    PlayerCanvas.transform.Translate(new Vector3(1, 0, 0) * 18 / 10);
                    UpdateUnlockDisplay();
                }


            }

        }

    }
    private void UpdateUnlockDisplay()
    {
        // Every field read here goes through int.Parse, so the config strings must hold integers
        // or a FormatException is thrown.
        if (int.Parse(role_config.PlayerConfig[now_child_index].StartState) == (int)isLock.unLock) //不锁 开始已经解锁
        {
            BtnGoldBuy.SetActive(false);
            BtnRmbBuy.SetActive(false);
            task.SetActive(false);
        }
        else {
            if (int.Parse(role_config.PlayerConfig[now_child_index].BuyingWay) == (int)BuyWay.all)  // 两种方式都可
            {
                int task_num = int.Parse(role_config.PlayerConfig[now_child_index].UnlockingNum);
                // For example, with complete "3" and UnlockingNum "10", 3 < 10, so the gold button
                // shows with the price from GoldBuy.
                if (int.Parse(role_config.PlayerConfig[now_child_index].complete) < task_num)
                {
                    //一个解锁方式按钮
                    BtnGoldBuy.SetActive(true);
                    //位置更换
                    BtnGoldBuy.transform.position = PosGold.position;
                    txt_gold.text = role_config.PlayerConfig[now_child_index].GoldBuy;
                    // Overrides the PosGold placement just above, so in this branch the button
                    // ends up at PosOne.
                    BtnGoldBuy.transform.position = PosOne.transform.position;
                    BtnRmbBuy.SetActive(false);
                }
                WatchTask();



            }
            else if (int.Parse(role_config.PlayerConfig[now_child_index].BuyingWay) == (int)BuyWay.gold)    //只可金币购买
            {
                int task_num = int.Parse(role_config.PlayerConfig[now_child_index].UnlockingNum);
                if (int.Parse(role_config.PlayerConfig[now_child_index].complete) < task_num)
                {
                    //一个解锁方式按钮
                    BtnGoldBuy.SetActive(true);
                    //位置更换
                    BtnGoldBuy.transform.position = PosOne.transform.position;
                    txt_gold.text = role_config.PlayerConfig[now_child_index].GoldBuy;
                    BtnRmbBuy.SetActive(false);
                }
                WatchTask();
            }
            else if (int.Parse(role_config.PlayerConfig[now_child_index].BuyingWay) == (int)BuyWay.rmb) //只可人名币购买
            {
                int task_num = int.Parse(role_config.PlayerConfig[now_child_index].UnlockingNum);
                if (int.Parse(role_config.PlayerConfig[now_child_index].complete) < task_num)
                {
                    BtnGoldBuy.SetActive(false);
                    BtnRmbBuy.SetActive(false);
                }
                WatchTask();
            }
        }



    }
    /// <summary>
    /// Shifts PlayerCanvas by -1.8 world units per saved index, so index 3 puts it at -5.4 and the
    /// saved role is in view, matching the per-swipe step.
    /// </summary>
    private void GetCamera()
    {
        now_child_index = PlayerPrefs.GetInt("NowIndex");
        PlayerCanvas.transform.Translate(new Vector3(0 - now_child_index, 0, 0) * 18 / 10, Space.World);

    }

    /// <summary>
    /// Passes the completed count and the target count, the latter wrapped in red rich-text tags,
    /// to GetTextString together with the language id of the role.
    /// </summary>
    private void WatchTask() {
        task.SetActive(true);
        string first = "<color=red>";
        string last = "</color>";
        string complete = role_config.PlayerConfig[now_child_index].complete;
        string dest = role_config.PlayerConfig[now_child_index].UnlockingNum;
        dest = first + dest + last;
        string[] str = new string[] { complete, dest };
        int languageId = int.Parse(roleConfig.PlayerConfig[now_child_index].language);
        Task_txt.text = GameConfig.Instance.GetTextString(languageId,str);
    }
    /// <summary>
    /// With 500 gold and a price of 300, it saves 200, records the role and marks StartState "0" in
    /// the in-memory config before loading LockRole. If the gold is not enough, only the click
    /// sound plays.
    /// </summary>
    public void OnBtnGold() {
        audioSource.Play();
        int pay = int.Parse(role_config.PlayerConfig[now_child_index].GoldBuy);
        if (pay <= PlayerGold)
        {
            int gold = PlayerGold - pay;
            PlayerPrefs.SetInt("Gold", gold);
            PlayerPrefs.SetString("NowRoleName", GetRoleName());
            PlayerPrefs.SetInt("NowIndex", now_child_index);
            role_config.PlayerConfig[now_child_index].StartState = "0";
            SceneManager.LoadScene("LockRole");

        }
        
    }
    /// <summary>
    /// Records the role name and index and loads LockRole, leaving gold and StartState unchanged.
    /// </summary>
    public void OnBtnRmb() {
        audioSource.Play();
        PlayerPrefs.SetString("NowRoleName", GetRoleName());
        PlayerPrefs.SetInt("NowIndex", now_child_index);
        SceneManager.LoadScene("LockRole");

    }
    /// <summary>
    /// Saves NowRoleName only when StartState is exactly the string "0". NowIndex is not written
    /// here.
    /// </summary>
    public void OnBtnBack() {
        audioSource.Play();
        string role_name = GetRoleName();
        if (roleConfig.PlayerConfig[now_child_index].StartState == "0")
        {
            PlayerPrefs.SetString("NowRoleName", role_name);

        }
        SceneManager.LoadScene("Hall");
    
    }
    private string GetRoleName() {
        return player[now_child_index].name;
    }
}
