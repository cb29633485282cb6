/*
 * Shows a ranking-reward red packet panel. Awake caches the child controls, wires the close and
 * get buttons and starts an endless pulse on the get button. Init must be called after time is
 * set, because it writes time into the description and shows the banner. Pressing get plays a
 * rewarded video and installs a video-close handler on NativeHelperCallBack. When the video
 * closes, the handler reports the view to "video/in", asks "huayuan/rk_draw" for the reward, then
 * hides this panel and opens getAwardPanel with the returned amount.
 */
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class rankRedBagPanel : MonoBehaviour
{
    public static rankRedBagPanel Instance;
    private Button closeBtn;
    private Button getBtn;
    private Text desText;

    /// <summary>
    /// Period label that Init puts in front of the description text; Init reads it once, so assign
    /// it before calling Init.
    /// </summary>
    public string time;

    private void Awake()
    {
        Instance = this;
        closeBtn = transform.Find("close").GetComponent<Button>();
        getBtn = transform.Find("bag/get").GetComponent<Button>();
        desText = transform.Find("bag/des").GetComponent<Text>();
        closeBtn.onClick.AddListener(OnClickClose);
        getBtn.onClick.AddListener(OnClickGet);
        // Scales to 1.1 over one second with -1 loops and Yoyo, so the button grows and shrinks
        // back for as long as the tween lives.
        getBtn.transform.DOScale(1.1f, 1.0f).SetLoops(-1, LoopType.Yoyo).SetEase(DG.Tweening.Ease.Linear);
    }

    public void Init()
    {
        desText.text = time + "期排行榜奖励";
        NativeHelper.OnShowBanner(true);
    }

    private void OnClickClose()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowBanner(false);
        gameObject.SetActive(false);
    }

    private void OnClickGet()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowRewardVideo();
        // The handler is assigned with =, so it replaces any handler another panel set before;
        // whichever panel requested a video last decides what its close does.
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = (str) =>
        {
            Dictionary<string, string> dataDic = new Dictionary<string, string>();
            dataDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
            dataDic.Add("ad_space_id", str);
            dataDic.Add("type", "8");
            dataDic.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
            dataDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
            int num = Random.Range(10, 100);
            // The code is a random six-digit number (100000 to 999999), then EncryptString of
            // "sb8", num and the UID, then num (10 to 99) again; for example 482913, the encrypted
            // text and 57 are joined into one string.
            dataDic.Add("code", Random.Range(100000, 1000000) + UtilsTools.EncryptString("sb8" + num + Singleton<ApplicationData>.Instance.UID) + num);
            // A failed report is only logged; the draw request below is sent straight away and
            // does not wait for this reply.
            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", dataDic,
                (apiRequest, isSuccess, responseText) =>
                {
                    if (!isSuccess)
                    {
                        Debug.LogError("APIRquest Error");
                        return;
                    }
                }
            );
            Dictionary<string, string> dataDic1 = new Dictionary<string, string>();
            dataDic1.Add("uid", Singleton<ApplicationData>.Instance.UID);
            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "huayuan/rk_draw", dataDic1,
                (apiRequest, isSuccess, responseText) =>
                {
                    if (isSuccess)//成功收到消息
                    {
                        // The reward amount comes from data.award. awardType 4 and isShowRank true
                        // are set before Init, so Init sees the ranking-reward settings.
                        JSONNode node = JSON.Parse(responseText)["data"];
                        gameObject.SetActive(false);
                        NativeHelper.OnShowBanner(false);
                        transform.parent.Find("getAwardPanel").gameObject.SetActive(true);
                        getAwardPanel.Instance.awardType = 4;
                        getAwardPanel.Instance.count = node["award"];
                        getAwardPanel.Instance.isShowRank = true;
                        getAwardPanel.Instance.Init();
                    }
                    else
                    {
                        Debug.LogError("APIRquest Error");
                    }
                }
            );
        };
    }
}
