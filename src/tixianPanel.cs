/*
 * Drives the cash-withdrawal panel. Init fetches tuixy/info for the current uid and writes
 * amounts, ids and claim state into three fixed sets of toggle rows. It then picks a starting
 * toggle and rebinds the bottom withdraw button so it passes the chosen id to mainPanel. Choosing
 * a toggle runs OnVauleChange, which stores that id and, for rows whose name holds a target and a
 * current value, shows a tip, a progress bar and the shengji button. Init reruns whenever
 * refreshTixianInfo is sent, and a record sub-panel lists past withdrawals from tuixy/order.
 */
using System.Collections.Generic;
using BestHTTP;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
public class tixianPanel : MonoBehaviour
{
    //单例
    public static tixianPanel Instance;

    /// <summary>
    /// Eight rows: index 0 is filled from data.new[0] and indices 1 to 7 from data.hy[0..6]. Each
    /// row carries a Toggle. Child 1 shows the amount, and child 2's object name holds the
    /// withdrawal id while its child 0 is the button label. Child 0's child 0 is hidden once the
    /// row is claimed.
    /// </summary>
    public Transform[] Trans1;
    /// <summary>
    /// Five rows filled from data.dk with the same layout as Trans1; Init renames each one to
    /// kill_curr so OnVauleChange can show check-in progress.
    /// </summary>
    public Transform[] Trans2;
    public Transform[] Trans3;

    /// <summary>
    /// Indexed by OnVauleChange: 0 when the row's parent is named "1", 1 for any other parent, and
    /// 2 once the current value reaches the target.
    /// </summary>
    public Sprite[] btnSprite;
    public Sprite finishSprite;

    private Button closeBtn;
    private Button recordBtn;
    private Button recordCloseBtn;
    private Text countText;
    private Text quanText;
    private Text tipsText;
    private Image slider;
    private Text slidertext;
    private Button shengjiBtn;
    private Button tixianBtn;

    private GameObject recordPanel;
    private Transform recordTrans;
    private GameObject recordNull;
    private GameObject recordItem;

    /// <summary>
    /// Rebuilt on each successful Init from the rows whose toggles are still active and enabled, in
    /// Trans1, Trans2, Trans3 order; only element 0 is used, as the default choice.
    /// </summary>
    private List<Toggle> toggles = new List<Toggle>();
    /// <summary>
    /// Sent when the withdraw button is clicked and read at click time, so the latest toggle change
    /// or Init selection is what goes out.
    /// </summary>
    private string tixianID;//提现ID
    private float curLv;
    private float needLv;
    /// <summary>
    /// Not assigned in this class; when true, Init uses id instead of picking the first claimable
    /// row, and Init does not reset it.
    /// </summary>
    public bool isSelected;//判断是否选中过商品
    public string id;//在其他界面传进来的

    void Awake()
    {
        Instance = this;

        //注册刷新界面事件
        EventManager.Instance.Register("refreshTixianInfo", Init);

        closeBtn = transform.Find("Scroll View/Viewport/Content/close").GetComponent<Button>();
        recordBtn = transform.Find("Scroll View/Viewport/Content/record").GetComponent<Button>();
        shengjiBtn = transform.Find("Scroll View/Viewport/Content/main/shengji").GetComponent<Button>();
        tixianBtn = transform.Find("Scroll View/bottom/tixian").GetComponent<Button>();

        countText = transform.Find("Scroll View/Viewport/Content/top/count").GetComponent<Text>();
        quanText = transform.Find("Scroll View/Viewport/Content/top/Image/count").GetComponent<Text>();

        tipsText = transform.Find("Scroll View/Viewport/Content/main/tips").GetComponent<Text>();
        slidertext = transform.Find("Scroll View/Viewport/Content/main/slider/Text").GetComponent<Text>();
        slider = transform.Find("Scroll View/Viewport/Content/main/slider/slider").GetComponent<Image>();

        recordCloseBtn = transform.Find("record/close").GetComponent<Button>();
        recordPanel = transform.Find("record").gameObject;
        recordTrans = transform.Find("record/Scroll View/Viewport/Content");
        recordNull = transform.Find("record/null").gameObject;

        recordItem = Resources.Load<GameObject>("Prefabs/Items/recordItem");

        closeBtn.onClick.AddListener(OnClickCloseBtn);
        recordBtn.onClick.AddListener(OnClickRecordBtn);
        shengjiBtn.onClick.AddListener(OnClickShengjiBtn);
        recordCloseBtn.onClick.AddListener(OnClickRecordCloseBtn);

        // The counts 8, 5 and 5 are fixed, so the arrays set in the inspector must hold at least
        // that many rows or Awake throws.
        for (int i = 0; i < 8; i++)
        {
            Toggle tog = Trans1[i].GetComponent<Toggle>();
            // tog is declared inside the loop body, so each lambda captures its own toggle, whose
            // name and child 2 OnVauleChange reads.
            tog.onValueChanged.AddListener((bool isOn) => { OnVauleChange(tog, isOn); });
        }

        for (int i = 0; i < 5; i++)
        {
            Toggle tog = Trans2[i].GetComponent<Toggle>();
            tog.onValueChanged.AddListener((bool isOn) => { OnVauleChange(tog, isOn); });
        }

        for (int i = 0; i < 5; i++)
        {
            Toggle tog = Trans3[i].GetComponent<Toggle>();
            tog.onValueChanged.AddListener((bool isOn) => { OnVauleChange(tog, isOn); });
        }
    }

    void OnDestroy()
    {
        EventManager.Instance.UnRegister("refreshTixianInfo", Init);
    }

    /// <summary>
    /// The parameters are ignored. All UI changes happen inside the response callback, so nothing
    /// updates until tuixy/info answers, and the UI is left as it was on failure.
    /// </summary>
    public void Init(params object[] para)
    {
        UtilsTools.SetDot("曝光-提现-", "");

        toggles.Clear();

        Dictionary<string, string> mapDate = new Dictionary<string, string>();
        mapDate.Add("uid", Singleton<ApplicationData>.Instance.UID);

        APIRequest.Create("").Send(HTTPMethods.Get, "tuixy/info", mapDate, (APIRequest apiRequest, bool isSuccess, string responseText) =>
        {
            if (isSuccess)
            {
                // Rows are read by position, so the response must contain new[0], seven hy
                // entries, and five entries each in dk and df.
                JSONNode jsonData = JSON.Parse(responseText)["data"];
                this.countText.text = (string)jsonData["cash"] + "<size=32>元</size>";
                this.quanText.text = (string)jsonData["quan"];

                // The id is kept as the object name of child 2, where OnVauleChange and the
                // default selection read it back.
                Trans1[0].GetChild(2).name = (string)jsonData["new"][0]["id"];
                Trans1[0].GetChild(1).GetComponent<Text>().text = (string)jsonData["new"][0]["money"] + "元";
                // is_today false marks the row as claimed: its marker is hidden, its label is
                // replaced, its toggle is disabled so it can't be chosen, and the finish sprite is
                // shown.
                if (!(bool)jsonData["new"][0]["is_today"])
                {
                    Trans1[0].GetChild(0).GetChild(0).gameObject.SetActive(false);
                    Trans1[0].GetChild(2).GetChild(0).GetComponent<Text>().text = "已领取";
                    Trans1[0].GetComponent<Toggle>().enabled = false;
                    Trans1[0].GetChild(2).GetComponent<Image>().sprite = finishSprite;
                }

                for (int i = 0; i < 7; i++)
                {
                    Trans1[i + 1].GetChild(1).GetComponent<Text>().text = (string)jsonData["hy"][i]["money"] + "元";
                    Trans1[i + 1].GetChild(2).name = (string)jsonData["hy"][i]["id"];
                    // The row name becomes kill_curr, for example 5_3, which OnVauleChange splits
                    // into target 5 and current 3; claimable hy and dk rows also label their
                    // button with that target.
                    Trans1[i + 1].name = (string)jsonData["hy"][i]["kill"] + "_" + (string)jsonData["hy"][i]["curr"];
                    if (!(bool)jsonData["hy"][i]["is_today"])
                    {
                        Trans1[i + 1].GetChild(0).GetChild(0).gameObject.SetActive(false);
                        Trans1[i + 1].GetChild(2).GetChild(0).GetComponent<Text>().text = "已领取";
                        Trans1[i + 1].GetComponent<Toggle>().enabled = false;
                        Trans1[i + 1].GetChild(2).GetComponent<Image>().sprite = finishSprite;
                    }
                    else
                    {
                        Trans1[i + 1].GetChild(2).GetChild(0).GetComponent<Text>().text = (string)jsonData["hy"][i]["kill"] + "级花园";
                    }
                }

                for (int i = 0; i < 5; i++)
                {
                    Trans2[i].GetChild(1).GetComponent<Text>().text = (string)jsonData["dk"][i]["money"] + "元";
                    Trans2[i].GetChild(2).name = (string)jsonData["dk"][i]["id"];
                    Trans2[i].name = (string)jsonData["dk"][i]["kill"] + "_" + (string)jsonData["dk"][i]["curr"];
                    if (!(bool)jsonData["dk"][i]["is_today"])
                    {
                        Trans2[i].GetChild(0).GetChild(0).gameObject.SetActive(false);
                        Trans2[i].GetChild(2).GetChild(0).GetComponent<Text>().text = "已领取";
                        Trans2[i].GetComponent<Toggle>().enabled = false;
                        Trans2[i].GetChild(2).GetComponent<Image>().sprite = finishSprite;
                    }
                    else
                    {
                        Trans2[i].GetChild(2).GetChild(0).GetComponent<Text>().text = "打卡" + (string)jsonData["dk"][i]["kill"] + "天";
                    }
                }

                // df rows get no kill_curr name and no label change while they are still
                // claimable.
                for (int i = 0; i < 5; i++)
                {
                    Trans3[i].GetChild(1).GetComponent<Text>().text = (string)jsonData["df"][i]["money"] + "元";
                    Trans3[i].GetChild(2).name = (string)jsonData["df"][i]["id"];
                    if (!(bool)jsonData["df"][i]["is_today"])
                    {
                        Trans3[i].GetChild(0).GetChild(0).gameObject.SetActive(false);
                        Trans3[i].GetChild(2).GetChild(0).GetComponent<Text>().text = "已领取";
                        Trans3[i].GetComponent<Toggle>().enabled = false;
                        Trans3[i].GetChild(2).GetComponent<Image>().sprite = finishSprite;
                    }
                }

                // Collects only toggles still enabled, so claimed options cannot be auto-selected.
                // If every option is claimed, or the panel is hidden, none is selected.
                for (int i = 0; i < 8; i++)
                {
                    if (Trans1[i].GetComponent<Toggle>().isActiveAndEnabled)
                    {
                        toggles.Add(Trans1[i].GetComponent<Toggle>());
                    }
                }

                for (int i = 0; i < 5; i++)
                {
                    if (Trans2[i].GetComponent<Toggle>().isActiveAndEnabled)
                    {
                        toggles.Add(Trans2[i].GetComponent<Toggle>());
                    }
                }

                for (int i = 0; i < 5; i++)
                {
                    if (Trans3[i].GetComponent<Toggle>().isActiveAndEnabled)
                    {
                        toggles.Add(Trans3[i].GetComponent<Toggle>());
                    }
                }

                print(isSelected);
                // With no prior selection, the first claimable row becomes the default. tixianID
                // is assigned directly because setting isOn raises onValueChanged only when the
                // value changes, so a toggle that is already on would not update it. If nothing is
                // claimable, tixianID keeps its previous value.
                if (!isSelected && toggles.Count > 0)
                {
                    tixianID = toggles[0].transform.GetChild(2).name;
                    toggles[0].GetComponent<Toggle>().isOn = true;
                }
                else if (isSelected)
                {
                    // The supplied id becomes tixianID even if no row matches it; only Trans2 rows
                    // are searched, and the first match is switched on.
                    tixianID = id;
                    for (int i = 0; i < 5; i++)
                    {
                        if(Trans2[i].transform.GetChild(2).name.Equals(id))
                        {
                            Trans2[i].GetComponent<Toggle>().isOn = true;
                            break;
                        }
                    }
                }

                // Removing the old listeners first keeps repeated Init calls from stacking
                // handlers that would each call OnClickTixianBtn.
                tixianBtn.onClick.RemoveAllListeners();
                tixianBtn.onClick.AddListener(() =>
                {
                    UtilsTools.SetDot("曝光-提现-立即提现", tixianID);
                    mainPanel.Instance.OnClickTixianBtn(tixianID);
                });
            }
        });
    }

    /// <summary>
    /// ison is not read, so tixianID takes the id of whichever toggle raised the event. Names
    /// containing an underscore drive the tip, the progress bar and the shengji button; any other
    /// name hides all three.
    /// </summary>
    private void OnVauleChange(Toggle tog, bool ison)
    {
        tixianID = tog.transform.GetChild(2).name;
        if (tog.name.Contains("_"))
        {
            string[] level = tog.name.Split('_');
            float neededLevel = float.Parse(level[0]);
            int currLevel = int.Parse(level[1]);
            if (tog.transform.parent.name == "1")
            {
                tipsText.text = "~" + "花园达到" + neededLevel + "级即可提现" + "~";
                shengjiBtn.transform.GetComponent<Image>().sprite = btnSprite[0];
            }
            else
            {
                tipsText.text = "~" + "打卡" + neededLevel + "天即可提现" + "~";
                shengjiBtn.transform.GetComponent<Image>().sprite = btnSprite[1];
            }
            // Re-enabled on every change so a button disabled for a completed row works again when
            // a different row is chosen.
            shengjiBtn.enabled = true;

            // Example: the name 5_6 gives target 5 and current 6, so the button switches to
            // btnSprite[2] and stops responding to clicks.
            if (currLevel >= neededLevel)
            {
                shengjiBtn.transform.GetComponent<Image>().sprite = btnSprite[2];
                shengjiBtn.enabled = false;
            }

            // neededLevel is a float, so this is real division: with 3_5, fillAmount is 0.6 rather
            // than integer zero, and the text reads 3/5.
            slider.fillAmount = currLevel / neededLevel;
            slidertext.text = currLevel + "/" + neededLevel;

            tipsText.gameObject.SetActive(true);
            slider.transform.parent.gameObject.SetActive(true);
            shengjiBtn.gameObject.SetActive(true);
        }
        else
        {
            tipsText.gameObject.SetActive(false);
            slider.transform.parent.gameObject.SetActive(false);
            shengjiBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sends the refresh events before hiding. While hasFinishGuide is not 5, it reopens the guide
    /// with child 3 hidden and child 4 shown, targets guideList[4], and runs Guide.Init after 0.1
    /// seconds.
    /// </summary>
    private void OnClickCloseBtn()
    {
        AudioManager.Instance.PlayEffectAudio("click");

        EventManager.Instance.Send("refreshUserInfo");
        EventManager.Instance.Send("refreshdakaInfo");
        EventManager.Instance.Send("refreshTaskList");
        gameObject.SetActive(false);

        if (Singleton<ApplicationData>.Instance.hasFinishGuide != 5)
        {
            mainPanel.Instance.guidePanel.SetActive(true);
            mainPanel.Instance.guidePanel.transform.GetChild(3).gameObject.SetActive(false);
            mainPanel.Instance.guidePanel.transform.GetChild(4).gameObject.SetActive(true);
            mainPanel.Instance.guidePanel.GetComponent<Guide>().target = mainPanel.Instance.guideList[4];
            mainPanel.Instance.guidePanel.GetComponent<Guide>().Invoke("Init", 0.1f);
        }
    }

    private void OnClickRecordBtn()
    {
        AudioManager.Instance.PlayEffectAudio("click");
        recordPanel.SetActive(true);

        Dictionary<string, string> mapDate = new Dictionary<string, string>();
        mapDate.Add("uid", Singleton<ApplicationData>.Instance.UID);
        mapDate.Add("type", "1");

        APIRequest.Create("").Send(HTTPMethods.Get, "tuixy/order", mapDate, (APIRequest apiRequest, bool isSuccess, string responseText) =>
        {
            if (isSuccess)
            {
                JSONNode jsonData = JSON.Parse(responseText)["data"];
                // An empty list shows the placeholder, hides the scroll view two levels above the
                // content and returns; earlier rows are not cleared, only hidden.
                if (jsonData.Count == 0)
                {
                    recordNull.SetActive(true);
                    recordTrans.parent.parent.gameObject.SetActive(false);
                    return;
                }

                if (recordTrans.childCount > 0)
                {
                    // Destroy defers removal to the end of the frame, so childCount stays the same
                    // during the loop and every index stays valid.
                    for (int i = 0; i < recordTrans.childCount; i++)
                    {
                        Destroy(recordTrans.GetChild(i).gameObject);
                    }
                }

                recordNull.SetActive(false);
                recordTrans.parent.parent.gameObject.SetActive(true);

                for (int i = 0; i < jsonData.Count; i++)
                {
                    GameObject go = Instantiate(recordItem, recordTrans);
                    go.transform.GetChild(1).GetComponent<Text>().text = (string)jsonData[i]["created_at"];
                    go.transform.GetChild(2).GetComponent<Text>().text = (string)jsonData[i]["tx_price"] + "元";
                    // State 1 means pending review, 2 succeeded (green), and 3 or 4 failed (red);
                    // any other value leaves the prefab's default text.
                    switch ((string)jsonData[i]["state"])
                    {
                        case "1":
                            go.transform.GetChild(3).GetComponent<Text>().text = "审核中";
                            break;

                        case "2":
                            go.transform.GetChild(3).GetComponent<Text>().text = "<color=#00AD23>提现成功</color>";
                            break;

                        case "3":
                        case "4":
                            go.transform.GetChild(3).GetComponent<Text>().text = "<color=#FF4E63>提现失败</color>";
                            break;
                    }
                }
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    private void OnClickRecordCloseBtn()
    {
        AudioManager.Instance.PlayEffectAudio("click");
        recordPanel.SetActive(false);
    }

    /// <summary>
    /// Runs the same steps as OnClickCloseBtn: refresh events, hide, and resume the guide while
    /// hasFinishGuide is not 5.
    /// </summary>
    private void OnClickShengjiBtn()
    {
        AudioManager.Instance.PlayEffectAudio("click");

        EventManager.Instance.Send("refreshUserInfo");
        EventManager.Instance.Send("refreshdakaInfo");
        EventManager.Instance.Send("refreshTaskList");
        gameObject.SetActive(false);

        if (Singleton<ApplicationData>.Instance.hasFinishGuide != 5)
        {
            mainPanel.Instance.guidePanel.SetActive(true);
            mainPanel.Instance.guidePanel.transform.GetChild(3).gameObject.SetActive(false);
            mainPanel.Instance.guidePanel.transform.GetChild(4).gameObject.SetActive(true);
            mainPanel.Instance.guidePanel.GetComponent<Guide>().target = mainPanel.Instance.guideList[4];
            mainPanel.Instance.guidePanel.GetComponent<Guide>().Invoke("Init", 0.1f);
        }
    }

}
