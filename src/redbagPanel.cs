/*
 * A red packet popup with two variants, chosen by the public type field: 1 is the timed video
 * packet and any other value is the random bubble packet. OnEnable shows the banner and logs an
 * exposure event for the variant, so type should be set before the object is activated. The get
 * button plays a rewarded video. When the video closes, the panel reports the view with type "9"
 * to "video/in", then draws from "huayuan/tr_draw" or "huayuan/rqp_draw" depending on type, and
 * passes the amount to getAwardPanel. Closing logs a click event and calls showInsertVideoDot with
 * a code for the variant.
 */
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class redbagPanel : MonoBehaviour
{
    public static redbagPanel Instance;
    /// <summary>
    /// 1 selects the timed packet. Every other value, including the default 0, takes the random
    /// bubble branches in OnEnable, OnClickGetBtn and OnClickCloseBtn.
    /// </summary>
    public int type;
    private Button getBtn;
    private Button closeBtn;

    private void Awake()
    {
        Instance = this;
        getBtn = transform.Find("bag/get").GetComponent<Button>();
        closeBtn = transform.Find("close").GetComponent<Button>();
        getBtn.onClick.AddListener(OnClickGetBtn);
        closeBtn.onClick.AddListener(OnClickCloseBtn);
        getBtn.transform.DOScale(1.1f, 1.0f).SetLoops(-1, LoopType.Yoyo).SetEase(DG.Tweening.Ease.Linear);
    }

    /// <summary>
    /// Runs on every activation, so the exposure event fires each time the panel is shown, using
    /// type as it is at that moment.
    /// </summary>
    private void OnEnable()
    {
        NativeHelper.OnShowBanner(true);
        if (type == 1)
        {
            UtilsTools.SetDot("曝光-定时视频红包弹窗-");
        }
        else
        {
            UtilsTools.SetDot("曝光-随机气泡红包弹窗-");
        }
    }

    private void OnClickGetBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowRewardVideo();
        // Replaces any earlier video-close handler. Type is read when the video closes, not when
        // the button was pressed.
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = (str) =>
        {
            Dictionary<string, string> dataDic = new Dictionary<string, string>();
            dataDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
            dataDic.Add("ad_space_id", str);
            dataDic.Add("type", "9");
            dataDic.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
            dataDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
            int num = Random.Range(10, 100);
            // Same layout as the other panels: a six-digit random number, then EncryptString of
            // "sb9", num and the UID, then num. The digit after the prefix matches the "type"
            // value sent above.
            dataDic.Add("code", Random.Range(100000, 1000000) + UtilsTools.EncryptString("sb9" + num + Singleton<ApplicationData>.Instance.UID) + num);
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
            // The draw is sent right after the video report, without waiting for it; the branch
            // and its click event depend on type.
            if (type == 1)
            {
                UtilsTools.SetDot("点击-定时视频红包弹窗-领取");
                Dictionary<string, string> dataDic1 = new Dictionary<string, string>();
                dataDic1.Add("uid", Singleton<ApplicationData>.Instance.UID);
                APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "huayuan/tr_draw", dataDic1,
                    (apiRequest, isSuccess, responseText) =>
                    {
                        if (isSuccess)//成功收到消息
                        {
                            // The timed draw returns its amount under data.award.
                            JSONNode node = JSON.Parse(responseText)["data"];
                            // The award panel's fields are set before its Init runs, and this
                            // panel and the banner are hidden only after the award panel is set
                            // up.
                            transform.parent.Find("getAwardPanel").gameObject.SetActive(true);
                            getAwardPanel.Instance.awardType = 2;
                            getAwardPanel.Instance.count = node["award"];
                            getAwardPanel.Instance.isShowRank = false;
                            getAwardPanel.Instance.Init();
                            gameObject.SetActive(false);
                            NativeHelper.OnShowBanner(false);
                        }
                        else
                        {
                            Debug.LogError("APIRquest Error");
                        }
                    }
                );
            }
            else//随机气泡
            {
                UtilsTools.SetDot("点击-随机气泡红包弹窗-领取");
                Dictionary<string, string> dataDic1 = new Dictionary<string, string>();
                dataDic1.Add("uid", Singleton<ApplicationData>.Instance.UID);
                // Only the bubble draw sends is_hua "1", and its reply carries the amount under
                // data.money instead of data.award.
                dataDic1.Add("is_hua", "1");
                APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "huayuan/rqp_draw", dataDic1,
                    (apiRequest, isSuccess, responseText) =>
                    {
                        if (isSuccess)//成功收到消息
                        {
                            JSONNode node = JSON.Parse(responseText)["data"];
                            transform.parent.Find("getAwardPanel").gameObject.SetActive(true);
                            getAwardPanel.Instance.awardType = 2;
                            // Reads money here, unlike the timed branch; awardType 2 and
                            // isShowRank false are the same for both variants.
                            getAwardPanel.Instance.count = node["money"];
                            getAwardPanel.Instance.isShowRank = false;
                            getAwardPanel.Instance.Init();
                            gameObject.SetActive(false);
                            NativeHelper.OnShowBanner(false);
                        }
                        else
                        {
                            Debug.LogError("APIRquest Error");
                        }
                    }
                );
            }
        };
    }

    /// <summary>
    /// Closing without claiming hides the panel and the banner, then logs the close and passes "4"
    /// for the timed variant or "13" for the bubble variant to showInsertVideoDot.
    /// </summary>
    private void OnClickCloseBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        gameObject.SetActive(false);
        NativeHelper.OnShowBanner(false);
        if (type == 1)
        {
            UtilsTools.SetDot("点击-定时视频红包弹窗-关闭");
            UtilsTools.showInsertVideoDot("4");
        }
        else
        {
            UtilsTools.SetDot("点击-随机气泡红包弹窗-关闭");
            UtilsTools.showInsertVideoDot("13");
        }
    }
}
