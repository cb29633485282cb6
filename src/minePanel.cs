/*
 * Drives the profile panel. Each time it is shown, it fetches the user record from huayuan/user
 * and fills in the name, level, title, avatar, invite code, voucher and cash text and version
 * text. Awake wires the buttons once, using fixed child paths. Most handlers play the click sound
 * and log a tracking dot, then open a sibling panel, an external page or a share sheet, or toggle
 * background music. The Inspector-assigned btn works with Update as a tap counter that calls
 * NativeHelper.OnGetDeviceInfo after a quick run of taps.
 */
using BestHTTP;
using DG.Tweening;
using SimpleJSON;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class minePanel : MonoBehaviour
{
    /// <summary>
    /// Music-button icons: index 0 is shown after music is switched off, index 1 after it is
    /// switched on.
    /// </summary>
    public Sprite[] voiceiconList;

    private Button closeBtn;
    private Button yinsiBtn;
    private Button xieyiBtn;
    private Button copyBtn;
    private Button tixianBtn;
    private Button inviteBtn;
    private Button voiceBtn;
    private Button logoutBtn;
    private Text nameText;
    private Text titleText;
    private Text inviteNumberText;
    private Text quanText;
    private Text cashText;
    private Text visionText;
    private Text lvText;

    private Image avatarImage;

    /// <summary>
    /// Filled from share_code in the profile response, so it stays unset until the first successful
    /// fetch completes.
    /// </summary>
    private string inviteNumber;

    public Button btn;
    /// <summary>
    /// Taps counted by Update; reset to zero once more than a second passes with no tap.
    /// </summary>
    private int clickCount;
    /// <summary>
    /// Set by OnClickBtn and consumed by the next Update, so each tap adds exactly one to
    /// clickCount.
    /// </summary>
    private bool isClick;

    private float timer;

    private void Awake()
    {
        // Every path is relative to this panel; Find returns null for a missing child and
        // GetComponent then throws, so the prefab hierarchy must match these strings.
        closeBtn = transform.Find("bg/close").GetComponent<Button>();
        yinsiBtn = transform.Find("bg/yinsi").GetComponent<Button>();
        xieyiBtn = transform.Find("bg/xieyi").GetComponent<Button>();
        copyBtn = transform.Find("bg/invitenumber/copy").GetComponent<Button>();
        tixianBtn = transform.Find("bg/tixian/tixian").GetComponent<Button>();
        inviteBtn = transform.Find("bg/invite/invite").GetComponent<Button>();
        voiceBtn = transform.Find("bg/music/music").GetComponent<Button>();
        logoutBtn = transform.Find("bg/logout").GetComponent<Button>();
        nameText = transform.Find("bg/name").GetComponent<Text>();
        lvText = transform.Find("bg/lvbg/lv").GetComponent<Text>();
        titleText = transform.Find("bg/avatar/Image/Text").GetComponent<Text>();
        inviteNumberText = transform.Find("bg/invitenumber").GetComponent<Text>();
        quanText = transform.Find("bg/tixian/bg/count").GetComponent<Text>();
        cashText = transform.Find("bg/tixian/realcount").GetComponent<Text>();
        visionText = transform.Find("bg/vision").GetComponent<Text>();
        avatarImage = transform.Find("bg/avatar/avatar").GetComponent<Image>();

        closeBtn.onClick.AddListener(OnClickCloseBtn);
        yinsiBtn.onClick.AddListener(OnClickYinsiBtn);
        xieyiBtn.onClick.AddListener(OnClickXieyiBtn);
        copyBtn.onClick.AddListener(OnClickCopyBtn);
        tixianBtn.onClick.AddListener(OnClickTixianBtn);
        inviteBtn.onClick.AddListener(OnClickInviteBtn);
        voiceBtn.onClick.AddListener(OnClickVoiceBtn);
        logoutBtn.onClick.AddListener(OnClickLogoutBtn);

        // btn is not looked up by path; it must be assigned in the Inspector for this listener to
        // be added.
        btn.onClick.AddListener(OnClickBtn);
    }

    // Update is called once per frame
    void Update()
    {
        if (isClick)
        {
            clickCount++;
            isClick = false;
        }

        // Each tap zeroes the timer in OnClickBtn, so it only passes 1 after a full second without
        // taps, and that discards the count.
        timer += Time.deltaTime;

        if (timer > 1)
        {
            timer = 0;
            clickCount = 0;
            isClick = false;
        }
    }

    private void OnEnable()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("曝光-我的-", "");
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("uid", Singleton<ApplicationData>.Instance.UID);
        // Sent on every enable, so the panel refreshes each time it opens; the texts keep their
        // previous values until this callback arrives.
        APIRequest.Create("").Send(HTTPMethods.Get, "huayuan/user", para, (APIRequest apiRequest, bool isSuccess, string responseText) => {
            if (isSuccess)
            {
                var product = JSON.Parse(responseText);
                var data = product["data"];
                Singleton<ImageLoader>.Instance.LoadImage(data["avatar"], avatarImage);
                titleText.text = data["hy_lv"]["title"];
                nameText.text = data["nickname"];
                lvText.text = "LV." + data["hy_lv"]["lv"];
                inviteNumberText.text = "邀请码：" + data["share_code"];
                inviteNumber = data["share_code"];
                // Rich text with the voucher count on the first line and the cash estimate below
                // it at size 28 in red; for example, rp_juan 5000 and cash 0.5 give "5000" and
                // then "约0.5元".
                quanText.text = data["rp_juan"] + "\n<size=28><color=#E9395D>约" + data["cash"] + "元</color></size>";
                visionText.text = data["vision"];
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        }, null);
    }

    private void OnClickCopyBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-邀请-复制邀请码", "");
        GUIUtility.systemCopyBuffer = inviteNumber;
        MonoSingleton<DialogPanel>.Instance.showDialog("已复制ID");
    }

    private void OnClickTixianBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-我的-提现", "");
        transform.parent.Find("tixianPanel").gameObject.SetActive(true);
        // isSelected is reset before Init runs, so Init sees the cleared flag.
        tixianPanel.Instance.isSelected = false;
        tixianPanel.Instance.Init();
    }

    private void OnClickInviteBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-我的-邀请好友", "");
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("uid", Singleton<ApplicationData>.Instance.UID);
        para.Add("from", "0");
        para.Add("qd", "1");
        // Link, title, description and image all come from the response and go straight to the
        // native WeChat share; from=0 and qd=1 are fixed values.
        APIRequest.Create("").Send(HTTPMethods.Get, "tuixy/url", para, (APIRequest apiRequest, bool isSuccess, string responseText) => {
            if (isSuccess)
            {
                var product = JSON.Parse(responseText);
                var data = product["data"];
                NativeHelper.OnWechatShare(data["url"], data["share_title"], data["share_desc"], data["share_img"]);
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        }, null);
    }

    private void OnClickVoiceBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        // Flips the shared AudioManager flag and sets the background volume to 0 or 1 to match;
        // the icon is changed only here, not in OnEnable.
        if (MonoSingleton<AudioManager>.Instance.isPlay)
        {
            MonoSingleton<AudioManager>.Instance.isPlay = false;
            MonoSingleton<AudioManager>.Instance.SetBgVolum(0);
            voiceBtn.transform.GetComponent<Image>().sprite = voiceiconList[0];
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.isPlay = true;
            MonoSingleton<AudioManager>.Instance.SetBgVolum(1);
            voiceBtn.transform.GetComponent<Image>().sprite = voiceiconList[1];
        }
       
    }

    private void OnClickLogoutBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-我的-注销", "");
        transform.parent.Find("logoutPanel").gameObject.SetActive(true);
    }

    private void OnClickCloseBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        gameObject.SetActive(false);
        // Passes the fixed id "12" to showInsertVideoDot after the panel is hidden.
        UtilsTools.showInsertVideoDot("12");
    }

    private void OnClickYinsiBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        // The query string carries the app name percent-encoded; keep it encoded when editing the
        // URL.
        Application.OpenURL("http://api.example/huayuan_unity/web/app_privacy?app=%E5%9B%9B%E5%AD%A3%E8%8A%B1%E5%9B%AD");
    }

    private void OnClickXieyiBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        Application.OpenURL("http://api.example/huayuan_unity/web/user?app=%E5%9B%9B%E5%AD%A3%E8%8A%B1%E5%9B%AD");
    }

    private void OnClickBtn()
    {
        isClick = true;
        timer = 0;
        print(clickCount);
        // The count is read before Update adds the current tap. Tap 1 sees 0; tap 10 sees 9; tap
        // 11 sees 10, which is greater than 9, and fires. So eleven taps are needed, each within a
        // second of the previous one.
        if (clickCount > 9)
        {
            clickCount = 0;
            NativeHelper.OnGetDeviceInfo();
        }
    }
}
