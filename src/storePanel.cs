/*
 * Shows the flower warehouse counts. Each time the panel is enabled, it shows the native banner
 * and fetches "huayuan/cangku", writing each backpack entry's hy_draw as "x N" into the matching
 * child of flowerTrans. Closing hides the panel and the banner and calls showInsertVideoDot with
 * "6".
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class storePanel : MonoBehaviour
{
    private Button closeBtn;
    private Transform flowerTrans;

    /// <summary>
    /// References are cached in Start, which Unity runs after the first OnEnable; the first reply's
    /// handler uses flowerTrans, so the reply has to arrive after Start.
    /// </summary>
    private void Start()
    {
        closeBtn = transform.Find("bg/close").GetComponent<Button>();
        flowerTrans = transform.Find("bg/flowerTrans");
        closeBtn.onClick.AddListener(OnClickClose);
    }

    private void OnEnable()
    {
        NativeHelper.OnShowNativeBanner(true);
        Dictionary<string, string> dataDic = new Dictionary<string, string>();
        dataDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "huayuan/cangku", dataDic,
            (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess) // 成功收到消息
                {
                    JSONNode node = JSON.Parse(responseText)["data"];
                    int backpackCount = node["backpack"].Count;
                    for (int i = 0; i < backpackCount; i++)
                    {
                        // Entry i writes to the text two levels under child i, so flowerTrans
                        // needs at least as many children as the backpack has entries.
                        flowerTrans.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = "x " + node["backpack"][i]["hy_draw"];
                    }
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            }
        );
    }

    private void OnClickClose()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        gameObject.SetActive(false);
        NativeHelper.OnShowNativeBanner(false);
        UtilsTools.showInsertVideoDot("6");
    }
}
