/*
 * Drives an invite screen: each time it is enabled, and whenever the refreshInviteInfo event
 * fires, Init asks share/info for data and fills in the balance, the team counts, the master
 * button and one claim button per member. Start runs once, finds every child widget by its path
 * and wires up the buttons. Each sub-panel (code entry, master, rules, earnings pages, withdrawal
 * records, team lists) is a child object that is shown and hidden in place. Every server call
 * sends the current UID through APIRequest and parses the reply with SimpleJSON inside its
 * callback. Claims and code binding call Init again on success, so the main view shows the
 * server's new totals.
 */
using BestHTTP;
using DG.Tweening;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class invitePanel : MonoBehaviour
{
    /// <summary>
    /// One slot per listed apprentice (tuditrans) and per second-level member (tusunTrans). Init
    /// expects child 0 to hold an Image and a Button, child 1 a name holder with a Text child, and
    /// child 2 a claim Button with a Text child.
    /// </summary>
    public Transform[] tuditrans, tusunTrans;
    /// <summary>
    /// Index 0 is shown on the master button when the account already has one, and index 1 when it
    /// does not.
    /// </summary>
    public Sprite[] shifuSprite;
    private Button closeBtn, shifuBtn, recordBtn, ruleBtn, getBtn, inviteBtn, tixianBtn, moreTudiBtn, moreTusunBtn,
                    tudiBaishiBtn, tusunBaishiBtn;
    private Text countText, tudiCount, tusunCount;
    private GameObject inviteNumberPanel;
    private Button inviteNumberCloseBtn, inviteNumberSureBtn;
    private InputField inputField;
    /// <summary>
    /// Index 0 is shown while the code field is being edited, and index 1 once editing ends.
    /// </summary>
    public Sprite[] inviteNumberSureBtnSprite;
    string inputValue;

    private GameObject shifuPanel;
    private Button shifuCloseBtn;
    private Image shifuImage;
    private Text shifuNametext;
    private Button shifuSureBtn;
    /// <summary>
    /// Index 0 is shown right after a code is bound, and index 1 when viewing an existing master.
    /// </summary>
    public Sprite[] shifuSureBtnSprite;

    private GameObject rulePanel;
    private Button ruleCloseBtn;

    private GameObject shouyiPanel;
    private Button shouyiCloseBtn;
    private Button tixianRecordBtn, lateBtn;
    private Text curText;
    private Button nextBtn;
    /// <summary>
    /// Rows of the earnings page. OnClickRecordBtn blanks the first seven and then writes one row
    /// per returned entry; each row has four Text children: time, child, cchild and count.
    /// </summary>
    public Transform[] shouyiContentTrans;
    /// <summary>
    /// Current earnings page, starting at 1. It is never reset while the panel lives, so the record
    /// button reopens the earnings panel on the last page viewed.
    /// </summary>
    private int curtextIndex = 1;

    private GameObject tixianRecordPanel;
    private Button tixianRecordCloseBtn;
    private GameObject tixianRecordNull;
    private Transform tixianRecordContentTrans;
    private GameObject tixianRecordItem;

    private GameObject inviteRecordPanel;
    private Button inviteRecordCloseBtn;
    /// <summary>
    /// Tabs of the team list. OnClickTeam maps type "1", "2" and "3" to indexes 0, 1 and 2 through
    /// int.Parse(type) - 1.
    /// </summary>
    public Button[] inviteRecordBtn;
    private Transform inviteRecordLine, inviteRecordTrans;
    private GameObject inviteRecordItem;
    private Text inviteRecordText;

    /// <summary>
    /// Set from is_up in share/info. It decides whether the master button opens the master panel or
    /// the code entry panel.
    /// </summary>
    private bool isHasShifu;
    private string shifuAvatarUrl, shifuName;
    /// <summary>
    /// Value taken from share/info that OnClickGetBtn sends back unchanged to claim everything at
    /// once.
    /// </summary>
    private string ids;

    /// <summary>
    /// Full alpha for an enabled page button and half alpha for a disabled one; the tint is applied
    /// to the button's own Text.
    /// </summary>
    Color canClickColor = new Color(1, 1, 1, 1), unClickColor = new Color(1, 1, 1, 0.5f);
    /// <summary>
    /// lasttype starts at "3", a tab the panel is never opened on, so the first opening through
    /// "1" or "2" requests its list.
    /// </summary>
    private string lasttype = "3";
    /// <summary>
    /// Tab text colours: selectColor for the active team tab, and normalColor for the tab it
    /// replaces.
    /// </summary>
    private Color normalColor = Color.white, selectColor = new Color(0.72156864f, 0.043137256f, 0f);

    /// <summary>
    /// On first activation Unity calls this after OnEnable, and only once. Every widget is found by
    /// a path under this transform, so renaming a child in the scene breaks the matching Find.
    /// </summary>
    private void Start()
    {
        // Lets other code refresh this panel by raising refreshInviteInfo; OnDestroy removes the
        // handler.
        MonoSingleton<EventManager>.Instance.Register("refreshInviteInfo", Init);

        closeBtn = transform.Find("close").GetComponent<Button>();
        shifuBtn = transform.Find("shifu").GetComponent<Button>();
        recordBtn = transform.Find("record").GetComponent<Button>();
        ruleBtn = transform.Find("rule").GetComponent<Button>();
        getBtn = transform.Find("lingqu").GetComponent<Button>();
        inviteBtn = transform.Find("invite").GetComponent<Button>();
        tixianBtn = transform.Find("tixian").GetComponent<Button>();
        moreTudiBtn = transform.Find("light/tudimore").GetComponent<Button>();
        moreTusunBtn = transform.Find("light/tusunmore").GetComponent<Button>();

        tudiBaishiBtn = transform.Find("light/tudibaishi").GetComponent<Button>();
        tusunBaishiBtn = transform.Find("light/tusunbaishi").GetComponent<Button>();

        countText = transform.Find("light/mine/count").GetComponent<Text>();
        tudiCount = transform.Find("light/tudi/count").GetComponent<Text>();
        tusunCount = transform.Find("light/tusun/count").GetComponent<Text>();

        inviteNumberPanel = transform.Find("inviteNumberPanel").gameObject;
        inviteNumberCloseBtn = transform.Find("inviteNumberPanel/bg/close").GetComponent<Button>();
        inviteNumberSureBtn = transform.Find("inviteNumberPanel/bg/submit").GetComponent<Button>();
        inputField = transform.Find("inviteNumberPanel/bg/InputField").GetComponent<InputField>();

        shifuPanel = transform.Find("shifuPanel").gameObject;
        shifuCloseBtn = transform.Find("shifuPanel/bg/close").GetComponent<Button>();
        shifuImage = transform.Find("shifuPanel/bg/avatar/avatar").GetComponent<Image>();
        shifuNametext = transform.Find("shifuPanel/bg/name").GetComponent<Text>();
        shifuSureBtn = transform.Find("shifuPanel/bg/sure").GetComponent<Button>();

        rulePanel = transform.Find("rulePanel").gameObject;
        ruleCloseBtn = transform.Find("rulePanel/bg/close").GetComponent<Button>();

        shouyiPanel = transform.Find("shouyiPanel").gameObject;
        shouyiCloseBtn = transform.Find("shouyiPanel/bg/close").GetComponent<Button>();
        tixianRecordBtn = transform.Find("shouyiPanel/bg/record").GetComponent<Button>();
        lateBtn = transform.Find("shouyiPanel/bg/late").GetComponent<Button>();
        curText = transform.Find("shouyiPanel/bg/cur").GetComponent<Text>();
        nextBtn = transform.Find("shouyiPanel/bg/next").GetComponent<Button>();

        tixianRecordPanel = transform.Find("recordPanel").gameObject;
        tixianRecordCloseBtn = transform.Find("recordPanel/bg/close").GetComponent<Button>();
        tixianRecordNull = transform.Find("recordPanel/bg/null").gameObject;
        tixianRecordContentTrans = transform.Find("recordPanel/bg/Scroll View/Viewport/Content");
        // Both row prefabs are loaded once here and instantiated once per row of a response.
        tixianRecordItem = Resources.Load<GameObject>("Prefabs/Items/inviteRecordItem");

        inviteRecordPanel = transform.Find("invitePanel").gameObject;
        inviteRecordCloseBtn = transform.Find("invitePanel/bg/close").GetComponent<Button>();
        inviteRecordText = transform.Find("invitePanel/bg/Text").GetComponent<Text>();
        inviteRecordLine = transform.Find("invitePanel/bg/top/line");
        inviteRecordTrans = transform.Find("invitePanel/bg/Scroll View/Viewport/Content");
        inviteRecordItem = Resources.Load<GameObject>("Prefabs/Items/inviteItem");

        closeBtn.onClick.AddListener(OnClickCloseBtn);
        shifuBtn.onClick.AddListener(OnClickShifuBtn);
        ruleBtn.onClick.AddListener(OnClickRuleBtn);
        ruleCloseBtn.onClick.AddListener(OnClickCloseRule);
        getBtn.onClick.AddListener(OnClickGetBtn);
        // The lambdas read curtextIndex at click time, not the value it had when the listener was
        // added.
        recordBtn.onClick.AddListener(() => { OnClickRecordBtn(curtextIndex); });
        shouyiCloseBtn.onClick.AddListener(OnClickCloseRecord);
        tixianRecordBtn.onClick.AddListener(OnClickTixianRecordBtn);
        lateBtn.onClick.AddListener(() => { OnClickLateRecord(curtextIndex); });
        nextBtn.onClick.AddListener(() => { OnClickNextRecord(curtextIndex); });
        tixianRecordCloseBtn.onClick.AddListener(OnClickCloseTixianRecord);
        inviteRecordCloseBtn.onClick.AddListener(OnClickCloseInviteRecordPanel);
        inviteBtn.onClick.AddListener(OnClickInviteBtn);
        tixianBtn.onClick.AddListener(OnClickTixianBtn);

        // The "more" buttons and the first two tabs open the same list; only the "more" buttons
        // also send a tracking dot.
        moreTudiBtn.onClick.AddListener(() =>
        {
            UtilsTools.SetDot("点击-邀请-我的徒弟", "");
            OnClickTeam("1");
        });
        moreTusunBtn.onClick.AddListener(() =>
        {
            UtilsTools.SetDot("点击-邀请-我的徒孙", "");
            OnClickTeam("2");
        });
        inviteRecordBtn[0].onClick.AddListener(() =>
        {
            OnClickTeam("1");
        });
        inviteRecordBtn[1].onClick.AddListener(() =>
        {
            OnClickTeam("2");
        });
        inviteRecordBtn[2].onClick.AddListener(() =>
        {
            OnClickTeam("3");
        });

        tudiBaishiBtn.onClick.AddListener(OnClickTudiBaishiBtn);
        tusunBaishiBtn.onClick.AddListener(OnClickTusunBaishiBtn);

        inviteNumberCloseBtn.onClick.AddListener(OnClickCloseInviteNumber);
        // Typing disables submit, and ending the edit re-enables it and stores the text, so submit
        // sends the text as it stood when the last edit ended.
        inputField.onValueChanged.AddListener(OnInputValueChanged);
        inputField.onEndEdit.AddListener(OnInputEndEdited);
        inviteNumberSureBtn.onClick.AddListener(OnClickInviteNumberSureBtn);
        shifuSureBtn.onClick.AddListener(OnClickCloseShifuPanel);
        shifuCloseBtn.onClick.AddListener(OnClickCloseShifuPanel);
    }

    /// <summary>
    /// Runs every time the panel is shown, so the data is refetched on each opening. Init touches
    /// widgets only in its response callback.
    /// </summary>
    private void OnEnable()
    {
        UtilsTools.SetDot("曝光-邀请-", "");
        Init();
    }

    /// <summary>
    /// Removes the handler added in Start, so the event no longer reaches this panel once it is
    /// destroyed.
    /// </summary>
    private void OnDestroy()
    {
        MonoSingleton<EventManager>.Instance.UnRegister("refreshInviteInfo", Init);
    }

    /// <summary>
    /// The params array is ignored. This signature lets the method be registered as the event
    /// handler and also be called directly. Each call sends a new share/info request, so quick
    /// repeated calls each redraw the view as their replies arrive.
    /// </summary>
    private void Init(params object[] para)
    {
        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").Send(HTTPMethods.Get, "share/info", datas, (request, isSuccess, response) =>
        {
            if (isSuccess)
            {
                JSONNode result = JSON.Parse(response);
                JSONNode data = result["data"];
                // SimpleJSON's implicit bool conversion turns is_up into the flag that selects the
                // sprite below and the branch taken in OnClickShifuBtn.
                isHasShifu = data["is_up"];
                ids = data["ids"];
                if (isHasShifu)
                {
                    shifuBtn.transform.GetComponent<Image>().sprite = shifuSprite[0];
                }
                else
                {
                    shifuBtn.transform.GetComponent<Image>().sprite = shifuSprite[1];
                }
                // The raw server string gets the unit 元 appended; for example "3.5" is shown as
                // 3.5元.
                countText.text = data["money"] + "元";
                inviteRecordText.text = data["up_will_video_text"];
                tudiCount.text = "徒弟（" + data["td_num"] + "人）";
                tusunCount.text = "徒孙（" + data["ts_num"] + "人）";

                // Stored so that OnClickShifuBtn can show the master later without another
                // request.
                shifuAvatarUrl = data["upavatar"];
                shifuName = data["upnickname"];

                // The apprentice-bonus button appears only for a positive amount; for example,
                // td_money "0.00" parses to 0 and hides it.
                if (data["td_money"].AsFloat > 0)
                {
                    tudiBaishiBtn.transform.gameObject.SetActive(true);
                    tudiBaishiBtn.transform.GetChild(0).GetComponent<Text>().text = data["td_money"] + "元";
                }
                else
                {
                    tudiBaishiBtn.transform.gameObject.SetActive(false);
                }


                // Only the first one_list.Count slots are written, so tuditrans needs at least
                // that many entries.
                for (int i = 0; i < data["one_list"].Count; i++)
                {
                    // Turning off the avatar Button component makes the filled slot ignore clicks.
                    tuditrans[i].GetChild(0).GetComponent<Button>().enabled = false;
                    Singleton<ImageLoader>.Instance.LoadImage(data["one_list"][i]["avatar"], tuditrans[i].GetChild(0).GetComponent<Image>());
                    tuditrans[i].GetChild(1).gameObject.SetActive(true);
                    tuditrans[i].GetChild(1).GetChild(0).GetComponent<Text>().text = data["one_list"][i]["nickname"];
                    if (data["one_list"][i]["ready_money"].AsFloat > 0)
                    {
                        // The variable is declared inside the loop, so each listener captures its
                        // own uid; the uid is also written into the claim button's object name.
                        string id = data["one_list"][i]["uid"];
                        tuditrans[i].GetChild(2).name = id;
                        tuditrans[i].GetChild(2).gameObject.SetActive(true);

                        // Init runs repeatedly, so old listeners are removed first. Otherwise one
                        // click would send one claim for each earlier refresh.
                        tuditrans[i].GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
                        tuditrans[i].GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                        {
                            OnClickSingleGetBtn(id);
                        });

                        tuditrans[i].GetChild(2).GetChild(0).GetComponent<Text>().text = data["one_list"][i]["ready_money"] + "元";
                    }
                    else
                    {
                        tuditrans[i].GetChild(2).gameObject.SetActive(false);
                    }
                }

                // Fills tusunTrans from two_list with the same slot layout and rules as the
                // apprentice loop; here the claim button is activated after its listener is set.
                for (int i = 0; i < data["two_list"].Count; i++)
                {
                    tusunTrans[i].GetChild(0).GetComponent<Button>().enabled = false;
                    Singleton<ImageLoader>.Instance.LoadImage(data["two_list"][i]["avatar"], tusunTrans[i].GetChild(0).GetComponent<Image>());
                    tusunTrans[i].GetChild(1).gameObject.SetActive(true);
                    tusunTrans[i].GetChild(1).GetChild(0).GetComponent<Text>().text = data["two_list"][i]["nickname"];
                    if (data["two_list"][i]["ready_money"].AsFloat > 0)
                    {
                        string id = data["two_list"][i]["uid"];
                        tusunTrans[i].GetChild(2).name = id;
                        tusunTrans[i].GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
                        tusunTrans[i].GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                        {
                            OnClickSingleGetBtn(id);
                        });

                        tusunTrans[i].GetChild(2).gameObject.SetActive(true);
                        tusunTrans[i].GetChild(2).GetChild(0).GetComponent<Text>().text = data["two_list"][i]["ready_money"] + "元";
                    }
                    else
                    {
                        tusunTrans[i].GetChild(2).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    private void OnClickCloseBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// With a master it shows the stored name and avatar from the last share/info reply; without
    /// one it opens the code entry panel.
    /// </summary>
    private void OnClickShifuBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        if (isHasShifu)
        {
            UtilsTools.SetDot("点击-邀请-我的师傅", "");
            shifuPanel.SetActive(true);
            Singleton<ImageLoader>.Instance.LoadImage(shifuAvatarUrl, shifuImage);
            shifuNametext.text = shifuName;
            shifuSureBtn.transform.GetComponent<Image>().sprite = shifuSureBtnSprite[1];
        }
        else
        {
            UtilsTools.SetDot("点击-邀请-去拜师", "");
            inviteNumberPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Each close handler plays the click sound, hides its sub-panel and passes its own code to
    /// showInsertVideoDot; this one passes "14".
    /// </summary>
    private void OnClickCloseInviteNumber()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        inviteNumberPanel.SetActive(false);
        UtilsTools.showInsertVideoDot("14");
    }

    private void OnInputValueChanged(string value)
    {
        // Disabling the Button component, and not the object, keeps submit visible but stops
        // clicks until onEndEdit fires.
        inviteNumberSureBtn.enabled = false;
        inviteNumberSureBtn.transform.GetComponent<Image>().sprite = inviteNumberSureBtnSprite[0];
    }

    private void OnInputEndEdited(string value)
    {
        inviteNumberSureBtn.enabled = true;
        inviteNumberSureBtn.transform.GetComponent<Image>().sprite = inviteNumberSureBtnSprite[1];
        inputValue = value;
    }

    /// <summary>
    /// Sends the stored inputValue as share_id. Before any edit has ended, inputValue has not been
    /// set.
    /// </summary>
    private void OnClickInviteNumberSureBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-邀请-填写邀请码", "");
        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("uid", Singleton<ApplicationData>.Instance.UID);
        datas.Add("share_id", inputValue);
        // share/check runs first. Only on its success does share/code run with the same uid and
        // share_id, and only after that does Init refresh the main view.
        APIRequest.Create("").Send(HTTPMethods.Get, "share/check", datas, (request, isSuccess, response) =>
        {
            if (isSuccess)
            {
                JSONNode result = JSON.Parse(response);
                JSONNode data = result["data"];
                // The server's message is shown first; the code panel is then swapped for the
                // master panel, filled from the check reply.
                MonoSingleton<DialogPanel>.Instance.showDialog(result["message"]);
                shifuAvatarUrl = data["avatar"];
                shifuName = data["nickname"];
                inviteNumberPanel.SetActive(false);
                shifuPanel.SetActive(true);
                Singleton<ImageLoader>.Instance.LoadImage(shifuAvatarUrl, shifuImage);
                shifuNametext.text = shifuName;
                shifuSureBtn.transform.GetComponent<Image>().sprite = shifuSureBtnSprite[0];
                APIRequest.Create("").Send(HTTPMethods.Get, "share/code", datas, (request1, isSuccess1, response1) =>
                {
                    if (isSuccess1)
                    {
                        Init();
                    }
                    else
                    {
                        Debug.LogError("APIRquest Error");
                    }
                });
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    /// <summary>
    /// Both the confirm button and the close button of the master panel are wired here; each passes
    /// "15" to showInsertVideoDot.
    /// </summary>
    private void OnClickCloseShifuPanel()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        shifuPanel.SetActive(false);
        UtilsTools.showInsertVideoDot("15");
    }

    /// <summary>
    /// index is the page to fetch. curText shows it at once, before the reply arrives.
    /// </summary>
    private void OnClickRecordBtn(int index)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-邀请-收益记录", "");
        shouyiPanel.SetActive(true);
        curText.text = index.ToString();
        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("uid", Singleton<ApplicationData>.Instance.UID);
        datas.Add("page", index.ToString());
        APIRequest.Create("").Send(HTTPMethods.Get, "share/count", datas, (request, isSuccess, response) =>
        {
            if (isSuccess)
            {
                JSONNode result = JSON.Parse(response);
                JSONNode data = result["data"];
                // The server's prev and next flags enable or disable the two page buttons, and a
                // disabled button is dimmed to half alpha.
                if (data["prev"])
                {
                    lateBtn.transform.GetComponent<Text>().color = canClickColor;
                    lateBtn.enabled = true;
                }
                else
                {
                    lateBtn.transform.GetComponent<Text>().color = unClickColor;
                    lateBtn.enabled = false;
                }
                if (data["next"])
                {
                    nextBtn.transform.GetComponent<Text>().color = canClickColor;
                    nextBtn.enabled = true;
                }
                else
                {
                    nextBtn.transform.GetComponent<Text>().color = unClickColor;
                    nextBtn.enabled = false;
                }
                // All seven rows are blanked first so that a shorter page leaves no entries from
                // the page before. A page must return at most as many rows as shouyiContentTrans
                // has.
                for (int i = 0; i < 7; i++)
                {
                    shouyiContentTrans[i].GetChild(0).GetComponent<Text>().text = null;
                    shouyiContentTrans[i].GetChild(1).GetComponent<Text>().text = null;
                    shouyiContentTrans[i].GetChild(2).GetComponent<Text>().text = null;
                    shouyiContentTrans[i].GetChild(3).GetComponent<Text>().text = null;
                }
                for (int i = 0; i < data["list"].Count; i++)
                {
                    shouyiContentTrans[i].GetChild(0).GetComponent<Text>().text = data["list"][i]["time"];
                    shouyiContentTrans[i].GetChild(1).GetComponent<Text>().text = data["list"][i]["child"];
                    shouyiContentTrans[i].GetChild(2).GetComponent<Text>().text = data["list"][i]["cchild"];
                    shouyiContentTrans[i].GetChild(3).GetComponent<Text>().text = data["list"][i]["count"];
                }
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    private void OnClickCloseRecord()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        shouyiPanel.SetActive(false);
        UtilsTools.showInsertVideoDot("17");
    }

    /// <summary>
    /// Opens the withdrawal record list and rebuilds it from tuixy/order, filtered with type "4".
    /// </summary>
    private void OnClickTixianRecordBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        tixianRecordPanel.SetActive(true);
        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("uid", Singleton<ApplicationData>.Instance.UID);
        datas.Add("type", "4");
        APIRequest.Create("").Send(HTTPMethods.Get, "tuixy/order", datas, (request, isSuccess, response) =>
        {
            if (isSuccess)
            {
                JSONNode result = JSON.Parse(response);
                JSONNode data = result["data"];
                // An empty reply shows the placeholder and hides the Scroll View, which sits two
                // parents above Content. It returns before the old rows are touched.
                if (data.Count == 0)
                {
                    tixianRecordNull.SetActive(true);
                    tixianRecordContentTrans.parent.parent.gameObject.SetActive(false);
                    return;
                }
                else
                {
                    if (tixianRecordContentTrans.childCount > 0)
                    {
                        // Destroy takes effect at the end of the frame, so childCount does not
                        // shrink during this loop and indexing by j reaches each old row.
                        for (int j = 0; j < tixianRecordContentTrans.childCount; j++)
                        {
                            Destroy(tixianRecordContentTrans.GetChild(j).gameObject);
                        }
                    }
                    tixianRecordNull.SetActive(false);
                    tixianRecordContentTrans.parent.parent.gameObject.SetActive(true);
                    for (int i = 0; i < data.Count; i++)
                    {
                        GameObject item = Instantiate(tixianRecordItem, tixianRecordContentTrans);
                        // tx_price is used twice: once in the title line and once as the amount
                        // column.
                        item.transform.GetChild(0).GetComponent<Text>().text = data[i]["tx_price"] + "元提现";
                        item.transform.GetChild(1).GetComponent<Text>().text = data[i]["created_at"];
                        item.transform.GetChild(2).GetComponent<Text>().text = data[i]["tx_price"] + "元";
                        // State "1" shows as under review, "2" as success in green, and "3" or "4"
                        // as failure in red; any other value keeps the prefab's text.
                        switch ((string)data[i]["state"])
                        {
                            case "1":
                                item.transform.GetChild(3).GetComponent<Text>().text = "审核中";
                                break;
                            case "2":
                                item.transform.GetChild(3).GetComponent<Text>().text = "<color=#00AD23>提现成功</color>";
                                break;
                            case "3":
                            case "4":
                                item.transform.GetChild(3).GetComponent<Text>().text = "<color=#FF4E63>提现失败</color>";
                                break;
                        }
                    }
                }

            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }
    private void OnClickCloseTixianRecord()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        tixianRecordPanel.SetActive(false);
        UtilsTools.showInsertVideoDot("18");
    }

    private void OnClickLateRecord(int index)
    {
        // Pages start at 1. The late button moves to the page before and the next button to the
        // page after, and each reloads through OnClickRecordBtn, which also updates curText.
        curtextIndex--;
        OnClickRecordBtn(curtextIndex);
    }

    /// <summary>
    /// Works like the late button in the other direction; for example, from page 2 it requests page
    /// 3.
    /// </summary>
    private void OnClickNextRecord(int index)
    {
        curtextIndex++;
        OnClickRecordBtn(curtextIndex);
    }

    private void OnClickRuleBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-邀请-规则说明", "");
        rulePanel.SetActive(true);
    }

    private void OnClickCloseRule()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        rulePanel.SetActive(false);
        UtilsTools.showInsertVideoDot("16");
    }

    /// <summary>
    /// Sends the ids from the last share/info reply. There is no branch for a failed reply, so
    /// nothing is shown or logged then.
    /// </summary>
    private void OnClickGetBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-邀请-一键领取", "");
        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("uid", Singleton<ApplicationData>.Instance.UID);
        datas.Add("ids", ids);
        APIRequest.Create("").Send(HTTPMethods.Get, "share/page_draw", datas, (request, isSuccess, response) =>
        {
            if (isSuccess)
            {
                JSONNode result = JSON.Parse(response);
                JSONNode data = result["data"];
                MonoSingleton<DialogPanel>.Instance.showDialog(result["message"]);
                Init();
            }
        });
    }
    /// <summary>
    /// Claims one member's pending amount. id is the uid captured when Init built that member's
    /// button; a success shows the server message and redraws through Init.
    /// </summary>
    private void OnClickSingleGetBtn(string id)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click1");
        UtilsTools.SetDot("点击-邀请-贡献气泡", "");
        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("uid", Singleton<ApplicationData>.Instance.UID);
        datas.Add("to_uid", id);
        APIRequest.Create("").Send(HTTPMethods.Get, "share/one_draw", datas, (request, isSuccess, response) =>
        {
            if (isSuccess)
            {
                JSONNode result = JSON.Parse(response);
                JSONNode data = result["data"];
                MonoSingleton<DialogPanel>.Instance.showDialog(result["message"]);
                Init();
            }
        });
    }
    /// <summary>
    /// Fetches a share link, title, description and image from tuixy/url and passes them to
    /// NativeHelper.OnWechatShare.
    /// </summary>
    public void OnClickInviteBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-邀请-邀请好友", "");
        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("uid", Singleton<ApplicationData>.Instance.UID);
        datas.Add("from", "0");
        datas.Add("qd", "1");
        APIRequest.Create("").Send(HTTPMethods.Get, "tuixy/url", datas, (request, isSuccess, response) =>
        {
            if (isSuccess)
            {
                JSONNode data = JSON.Parse(response)["data"];
                NativeHelper.OnWechatShare(data["url"], data["share_title"], data["share_desc"], data["share_img"]);
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    /// <summary>
    /// Shows the team list panel and switches it to the tab named by type.
    /// </summary>
    private void OnClickTeam(string type = "1")
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        inviteRecordPanel.SetActive(true);

        // Clicking the active tab again only reopens the panel; its rows stay as they are and no
        // request is sent.
        if (type == lasttype)
        {
            return;
        }

        // Example: going from lasttype "3" to type "1", tab 0 turns selectColor and bold, and tab
        // 2 returns to normalColor and normal weight.
        inviteRecordBtn[int.Parse(type) - 1].transform.GetComponent<Text>().color = selectColor;
        inviteRecordBtn[int.Parse(type) - 1].transform.GetComponent<Text>().fontStyle = FontStyle.Bold;

        inviteRecordBtn[int.Parse(lasttype) - 1].transform.GetComponent<Text>().color = normalColor;
        inviteRecordBtn[int.Parse(lasttype) - 1].transform.GetComponent<Text>().fontStyle = FontStyle.Normal;

        // Old rows are cleared before the request, so the list stays empty until the reply
        // arrives, and stays empty if the reply fails.
        for (int j = 0; j < inviteRecordTrans.childCount; j++)
        {
            Destroy(inviteRecordTrans.GetChild(j).gameObject);
        }

        // The underline slides to the chosen tab's local x over 0.2 seconds while the request
        // runs.
        inviteRecordLine.DOLocalMoveX(inviteRecordBtn[int.Parse(type) - 1].transform.localPosition.x, 0.2f);
        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("uid", Singleton<ApplicationData>.Instance.UID);
        datas.Add("type", type);
        APIRequest.Create("").Send(HTTPMethods.Get, "share/share_list", datas, (request, isSuccess, response) =>
        {
            if (isSuccess)
            {
                JSONNode result = JSON.Parse(response);
                JSONNode data = result["data"];
                if (data.Count != 0)
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        // Each row's children are, in order, avatar Image, nickname, time and
                        // status description.
                        GameObject item = Instantiate(inviteRecordItem, inviteRecordTrans);
                        Image headImg = item.transform.GetChild(0).GetComponent<Image>();
                        Text accountName = item.transform.GetChild(1).GetComponent<Text>();
                        Text time = item.transform.GetChild(2).GetComponent<Text>();
                        Text status = item.transform.GetChild(3).GetComponent<Text>();

                        Singleton<ImageLoader>.Instance.LoadImage(data[i]["avatar"], headImg);
                        accountName.text = data[i]["nickname"];
                        time.text = data[i]["time"];
                        status.text = data[i]["desc"];
                    }
                }
                // lasttype changes only on success. After a failed request the same tab is not
                // treated as loaded, and clicking it again repeats the request.
                lasttype = type;
            }
        });
    }
    private void OnClickCloseInviteRecordPanel()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        inviteRecordPanel.SetActive(false);
        UtilsTools.showInsertVideoDot("19");
    }
    private void OnClickTixianBtn()
    {
        UtilsTools.SetDot("点击-邀请-立即提现", "");
        // Withdrawal is passed to mainPanel with "17" as given; this handler plays no click sound
        // of its own.
        mainPanel.Instance.OnClickTixianBtn("17");
    }
    private void OnClickTudiBaishiBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-邀请-拜师收益气泡", "");
        Dictionary<string, string> datas = new Dictionary<string, string>();
        datas.Add("uid", Singleton<ApplicationData>.Instance.UID);
        // share/gx_draw claims the amount shown on tudiBaishiBtn. Init then shows or hides that
        // button according to the new td_money.
        APIRequest.Create("").Send(HTTPMethods.Get, "share/gx_draw", datas, (request, isSuccess, response) =>
        {
            if (isSuccess)
            {
                JSONNode result = JSON.Parse(response);
                JSONNode data = result["data"];
                MonoSingleton<DialogPanel>.Instance.showDialog(result["message"]);
                Init();
            }
        });
    }

    private void OnClickTusunBaishiBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
    }
}
