/*
 * Offers two ways to claim the withdrawal tixianID: a plain amount, or a video amount that unlocks
 * after enough reward videos. Callers fill the public fields and then call Init, which shows both
 * amounts and the video progress and shows either the watch button or the video claim button. Each
 * finished video reports to video/in and asks tuixy/video for the new count. Both claim buttons
 * send tuixy/fetch and, on success, pass the returned money to tixianTip1Panel.
 */
using System.Collections.Generic;
using BestHTTP;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
public class tixianTip2Panel : MonoBehaviour
{
    //单例
    public static tixianTip2Panel Instance;

    private Button closeBtn;
    private Text normalCountText;
    private Text videoCountText;
    private Text slidertext;
    private Image slider;
    private Button normalGetBtn;
    private Button videoGetBtn;
    private Button videoBtn;

    public string tixianID;//提现ID
    public float normalCount;//普通提现的金额
    public float videoCount;//看视频提现的金额
    public int curVideoCount;//当前看了几次视频
    /// <summary>
    /// Kept as a float so curVideoCount / totalVideoCount divides without truncation: 2 / 5 gives
    /// 0.4.
    /// </summary>
    public float totalVideoCount;//总共要看几次视频

    void Awake()
    {
        Instance = this;
        closeBtn = transform.Find("bg/close").GetComponent<Button>();
        normalGetBtn = transform.Find("bg/normalget").GetComponent<Button>();
        videoGetBtn = transform.Find("bg/videoget").GetComponent<Button>();
        videoBtn = transform.Find("bg/video").GetComponent<Button>();

        normalCountText = transform.Find("bg/normalcount").GetComponent<Text>();
        videoCountText = transform.Find("bg/videocount").GetComponent<Text>();
        slidertext = transform.Find("bg/slider/Text").GetComponent<Text>();
        slider = transform.Find("bg/slider/Image").GetComponent<Image>();

        closeBtn.onClick.AddListener(OnClickClose);
        normalGetBtn.onClick.AddListener(OnClickNormalGet);
        videoBtn.onClick.AddListener(OnClickVideo);
        videoGetBtn.onClick.AddListener(OnClickVideoGet);
    }

    public void Init()
    {
        UtilsTools.SetDot("曝光-选择提现弹窗-", "");
        normalCountText.text = "普通领取：" + normalCount+"元";
        videoCountText.text = "看视频领取：" + videoCount + "元";
        slider.fillAmount = curVideoCount / totalVideoCount;
        slidertext.text = curVideoCount + "/" +totalVideoCount;

        // Until the count reaches the total only the watch button shows; from then on only the
        // video claim button does.
        if (curVideoCount < totalVideoCount)
        {
            videoGetBtn.gameObject.SetActive(false);
            videoBtn.gameObject.SetActive(true);
        }
        else
        {
            videoGetBtn.gameObject.SetActive(true);
            videoBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Closing only hides the panel and calls showInsertVideoDot with "21"; no refresh events are
    /// sent.
    /// </summary>
    private void OnClickClose()
    {
        AudioManager.Instance.PlayEffectAudio("click");

        gameObject.SetActive(false);
        UtilsTools.showInsertVideoDot("21");
    }

    /// <summary>
    /// Sends the same tuixy/fetch request as OnClickVideoGet; the two differ only in the tracking
    /// event, and the amount shown afterwards is whatever data.money the response returns.
    /// </summary>
    private void OnClickNormalGet()
    {
        AudioManager.Instance.PlayEffectAudio("click");

        UtilsTools.SetDot("点击-选择提现弹窗-普通提现", "");

        Dictionary<string, string> mapDate = new Dictionary<string, string>();
        mapDate.Add("uid", Singleton<ApplicationData>.Instance.UID);
        mapDate.Add("tx_id", tixianID);

        APIRequest.Create("").Send(HTTPMethods.Get, "tuixy/fetch", mapDate, (APIRequest apiRequest, bool isSuccess, string responseText) =>
        {
            if (isSuccess)
            {
                JSONNode jsonData = JSON.Parse(responseText)["data"];

                gameObject.SetActive(false);
                // The sibling is activated before its Instance is read because Instance is set in
                // its Awake, which runs on first activation; in the other order the first use
                // would read a null Instance.
                transform.parent.Find("tixianTip1Panel").gameObject.SetActive(true);

                tixianTip1Panel.Instance.count = (float)jsonData["money"];
                tixianTip1Panel.Instance.Init();
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    private void OnClickVideoGet()
    {
        AudioManager.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-选择提现弹窗-看视频领取", "");

        Dictionary<string, string> mapDate = new Dictionary<string, string>();
        mapDate.Add("uid", Singleton<ApplicationData>.Instance.UID);
        mapDate.Add("tx_id", tixianID);

        APIRequest.Create("").Send(HTTPMethods.Get, "tuixy/fetch", mapDate, (APIRequest apiRequest, bool isSuccess, string responseText) =>
        {
            if (isSuccess)
            {
                JSONNode jsonData = JSON.Parse(responseText)["data"];

                gameObject.SetActive(false);
                transform.parent.Find("tixianTip1Panel").gameObject.SetActive(true);

                tixianTip1Panel.Instance.count = (float)jsonData["money"];
                tixianTip1Panel.Instance.Init();
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    /// <summary>
    /// The close callback is assigned after the video is requested and is replaced on every click,
    /// so only the latest handler runs; it receives the ad space id as str.
    /// </summary>
    private void OnClickVideo()
    {
        AudioManager.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowRewardVideo();
        NativeHelperCallBack.Instance.onVideoCloseAction = (str) =>
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            map.Add("uid", Singleton<ApplicationData>.Instance.UID);
            map.Add("ad_space_id", str);
            map.Add("type", "11");
            map.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
            map.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
            int rand = UnityEngine.Random.Range(10, 100);
            // Random.Range with int bounds excludes the maximum, so the leading number has six
            // digits and rand is 10 to 99; rand is used both inside the encrypted input and
            // appended at the end.
            map.Add("code", UnityEngine.Random.Range(100000, 1000000) + UtilsTools.EncryptString("sb11" + rand + Singleton<ApplicationData>.Instance.UID) + rand);
            // The video/in report and the tuixy/video request are sent independently; progress
            // comes only from tuixy/video, and a failed report is just logged.
            APIRequest.Create("").Send(HTTPMethods.Get, "video/in", map, (APIRequest apiRequest, bool isSuccess, string responseText) => 
            {
                if (!isSuccess)
                {
                    Debug.LogError("APIRquest Error");
                }
            });

            Dictionary<string, string> mapDate = new Dictionary<string, string>();
            mapDate.Add("uid", Singleton<ApplicationData>.Instance.UID);
            mapDate.Add("tx_id", tixianID);

            APIRequest.Create("").Send(HTTPMethods.Get, "tuixy/video", mapDate, (APIRequest apiRequest, bool isSuccess, string responseText) =>
            {
                if (isSuccess)
                {
                    JSONNode jsonData = JSON.Parse(responseText)["data"];

                    // The response replaces both counts, then the slider, text and button choice
                    // are redone the same way as in Init.
                    curVideoCount = (int)jsonData["video"];
                    totalVideoCount = (float)jsonData["count"];
                    slider.fillAmount = curVideoCount / totalVideoCount;
                    slidertext.text = curVideoCount + "/" + totalVideoCount;

                    if (curVideoCount < totalVideoCount)
                    {
                        videoGetBtn.gameObject.SetActive(false);
                        videoBtn.gameObject.SetActive(true);
                    }
                    else
                    {
                        videoGetBtn.gameObject.SetActive(true);
                        videoBtn.gameObject.SetActive(false);
                    }
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });
        };
    }
}
