/*
 * On start, shows the login panel when ApplicationData's isFirstLogin is 0, otherwise the garden
 * and main panels, then prints how many Buttons sit under this object.
 */
using BestHTTP;
using SimpleJSON;
using UnityEngine;


/// <summary>
/// 应用程序的启动入口
/// </summary>
public class AppLunch : MonoBehaviour{

    private void Start()
    {
        if (ApplicationData.Instance.isFirstLogin == 0)
        {
            transform.Find("loginPanel").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("gardenPanel").gameObject.SetActive(true);
            transform.Find("mainPanel").gameObject.SetActive(true);
        }

        print(transform.GetComponentsInChildren<UnityEngine.UI.Button>().Length);

    }

   
}
