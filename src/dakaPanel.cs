/*
 * Shows daily check-in progress and withdrawal milestones. Init, run on enable and on the
 * refreshdakaInfo event, fetches tuixy/daka_info, fills today's progress and rule text from count,
 * curr and curr_day, and rebuilds one dakaItem per list entry marked in progress, locked,
 * withdrawable or done. Item clicks go to OnClickItem, award clicks to OnClickTiXianBtn, which
 * opens tixianPanel for that milestone id; the check-in button opens reduceAllTimePanel.
 */
using BestHTTP;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class dakaPanel : MonoBehaviour
{
    /// <summary>
    /// statusSprite needs indexes 0 (locked), 1 (in progress or withdrawable) and 2 (done);
    /// awardSprite needs 0 (unreached) and 1 (reached).
    /// </summary>
    public Sprite[] statusSprite;
    public Sprite[] awardSprite;
    private Button closeBtn;
    private Button ruleBtn;
    private Text dakaCountText;
    private Text desText;
    private Image slider;
    private Text sliderText;
    private Button dakaBtn;

    private Transform contentTrans;
    private GameObject dakaItemObj;

    private GameObject rulePanel;
    private Button ruleCloseBtn;
    private Text ruleText;

    /// <summary>
    /// Unity runs the first OnEnable before Start, but that Init only touches these fields inside
    /// its response callback.
    /// </summary>
    void Start()
    {
        // Registered in Start and removed only in OnDestroy, so the event refreshes this panel
        // even while it is hidden.
        MonoSingleton<EventManager>.Instance.Register("refreshdakaInfo", Init);
        closeBtn = transform.Find("close").GetComponent<Button>();
        ruleBtn = transform.Find("rule").GetComponent<Button>();
        dakaCountText = transform.Find("top/day").GetComponent<Text>();
        desText = transform.Find("top/desc").GetComponent<Text>();
        slider = transform.Find("top/slider/Image").GetComponent<Image>();
        sliderText = transform.Find("top/slider/Text").GetComponent<Text>();
        dakaBtn = transform.Find("top/daka").GetComponent<Button>();

        ruleCloseBtn = transform.Find("rulePanel/bg/close").GetComponent<Button>();
        ruleText = transform.Find("rulePanel/bg/desc").GetComponent<Text>();
        rulePanel = transform.Find("rulePanel").gameObject;


        contentTrans = transform.Find("awardTrans/Scroll View/Viewport/Content");
        dakaItemObj = Resources.Load<GameObject>("Prefabs/Items/dakaItem");

        closeBtn.onClick.AddListener(OnClickCloseBtn);
        dakaBtn.onClick.AddListener(OnClickdakaBtn);
        ruleBtn.onClick.AddListener(OnClickRuleBtn);
        ruleCloseBtn.onClick.AddListener(OnClickRuleCloseBtn);
    }

    private void OnEnable()
    {
        UtilsTools.SetDot("曝光-打卡赚钱-", "");
        Init();
    }

    private void OnDestroy()
    {
        MonoSingleton<EventManager>.Instance.UnRegister("refreshdakaInfo", Init);
    }

    /// <summary>
    /// The params argument lets Init serve as an EventManager handler; its values are ignored.
    /// </summary>
    private void Init(params object[] para)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("uid", ApplicationData.Instance.UID);
        APIRequest.Create("").Send(HTTPMethods.Get, "tuixy/daka_info", data, (apiRequest, isSuccess, responseText) => {
            if (isSuccess)
            {
                JSONNode data = JSONNode.Parse(responseText)["data"];
                desText.text = "今日打卡进度（使用全局加速" + (string)data["count"] + "次即可打卡）";
                ruleText.text = "1. 每天使用" + (string)data["count"] + "次全体加速即可完成打卡\n2.打卡中断后，连续打卡天数归零，重新开始才能提现\n3.打卡天数可以累积，例如完成5日打卡并提现后，再打卡5天即可完成10日打卡\n4.打卡红包要按顺序依次解锁，某些完成5日打卡后才可以解锁10日打卡";
                dakaCountText.text = (string)data["curr_day"] + "<size=32>天</size>";
                // Today's ratio, e.g. curr 3 of count 5 fills 0.6 of the bar.
                slider.fillAmount = (float)data["curr"] / (float)data["count"].AsFloat;
                // Once curr reaches count the counter hides and the Button component is disabled
                // so it no longer reacts, labelled done.
                if ((int)data["curr"] < (int)data["count"])
                {
                    sliderText.gameObject.SetActive(true);
                    sliderText.text = (string)data["curr"] + "/" + (string)data["count"];
                    dakaBtn.enabled = true;
                    dakaBtn.transform.GetChild(0).GetComponent<Text>().text = "去打卡";
                }
                else
                {
                    sliderText.gameObject.SetActive(false);
                    dakaBtn.enabled = false;
                    dakaBtn.transform.GetChild(0).GetComponent<Text>().text = "已完成";
                }


                // Old items are cleared before rebuilding; Destroy waits until the frame ends, so
                // childCount stays fixed for this loop.
                if (contentTrans.childCount > 0)
                {
                    for (int i = 0; i < contentTrans.childCount; i++)
                    {
                        Destroy(contentTrans.GetChild(i).gameObject);
                    }
                }

                // Only the first unreached milestone in list order is shown in progress; later
                // unreached ones are locked. E.g. curr/kill 5/5, 5/10, 5/15 gives reached, in
                // progress, locked.
                bool onlyOnceUnlock = true;
                for (int i = 0; i < data["list"].Count; i++)
                {
                    var go = Instantiate(dakaItemObj, contentTrans);
                    var isUnlock = false;
                    var isFinish = false;
                    var isplaying = false;
                    // Days still needed, used only in the in-progress message: kill 10, curr 6
                    // gives 4.
                    int day = data["list"][i]["kill"] - data["list"][i]["curr"];
                    string id = data["list"][i]["id"];
                    if ((int)data["list"][i]["curr"] < (int)data["list"][i]["kill"])
                    {
                        if (onlyOnceUnlock)
                        {
                            onlyOnceUnlock = false;
                            isplaying = true;
                            go.transform.GetChild(0).GetComponent<Image>().sprite = statusSprite[1];
                            go.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "进行中";
                            go.transform.GetChild(3).GetComponent<Image>().sprite = awardSprite[0];
                        }
                        else
                        {
                            go.transform.GetChild(0).GetComponent<Image>().sprite = statusSprite[0];
                            go.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "未解锁";
                            go.transform.GetChild(3).GetComponent<Image>().sprite = awardSprite[0];
                        }
                    }
                    else
                    {
                        isUnlock = true;
                        // is_today false marks a reached milestone as already withdrawn, so it
                        // gets no withdraw listener.
                        if (!(bool)data["list"][i]["is_today"])
                        {
                            isFinish = true;
                            go.transform.GetChild(0).GetComponent<Image>().sprite = statusSprite[2];
                            go.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "已完成";
                            go.transform.GetChild(3).GetComponent<Image>().sprite = awardSprite[1];
                        }
                        else
                        {
                            go.transform.GetChild(0).GetComponent<Image>().sprite = statusSprite[1];
                            go.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "去提现";
                            go.transform.GetChild(3).GetComponent<Image>().sprite = awardSprite[1];
                            // Clears runtime listeners first so the award button keeps a single
                            // withdraw handler bound to this id.
                            go.transform.GetChild(3).GetComponent<Button>().onClick.RemoveAllListeners(); ;
                            go.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() => {
                                OnClickTiXianBtn(id);
                            });
                        }
                    }

                    go.transform.GetChild(1).GetComponent<Text>().text = "连续打卡" + (string)data["list"][i]["kill"] + "天";
                    // Same ratio per milestone, e.g. 6 of 10 fills 0.6.
                    go.transform.GetChild(2).GetChild(0).GetComponent<Image>().fillAmount = (float)data["list"][i]["curr"] / (float)data["list"][i]["kill"].AsFloat;
                    go.transform.GetChild(2).GetChild(1).GetComponent<Text>().text = (string)data["list"][i]["curr"] + "/" + (string)data["list"][i]["kill"];
                    go.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = (string)data["list"][i]["money"] + "元";
                    go.GetComponent<Button>().onClick.RemoveAllListeners();

                    // isUnlock, isplaying, isFinish, day and id are declared inside the loop body,
                    // so each item's lambda keeps its own values.
                    go.GetComponent<Button>().onClick.AddListener(() => {
                        OnClickItem(isUnlock, isplaying, isFinish, day, id);
                    });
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
        gameObject.SetActive(false);
    }

    private void OnClickRuleBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        rulePanel.SetActive(true);

        UtilsTools.SetDot("点击-打卡赚钱-打卡规则", "");
    }
    private void OnClickRuleCloseBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        rulePanel.SetActive(false);
    }
    /// <summary>
    /// Check-in progress counts uses of the global speed-up, so this opens that panel and hides
    /// this one.
    /// </summary>
    private void OnClickdakaBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-打卡赚钱-去打卡", "");
        transform.parent.Find("reduceAllTimePanel").gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// isSelected and id are set before Init so tixianPanel builds for this milestone.
    /// </summary>
    private void OnClickTiXianBtn(string id)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-打卡赚钱-领取红包", "");
        transform.parent.Find("tixianPanel").gameObject.SetActive(true);
        tixianPanel.Instance.isSelected = true;
        tixianPanel.Instance.id = id;
        tixianPanel.Instance.Init();
    }

    /// <summary>
    /// Reached and done says already withdrawn; reached and not done withdraws; unreached and in
    /// progress gives the remaining days; unreached and locked asks to finish the previous
    /// milestone first.
    /// </summary>
    private void OnClickItem(bool isUnlock, bool isPlaying, bool isFinish, int day, string id)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        if (isUnlock)
        {
            if (isFinish)
            {
                MonoSingleton<DialogPanel>.Instance.showDialog("已经提现过了哦~");
            }
            else
            {
                OnClickTiXianBtn(id);
            }
        }
        else
        {
            if (isPlaying)
            {
                MonoSingleton<DialogPanel>.Instance.showDialog("请再打卡" + day + "天可提现哦！");
            }
            else
            {
                MonoSingleton<DialogPanel>.Instance.showDialog("请先完成上一个红包打卡进度");
            }
        }
    }
}
