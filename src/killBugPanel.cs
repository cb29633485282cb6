/*
 * Runs the pest popup for one garden plot. A caller sets gardenID, flowerID and flowerName, then
 * calls Init to show the banner ad, the matching sprite and the text. The kill button plays a
 * reward video and registers a callback for when it closes. That callback reports the ad view to
 * video/in, asks huayuan/kill_bugs to clear the plot, then updates the plot through gardenPanel,
 * closes the popup and shows a dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class killBugPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently woken instance. Other code sets the plot
    /// fields through it.
    /// </summary>
    public static killBugPanel Instance;
    /// <summary>
    /// Indexed by flowerID - 1, so flowerID counts from 1 and must not exceed the array length. For
    /// example, flowerID 3 shows element 2.
    /// </summary>
    public Sprite[] bugsFlowerSprite;
    private Button closeBtn;
    private Button killBugBtn;
    private Image bugImage;
    public int gardenID;
    public int flowerID;
    public string flowerName;
    private Text desText;
    void Awake()
    {
        Instance = this;
        closeBtn = transform.Find("bg/close").GetComponent<Button>();
        killBugBtn = transform.Find("bg/kill").GetComponent<Button>();
        bugImage = transform.Find("bg/bug").GetComponent<Image>();
        desText = transform.Find("bg/des").GetComponent<Text>();
        closeBtn.onClick.AddListener(OnClickCloseBtn);
        killBugBtn.onClick.AddListener(OnClickKillBugBtn);
    }
    public void Init()
    {
        NativeHelper.OnShowBanner(true);
        UtilsTools.SetDot("曝光-除虫弹窗-");
        bugImage.sprite = bugsFlowerSprite[flowerID - 1];
        desText.text = flowerName + "突然遭遇虫害停止生长了，快帮忙杀虫吧！";
    }
    private void OnClickCloseBtn()
    {
        AudioManager.Instance.PlayEffectAudio("click");
        gameObject.SetActive(false);
        NativeHelper.OnShowBanner(false);
        UtilsTools.SetDot("点击-除虫弹窗-关闭");
        UtilsTools.showInsertVideoDot("7");
    }
    private void OnClickKillBugBtn()
    {
        AudioManager.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-除虫弹窗-看视频除虫");
        NativeHelper.OnShowRewardVideo();
        // Assignment replaces any video handler that another panel registered earlier on the
        // shared callback object.
        NativeHelperCallBack.Instance.onVideoCloseAction = (msg) =>
        {
            // 激励视频看完调用
            var data1 = new System.Collections.Generic.Dictionary<string, string>();
            data1.Add("uid", ApplicationData.Instance.UID);
            data1.Add("ad_space_id", msg);
            data1.Add("type", "5");
            data1.Add("online_time", ApplicationData.Instance.Time.ToString());
            data1.Add("kill_pass", ApplicationData.Instance.CURRENT_LEVEL.ToString());
            // key1 is always two digits (10–99). It appears twice in code: inside the encrypted
            // input after the type tag sb5, and again at the end. For example, a six-digit random
            // number, then EncryptString("sb542" + uid), then 42.
            int key1 = UnityEngine.Random.Range(10, 100);
            data1.Add("code", UnityEngine.Random.Range(100000, 1000000) + UtilsTools.EncryptString("sb5" + key1 + ApplicationData.Instance.UID) + key1);
            // Nothing waits for this result. The kill_bugs request below is sent right away,
            // whether or not this one succeeds.
            APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "video/in", data1, (apiRequest, isSuccess, responseText) =>
            {
                if (!isSuccess)
                {
                    Debug.LogError("APIRquest Error");
                    return;
                }
            }
            );
            var data = new System.Collections.Generic.Dictionary<string, string>();
            data.Add("uid", ApplicationData.Instance.UID);
            data.Add("loc", gardenID.ToString());
            APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "huayuan/kill_bugs", data, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    var json = SimpleJSON.JSON.Parse(responseText);
                    // finish_sec above 0 moves the plot to status 4, and 0 or less moves it to
                    // status 7. gardenTrans is indexed by gardenID, so gardenID must be a valid
                    // index there.
                    if (json["data"]["map"]["finish_sec"].AsInt > 0)
                    {
                        gardenPanel.Instance.ChangeGardenStatus(gardenPanel.Instance.gardenTrans[gardenID], 4, -1, gardenID, flowerID, true);
                    }
                    else
                    {
                        gardenPanel.Instance.ChangeGardenStatus(gardenPanel.Instance.gardenTrans[gardenID], 7, -1, gardenID, flowerID, true);
                    }
                    gameObject.SetActive(false);
                    NativeHelper.OnShowBanner(false);
                    DialogPanel.Instance.showDialog(flowerName + "已恢复生长，除虫辛苦了～");
                }
                else
                {
                    // On failure the popup and banner stay up, and the reward video is not
                    // replayed.
                    Debug.LogError("APIRquest Error");
                    return;
                }
            }
            );
        };
    }
}
