/*
 * Shows the ranking popup, which has a today tab and a yesterday tab. Start resolves child
 * objects, wires the buttons and loads yesterday's list once from huayuan/yesterday. Init fetches
 * huayuan/ranking on every enable and whenever refreshRankInfo fires; it updates the balance and
 * the player's own row and rebuilds today's list when the server asks. Both lists instantiate the
 * rankItem prefab, whose four children hold the rank badge, nickname, zs value and money. The tab
 * buttons switch which scroll view is visible, and Update spins a light image.
 */
using BestHTTP;
using DG.Tweening;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class rankPanel : MonoBehaviour
{
    /// <summary>
    /// Indexes 0 to 2 are badges for ranks 1 to 3; index 3 is the plain badge whose child text
    /// shows the number for any other rank.
    /// </summary>
    public Sprite[] rankSprite;
    /// <summary>
    /// Tab underline art: index 0 for the today tab, 1 for the yesterday tab.
    /// </summary>
    public Sprite[] lineSprite;
    public Button btn1;
    public Button btn2;
    private Image lineImage;
    private Button closeBtn;
    private Button ruleBtn;
    private Transform todayTrans;
    private Transform mineTrans;
    private Text countText;
    private Button tixianBtn;
    private Transform yestodayTrans;
    private Transform lightTrans1;
    /// <summary>
    /// Rotation axis; Rotate normalises it, so only its direction along negative z matters, not its
    /// length of 10.
    /// </summary>
    private Vector3 rorVec = new Vector3(0, 0, -10);
    private Button ruleCloseBtn;
    private GameObject ruleObj;
    /// <summary>
    /// Forces a full rebuild of today's list on the first ranking response, whatever is_flush says.
    /// </summary>
    private bool isFirst = true;

    private GameObject rankItemObj;

    /// <summary>
    /// Tab label colours: normal is RGB 164/105/87 and selected is 255/73/0, both opaque.
    /// </summary>
    private Color normalColor = new Color(164f / 255f, 105f / 255f, 87f / 255f, 1);
    private Color selectColor = new Color(255f / 255f, 73f / 255f, 0, 1);

    // Start is called before the first frame update
    void Start()
    {
        // Registered in Start and removed in OnDestroy rather than on enable and disable, so the
        // subscription lasts for the component's whole lifetime.
        MonoSingleton<EventManager>.Instance.Register("refreshRankInfo", Init);
        closeBtn = transform.Find("today/close").GetComponent<Button>();
        ruleBtn = transform.Find("today/rule").GetComponent<Button>();
        lineImage = transform.Find("today/rankTrans/line").GetComponent<Image>();
        todayTrans = transform.Find("today/rankTrans/Scroll View/Viewport/Content");
        mineTrans = transform.Find("today/rankTrans/mine");
        countText = transform.Find("today/tixianTrans/count").GetComponent<Text>();
        tixianBtn = transform.Find("today/tixianTrans/tixian").GetComponent<Button>();
        yestodayTrans = transform.Find("today/rankTrans/Scroll View1/Viewport/Content");
        ruleCloseBtn = transform.Find("rulePanel/rule/close").GetComponent<Button>();
        ruleObj = transform.Find("rulePanel").gameObject;
        lightTrans1 = transform.Find("today/light");
        // Loaded once and reused for every row in both lists.
        rankItemObj = Resources.Load<GameObject>("Prefabs/Items/rankItem");

        closeBtn.onClick.AddListener(OnClickCloseBtn);
        ruleBtn.onClick.AddListener(OnClickRuleBtn);
        ruleCloseBtn.onClick.AddListener(OnClickRuleCloseBtn);
        tixianBtn.onClick.AddListener(OnClickTixianBtn);

        // Yesterday's list is fetched only here, once per panel lifetime, so reopening the panel
        // does not refresh it.
        InitYesData();

        btn1.onClick.AddListener(OnClickBtn1);
        btn2.onClick.AddListener(OnClickBtn2);
    }

    private void Update()
    {
        // Spins at 100 degrees per second, scaled by frame time so the speed does not depend on
        // frame rate.
        lightTrans1.Rotate(rorVec, Time.deltaTime * 100f);
    }

    private void OnEnable()
    {
        UtilsTools.SetDot("曝光-排行榜-", "");
        Init();
    }

    private void OnClickBtn1()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        // todayTrans is the Content under Viewport under Scroll View, so parent.parent is the
        // whole scroll view being toggled.
        todayTrans.parent.parent.gameObject.SetActive(true);
        yestodayTrans.parent.parent.gameObject.SetActive(false);
        lineImage.sprite = lineSprite[0];
        btn1.transform.GetComponent<Text>().color = selectColor;
        btn1.transform.GetComponent<Text>().fontStyle = FontStyle.Bold;
        btn2.transform.GetComponent<Text>().color = normalColor;
        btn2.transform.GetComponent<Text>().fontStyle = FontStyle.Normal;
    }

    private void OnClickBtn2()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-排行榜-昨日榜单", "");
        todayTrans.parent.parent.gameObject.SetActive(false);
        yestodayTrans.parent.parent.gameObject.SetActive(true);
        lineImage.sprite = lineSprite[1];
        btn2.transform.GetComponent<Text>().color = selectColor;
        btn2.transform.GetComponent<Text>().fontStyle = FontStyle.Bold;
        btn1.transform.GetComponent<Text>().color = normalColor;
        btn1.transform.GetComponent<Text>().fontStyle = FontStyle.Normal;
    }

    private void OnDestroy()
    {
        MonoSingleton<EventManager>.Instance.UnRegister("refreshRankInfo", Init);
    }

    /// <summary>
    /// The params signature matches the event callback used in Start; the arguments are ignored.
    /// </summary>
    private void Init(params object[] para)
    {
        Dictionary<string, string> para1 = new Dictionary<string, string>();
        para1.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").Send(HTTPMethods.Get, "huayuan/ranking", para1, (APIRequest apiRequest, bool isSuccess, string responseText) => {
            if (isSuccess)
            {
                var product = JSON.Parse(responseText);
                var data = product["data"];
                countText.text = "当前余额 <size=60>" + data["money"] + "</size>元";

                // is_flush decides whether today's rows are rebuilt; when it is false, only the
                // balance and the player's own row change.
                bool isFlush = data["is_flush"];

                if (isFirst)
                {
                    isFlush = true;
                    isFirst = false;
                }

                if (isFlush)
                {
                    if (todayTrans.childCount > 0)
                    {
                        // Destroy is deferred to the end of the frame, so childCount stays
                        // constant in this loop and every old row is removed; rows instantiated
                        // below are untouched.
                        for (int i = 0; i < todayTrans.childCount; i++)
                        {
                            Destroy(todayTrans.GetChild(i).gameObject);
                        }
                    }

                    for (int i = 0; i < data["list"].Count; i++)
                    {
                        GameObject rankItem = Instantiate(rankItemObj, todayTrans);

                        // Ranks 1 to 3 get a badge sprite and hide the number; any other value,
                        // including one that parses to 0, uses rankSprite[3] and shows lv as text.
                        if (data["list"][i]["lv"].AsInt == 1)
                        {
                            rankItem.transform.GetChild(0).GetComponent<Image>().sprite = rankSprite[0];
                            rankItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                        }
                        else if (data["list"][i]["lv"].AsInt == 2)
                        {
                            rankItem.transform.GetChild(0).GetComponent<Image>().sprite = rankSprite[1];
                            rankItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                        }
                        else if (data["list"][i]["lv"].AsInt == 3)
                        {
                            rankItem.transform.GetChild(0).GetComponent<Image>().sprite = rankSprite[2];
                            rankItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                        }
                        else
                        {
                            rankItem.transform.GetChild(0).GetComponent<Image>().sprite = rankSprite[3];
                            rankItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                            rankItem.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = data["list"][i]["lv"];
                        }

                        rankItem.transform.GetChild(1).GetComponent<Text>().text = data["list"][i]["nickname"];
                        rankItem.transform.GetChild(2).GetComponent<Text>().text = data["list"][i]["zs"];
                        rankItem.transform.GetChild(3).GetComponent<Text>().text = data["list"][i]["money"] + "元"; ;
                    }
                }

                // Display is capped: lv 150 shows "100+", while lv 100 shows "100".
                if (data["curr"]["lv"].AsInt > 100)
                {
                    mineTrans.GetChild(0).GetComponent<Text>().text = "100+";
                }
                else
                {
                    mineTrans.GetChild(0).GetComponent<Text>().text = data["curr"]["lv"];
                }
                mineTrans.GetChild(1).GetComponent<Text>().text = data["curr"]["nickname"];
                mineTrans.GetChild(2).GetComponent<Text>().text = data["curr"]["zs"];
                mineTrans.GetChild(3).GetComponent<Text>().text = data["curr"]["money"] + "元"; ;
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        }, null);
    }

    private void InitYesData()
    {
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").Send(HTTPMethods.Get, "huayuan/yesterday", para, (APIRequest apiRequest, bool isSuccess, string responseText) => {
            if (isSuccess)
            {
                var product = JSON.Parse(responseText);
                var data = product["data"];
                // Rows are appended without a clearing step, which relies on this method running
                // once from Start.
                for (int i = 0; i < data["list"].Count; i++)
                {
                    GameObject rankItem = Instantiate(rankItemObj, yestodayTrans);

                    if (data["list"][i]["lv"].AsInt == 1)
                    {
                        rankItem.transform.GetChild(0).GetComponent<Image>().sprite = rankSprite[0];
                        rankItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                    }
                    else if (data["list"][i]["lv"].AsInt == 2)
                    {
                        rankItem.transform.GetChild(0).GetComponent<Image>().sprite = rankSprite[1];
                        rankItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                    }
                    else if (data["list"][i]["lv"].AsInt == 3)
                    {
                        rankItem.transform.GetChild(0).GetComponent<Image>().sprite = rankSprite[2];
                        rankItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                    }
                    else
                    {
                        rankItem.transform.GetChild(0).GetComponent<Image>().sprite = rankSprite[3];
                        rankItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                        rankItem.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = data["list"][i]["lv"];
                    }

                    rankItem.transform.GetChild(1).GetComponent<Text>().text = data["list"][i]["nickname"];
                    rankItem.transform.GetChild(2).GetComponent<Text>().text = data["list"][i]["zs"];
                    rankItem.transform.GetChild(3).GetComponent<Text>().text = data["list"][i]["money"] + "元"; 
                }
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        }, null);
    }

    private void OnClickCloseBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        gameObject.SetActive(false);
    }

    private void OnClickRuleBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-排行榜-奖励规则", "");
        // The rule overlay sits outside the today subtree, so it stays shown until its own close
        // button hides it.
        ruleObj.SetActive(true);
    }

    private void OnClickRuleCloseBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        ruleObj.SetActive(false);
    }

    private void OnClickTixianBtn()
    {
        // Hands the withdraw flow to mainPanel with the fixed argument "23", the same value logged
        // with the dot.
        mainPanel.Instance.OnClickTixianBtn("23");
        UtilsTools.SetDot("点击-排行榜-提现", "23");
    }
};
