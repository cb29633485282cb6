/*
 * Runs a reward popup. Showing it displays the native banner and logs an exposure dot, and closing
 * it hides the banner again. Claiming plays a rewarded video and installs a close callback. That
 * callback reports the ad slot to video/in and then asks huayuan/aad_draw for the prize. On a
 * successful draw, it passes the type and amount to getAwardPanel, opens that sibling panel and
 * hides itself and the banner.
 */
using BestHTTP;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class rabbitPanel : MonoBehaviour
{
    private Button closeBtn;
    private Button getBtn;

    // Start is called before the first frame update
    void Start()
    {
        closeBtn = transform.Find("close").GetComponent<Button>();
        getBtn = transform.Find("bg/get").GetComponent<Button>();

        closeBtn.onClick.AddListener(OnClickClose);
        getBtn.onClick.AddListener(OnClickGet);
    }

    private void OnEnable()
    {
        NativeHelper.OnShowBanner(true);
        UtilsTools.SetDot("曝光-小动物奖励弹窗-", "");
    }

    private void OnClickClose()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        gameObject.SetActive(false);
        NativeHelper.OnShowBanner(false);
        UtilsTools.SetDot("点击-小动物奖励-关闭", "");
        UtilsTools.showInsertVideoDot("5");
    }

    private void OnClickGet()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-小动物奖励-领取", "");

        NativeHelper.OnShowRewardVideo();
        // Assignment replaces any earlier handler on the shared NativeHelperCallBack, so only this
        // closure runs when the video closes; str is forwarded as ad_space_id.
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = (str) => {
            Dictionary<string, string> para1 = new Dictionary<string, string>();
            para1.Add("uid", Singleton<ApplicationData>.Instance.UID);
            para1.Add("ad_space_id", str);
            para1.Add("type", "7");
            para1.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
            para1.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
            // Random.Range on ints excludes its upper bound, so rd is 10 to 99 (always two digits)
            // and the leading number is 100000 to 999999 (always six). With rd 42, the code is six
            // random digits, then EncryptString of the fixed prefix plus 42 plus UID, then 42.
            int rd = Random.Range(10, 100);
            para1.Add("code", Random.Range(100000, 1000000) + UtilsTools.EncryptString("sb7" + rd + Singleton<ApplicationData>.Instance.UID) + rd);
            // The report's result is only logged; the draw request below is sent at once without
            // waiting for it.
            APIRequest.Create("").Send(HTTPMethods.Get, "video/in", para1, (APIRequest apiRequest1, bool isSuccess1, string responseText1) => {
                if (!isSuccess1)
                {
                    Debug.LogError("APIRquest Error");
                }
            }, null);

            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("uid", Singleton<ApplicationData>.Instance.UID);
            APIRequest.Create("").Send(HTTPMethods.Get, "huayuan/aad_draw", para, (APIRequest apiRequest, bool isSuccess, string responseText) => {
                if (isSuccess)
                {
                    var product = JSON.Parse(responseText);
                    var data = product["data"];
                    transform.parent.Find("getAwardPanel").gameObject.SetActive(true);
                    // All three fields must be set before Init, which follows.
                    getAwardPanel.Instance.awardType = data["type"]; ;
                    getAwardPanel.Instance.count = data["award"];
                    getAwardPanel.Instance.isShowRank = false;
                    getAwardPanel.Instance.Init();
                    gameObject.SetActive(false);
                    NativeHelper.OnShowBanner(false);
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            }, null);
        };
    }
}
