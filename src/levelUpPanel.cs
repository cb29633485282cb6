/*
 * Shows the level-up reward popup. The caller sets lv and count, then calls Init to fill in the
 * current level, the next level and the amount. Update spins two light images in opposite
 * directions, and a looping tween pulses the star. The claim path depends on hasFinishGuide. Any
 * value but 5 claims straight through huayuan/draw_hy and opens tixianPanel. A value of 5 first
 * plays a reward video, then reports it, claims and opens getAwardPanel with count. Closing
 * refreshes data and, while the guide is unfinished, moves it to its next step.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class levelUpPanel : MonoBehaviour
{
    public static levelUpPanel Instance;
    private Button closeBtn;
    private Button okBtn;
    private Text curText;
    private Text nextText;
    private Text countText;
    private Transform lightTrans1;
    private Transform lightTrans2;
    private Image starImage;
    public int lv;
    /// <summary>
    /// Shared rotation axis for both lights. Update turns them 100 degrees per second about it, one
    /// with a negative angle and one with a positive angle.
    /// </summary>
    Vector3 rotVec = new Vector3(0, 0, -10);
    /// <summary>
    /// A float, so a value like 0.5 shows as +0.5. It is also passed on to getAwardPanel after the
    /// video claim.
    /// </summary>
    public float count;
    void Awake()
    {
        Instance = this;
        closeBtn = transform.Find("close").GetComponent<Button>();
        okBtn = transform.Find("bg/Button").GetComponent<Button>();
        curText = transform.Find("bg/cur").GetComponent<Text>();
        nextText = transform.Find("bg/next").GetComponent<Text>();
        countText = transform.Find("bg/countbg/count").GetComponent<Text>();
        starImage = transform.Find("star").GetComponent<Image>();
        lightTrans1 = transform.Find("light1");
        lightTrans2 = transform.Find("light2");
        closeBtn.onClick.AddListener(OnClickClose);
        okBtn.onClick.AddListener(OnClickTixian);
        // Loops -1 with Yoyo, so the star fades from visible to transparent over one second and
        // back, endlessly, from the first Awake onward.
        starImage.DOFade(0, 1).SetLoops(-1, LoopType.Yoyo);
    }
    void Update()
    {
        lightTrans1.Rotate(rotVec, -Time.deltaTime * 100);
        lightTrans2.Rotate(rotVec, Time.deltaTime * 100);
    }
    void OnEnable()
    {
        UtilsTools.SetDot("曝光-升级红包弹窗-");
        // Each path that hides the panel (a successful claim or closing) also hides this banner
        // again.
        NativeHelper.OnShowNativeBanner(true);
    }
    public void Init()
    {
        // Call Init only after setting lv and count. For example, lv 3 shows 3级 and 4级.
        curText.text = lv + "级";
        nextText.text = (lv + 1) + "级";
        countText.text = "+" + count;
    }
    private void OnClickTixian()
    {
        UtilsTools.SetDot("点击-升级红包弹窗-领取");
        // Every value except 5, including values above 5, takes this direct claim path without a
        // video.
        if (ApplicationData.Instance.hasFinishGuide != 5)
        {
            AudioManager.Instance.PlayEffectAudio("get");
            var data = new System.Collections.Generic.Dictionary<string, string>();
            data.Add("uid", ApplicationData.Instance.UID);
            APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "huayuan/draw_hy", data, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    EventManager.Instance.Send("refreshUserInfo");
                    EventManager.Instance.Send("refreshGardenInfo");
                    gameObject.SetActive(false);
                    NativeHelper.OnShowNativeBanner(false);
                    transform.parent.Find("tixianPanel").gameObject.SetActive(true);
                    // isSelected is reset and Init is called after tixianPanel has been activated.
                    tixianPanel.Instance.isSelected = false;
                    tixianPanel.Instance.Init();
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                    return;
                }
            }
            );
            // Returns so the reward-video path below is not started as well.
            return;
        }
        AudioManager.Instance.PlayEffectAudio("get");
        NativeHelper.OnShowRewardVideo();
        // Assignment replaces whatever video handler was registered before, including the one from
        // killBugPanel.
        NativeHelperCallBack.Instance.onVideoCloseAction = (msg) =>
        {
            // 激励视频看完调用
            var data1 = new System.Collections.Generic.Dictionary<string, string>();
            data1.Add("uid", ApplicationData.Instance.UID);
            data1.Add("ad_space_id", msg);
            data1.Add("type", "6");
            data1.Add("online_time", ApplicationData.Instance.Time.ToString());
            data1.Add("kill_pass", ApplicationData.Instance.CURRENT_LEVEL.ToString());
            int key1 = UnityEngine.Random.Range(10, 100);
            // Same layout as the other video reports, but with tag sb6 to match type 6.
            data1.Add("code", UnityEngine.Random.Range(100000, 1000000) + UtilsTools.EncryptString("sb6" + key1 + ApplicationData.Instance.UID) + key1);
            APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "video/in", data1, (apiRequest, isSuccess, responseText) =>
            {
                if (!isSuccess)
                {
                    Debug.LogError("APIRquest Error");
                    return;
                }
            }
            );

            // The claim is sent right away and does not wait for the video/in report to finish.
            var data = new System.Collections.Generic.Dictionary<string, string>();
            data.Add("uid", ApplicationData.Instance.UID);
            APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "huayuan/draw_hy", data, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    EventManager.Instance.Send("refreshUserInfo");
                    EventManager.Instance.Send("refreshGardenInfo");
                    gameObject.SetActive(false);
                    NativeHelper.OnShowNativeBanner(false);
                    transform.parent.Find("getAwardPanel").gameObject.SetActive(true);
                    // All three fields are set before Init, so the award panel shows this popup's
                    // count as award type 2 with no ranking.
                    getAwardPanel.Instance.awardType = 2;
                    getAwardPanel.Instance.count = count;
                    getAwardPanel.Instance.isShowRank = false;
                    getAwardPanel.Instance.Init();
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                    return;
                }
            }
            );
        };
    }
    private void OnClickClose()
    {
        AudioManager.Instance.PlayEffectAudio("click");
        EventManager.Instance.Send("refreshUserInfo");
        EventManager.Instance.Send("refreshGardenInfo");
        UtilsTools.SetDot("点击-升级红包弹窗-关闭");
        UtilsTools.showInsertVideoDot("3");
        gameObject.SetActive(false);
        NativeHelper.OnShowNativeBanner(false);
        // Only an unfinished guide resumes: child 3 is hidden, child 4 is shown, the target
        // becomes guideList[4], and Guide.Init is invoked by name after 0.1 seconds.
        if (ApplicationData.Instance.hasFinishGuide != 5)
        {
            mainPanel.Instance.guidePanel.SetActive(true);
            mainPanel.Instance.guidePanel.transform.GetChild(3).gameObject.SetActive(false);
            mainPanel.Instance.guidePanel.transform.GetChild(4).gameObject.SetActive(true);
            mainPanel.Instance.guidePanel.GetComponent<Guide>().target = mainPanel.Instance.guideList[4];
            mainPanel.Instance.guidePanel.GetComponent<Guide>().Invoke("Init", 0.1f);
        }
    }
}
