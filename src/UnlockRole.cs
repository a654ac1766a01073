using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Shows the role just bought, using the name the select screen stored.
/// </summary>
public class UnlockRole : MonoBehaviour
{
    //解锁角色信息
    public Transform Role_sp;


    // Start is called before the first frame update
    void Start()
    {
        //得到人物名字
        string Role_name =  PlayerPrefs.GetString("NowRoleName");
        Debug.Log(Role_name);
        Debug.Log("Prefab/Role/RoleSelect/" + Role_name);
        // This uses the same prefab path as the select screen, so NowRoleName must hold a Role_id.
        GameObject roleobj = GameObject.Instantiate(Resources.Load("Prefab/Role/RoleSelect/" + Role_name) as GameObject, Role_sp.position, Role_sp.rotation);
        roleobj.name = Role_name;
        roleobj.transform.parent = Role_sp;
        GameConfig.Instance.UnLockRoleUpdate();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void OnBtnBack() {
        // RoleSelect restores the viewed role from NowIndex.
        SceneManager.LoadScene("RoleSelect");
    }
}
