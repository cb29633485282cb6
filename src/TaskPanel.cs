/*
 * Shows a daily task list built from the server's "task/info" reply, one row per task, with its
 * icon, title, progress, reward and an action button. Init is the single refresh path: it clears
 * the rows and rebuilds them from the reply. Init runs each time the panel is enabled, when the
 * "refreshTaskInfo" event fires, after a watched video is reported, and after a reward is claimed.
 * Each row's button gets one handler chosen by the task's status and, for unfinished tasks, its
 * type. That handler plays a video, starts a WeChat share, claims the reward or closes the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using DG.Tweening;

public class TaskPanel : MonoBehaviour
{
    /// <summary>
    /// Indexed by task status: 0 is not done, 1 is a reward waiting to be claimed, 2 is already
    /// claimed. It needs at least three entries.
    /// </summary>
    public Sprite[] btnSprite;
    /// <summary>
    /// Indexed by award_type minus one for every award type except 3. For example, award_type 2
    /// uses awardSprite[1].
    /// </summary>
    public Sprite[] awardSprite;

    private Button closeBtn;
    private Transform contentTrans;
    private GameObject taskItemObj;
    // Start is called before the first frame update
    private void Start()
    {
        // Ties the refresh event to Init for the panel's lifetime. OnShare raises this event after
        // a successful report, and OnDestroy removes the registration.
        MonoSingleton<EventManager>.Instance.Register("refreshTaskInfo", Init);
        contentTrans = transform.Find("bg/Scroll View/Viewport/Content");
        closeBtn = transform.Find("bg/close").GetComponent<Button>();
        // Loaded once here. Every Init instantiates its rows from this prefab.
        taskItemObj = (GameObject)Resources.Load("Prefabs/Items/taskItem");
        closeBtn.onClick.AddListener(OnClickCloseBtn);
    }

    private void OnEnable()
    {
        UtilsTools.SetDot("曝光-每日任务-");
        // Runs on every activation, so reopening the panel fetches the list again. On the first
        // activation Unity calls OnEnable before Start, so this first Init relies on its reply
        // arriving after Start has set contentTrans and taskItemObj.
        Init();
    }

    private void OnDestroy()
    {
        // Without this, the event manager would keep calling Init on a destroyed panel.
        MonoSingleton<EventManager>.Instance.UnRegister("refreshTaskInfo", Init);
    }

    /// <summary>
    /// 初始化信息
    /// </summary>
    private void Init(params object[] para)
    {
        // Sent as a GET request whose only parameter is the user's uid.
        var post_data = new Dictionary<string, string>();
        post_data.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "task/info", post_data, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                var json = JSON.Parse(responseText);
                // Expected to be an array with one element per task.
                var data = json["data"];
                // 清空content下所有的item
                if (contentTrans.childCount > 0)
                {
                    for (int i = 0; i < contentTrans.childCount; i++)
                    {
                        // Unity defers Destroy to the end of the frame, so childCount does not
                        // shrink during this loop and every old row is removed.
                        Destroy(contentTrans.GetChild(i).gameObject);
                    }
                }
                var count = data.Count;
                for (int i = 0; i < count; i++)
                {
                    // The row prefab's children are used by index: 0 icon, 1 title, 2 description
                    // text, 3 progress slider with its label at child 2, 4 action button, 5 reward
                    // image, 6 reward amount.
                    Transform item = Instantiate(taskItemObj, contentTrans).transform;
                    Singleton<ImageLoader>.Instance.LoadImage((string)data[i]["icon"], item.GetChild(0).GetComponent<Image>());
                    item.GetChild(1).GetComponent<Text>().text = data[i]["title"];
                    // A task that needs one step shows its description. Any other count shows a
                    // progress bar instead.
                    if (data[i]["num"].AsInt == 1)
                    {
                        item.GetChild(2).gameObject.SetActive(true);
                        item.GetChild(3).gameObject.SetActive(false);
                        item.GetChild(2).GetComponent<Text>().text = data[i]["desc"];
                    }
                    else
                    {
                        item.GetChild(3).gameObject.SetActive(true);
                        item.GetChild(2).gameObject.SetActive(false);
                        // With active_num 2 and num 5, the slider is set to 0.4 and the label
                        // reads "2/5".
                        item.GetChild(3).GetComponent<Slider>().value = (float)data[i]["active_num"] / data[i]["num"].AsFloat;
                        item.GetChild(3).GetChild(2).GetComponent<Text>().text = data[i]["active_num"] + "/" + data[i]["num"];
                    }
                    // Flower rewards take their sprite from gardenPanel by hua_id minus one. For
                    // example, hua_id 3 uses smallFlowerSprite[2].
                    if (data[i]["award_type"].AsInt == 3)
                    {
                        // 花朵类型的奖励
                        item.GetChild(5).GetComponent<Image>().sprite = gardenPanel.Instance.smallFlowerSprite[(int)data[i]["hua_id"] - 1];
                    }
                    else
                    {
                        item.GetChild(5).GetComponent<Image>().sprite = awardSprite[(int)data[i]["award_type"] - 1];
                    }
                    item.GetChild(6).GetComponent<Text>().text = "+" + data[i]["award"];

                    var btn = item.GetChild(4).GetComponent<Button>();
                    // Clears handlers added at runtime so that each row ends up with at most one
                    // click action.
                    btn.onClick.RemoveAllListeners();
                    // Declared inside the loop, so each row's lambdas capture their own task id
                    // rather than the last one.
                    var id = (int)data[i]["id"];
                    var status = data[i]["status"].AsInt;
                    switch (status)
                    {
                        // Unfinished tasks get the first button sprite and an action chosen by
                        // task type.
                        case 0:
                            // 未完成
                            btn.transform.GetComponent<Image>().sprite = btnSprite[0];
                            var type = data[i]["type"].AsInt;
                            switch (type)
                            {
                                // Types 1, 4, 5 and 6 only log the click with their type code and
                                // close the panel. OnClickCloseBtn sends events that other panels
                                // may act on.
                                case 1:
                                    // 跳转
                                    btn.onClick.AddListener(() =>
                                    {
                                        UtilsTools.SetDot("点击-每日任务-去完成", "1");
                                        OnClickCloseBtn();
                                    });
                                    break;
                                case 2:
                                    // 看视频
                                    btn.onClick.AddListener(() =>
                                    {
                                        UtilsTools.SetDot("点击-每日任务-去完成", "2");
                                        OnSeeVideo(id);
                                    });
                                    break;
                                case 3:
                                    // 分享
                                    btn.onClick.AddListener(() =>
                                    {
                                        UtilsTools.SetDot("点击-每日任务-去完成", "3");
                                        OnShare(id);
                                    });
                                    break;
                                case 4:
                                    // 跳转朋友圈
                                    btn.onClick.AddListener(() =>
                                    {
                                        UtilsTools.SetDot("点击-每日任务-去完成", "4");
                                        OnClickCloseBtn();
                                    });
                                    break;
                                case 5:
                                    // 跳转签到
                                    btn.onClick.AddListener(() =>
                                    {
                                        UtilsTools.SetDot("点击-每日任务-去完成", "5");
                                        OnClickCloseBtn();
                                    });
                                    break;
                                case 6:
                                    // 跳转运动
                                    btn.onClick.AddListener(() =>
                                    {
                                        UtilsTools.SetDot("点击-每日任务-去完成", "6");
                                        OnClickCloseBtn();
                                    });
                                    break;
                                // An unknown type still gets the unfinished sprite but no click
                                // action.
                                default:
                                    break;
                            }
                            break;
                        // A finished but unclaimed task claims its reward through OnGetAward.
                        case 1:
                            // 未领取奖励
                            btn.transform.GetComponent<Image>().sprite = btnSprite[1];
                            btn.onClick.AddListener(() =>
                            {
                                OnGetAward(id);
                            });
                            break;
                        case 2:
                            // 已领取
                            btn.transform.GetComponent<Image>().sprite = btnSprite[2];
                            btn.onClick.AddListener(() =>
                            {
                                OnClickTips();
                            });
                            break;
                        // An unknown status keeps the prefab's sprite and gets no click action.
                        default:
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

    /// <summary>
    /// Plays the reward video and, when the native side reports it closed, sends two independent
    /// requests: one reports the ad view and one reports task progress.
    /// </summary>
    private void OnSeeVideo(int id)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        NativeHelper.OnShowRewardVideo();
        // This assignment replaces any handler set earlier. If another video is started before
        // this one closes, only the latest handler runs. The callback's vCode is sent as the ad
        // space id.
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = (vCode) =>
        {
            // 上报视频
            Dictionary<string, string> post_data1 = new Dictionary<string, string>();
            post_data1.Add("uid", Singleton<ApplicationData>.Instance.UID);
            post_data1.Add("ad_space_id", vCode);
            post_data1.Add("type", "1");
            post_data1.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
            post_data1.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
            int uuid_array = Random.Range(10, 100);
            // The code is a random six-digit number, followed by UtilsTools.EncryptString applied
            // to "sb1" plus the two-digit number plus the uid, followed by that same two-digit
            // number. With uuid_array 42, the code ends in "42".
            post_data1.Add("code", Random.Range(100000, 1000000) + UtilsTools.EncryptString("sb1" + uuid_array + Singleton<ApplicationData>.Instance.UID) + uuid_array);
            // A failure here is only logged. It does not stop the task report below.
            APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "video/in", post_data1, (apiRequest1, isSuccess1, responseText1) =>
            {
                if (!isSuccess1)
                {
                    Debug.LogError("APIRquest Error");
                }
            });

            var post_data = new Dictionary<string, string>();
            post_data.Add("uid", Singleton<ApplicationData>.Instance.UID);
            post_data.Add("task_id", id.ToString());
            // On success the list is rebuilt directly with Init, not through the refresh event.
            APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "task/report", post_data, (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)
                {
                    var json = JSON.Parse(responseText);
                    var data = json["data"];
                    Init();
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });
        };
    }

    /// <summary>
    /// Fetches share content from the server, opens a WeChat share with it, and reports the task
    /// only after the native share callback fires.
    /// </summary>
    private void OnShare(int id)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        var post_data = new Dictionary<string, string>();
        post_data.Add("uid", Singleton<ApplicationData>.Instance.UID);
        post_data.Add("from", "0");
        post_data.Add("qd", "1");
        APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "tuixy/url", post_data, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                var json = JSON.Parse(responseText);
                var data = json["data"];
                // Passes the reply's url, share_title, share_desc and share_img fields in that
                // order.
                NativeHelper.OnWechatShare(data["url"], data["share_title"], data["share_desc"], data["share_img"]);
                // Replaces any earlier share handler. If the share request fails, no handler is
                // set and nothing is reported.
                MonoSingleton<NativeHelperCallBack>.Instance.onWechatShareAction = () =>
                {
                    var report_data = new Dictionary<string, string>();
                    report_data.Add("uid", Singleton<ApplicationData>.Instance.UID);
                    report_data.Add("task_id", id.ToString());
                    APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "task/report", report_data, (apiRequest1, isSuccess1, responseText1) =>
                    {
                        if (isSuccess1)
                        {
                            // Refreshes through the event, so Init runs here and in any other
                            // listener registered for "refreshTaskInfo".
                            MonoSingleton<EventManager>.Instance.Send("refreshTaskInfo");
                        }
                        else
                        {
                            Debug.LogError("APIRquest Error");
                        }
                    });
                };
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    /// <summary>
    /// Claims a finished task's reward, plays the effect that matches the reward type, then
    /// rebuilds the list so the row shows as claimed.
    /// </summary>
    private void OnGetAward(int id)
    {
        UtilsTools.SetDot("点击-每日任务-领取奖励");
        var post_data = new Dictionary<string, string>();
        post_data.Add("uid", Singleton<ApplicationData>.Instance.UID);
        post_data.Add("task_id", id.ToString());
        APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "task/draw", post_data, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                var json = JSON.Parse(responseText);
                var data = json["data"];
                // Type 1 is coins, 2 is diamonds and 3 is a seed whose flower id is hua. Any other
                // type plays no effect but still refreshes the list.
                var type = (int)data["type"];
                var hua = (int)data["hua"];
                if (type == 1)
                {
                    // 金币
                    MonoSingleton<AudioManager>.Instance.PlayEffectAudio("coin");
                    mainPanel.Instance.PlayCoinAni();
                }
                else if (type == 2)
                {
                    // 钻石
                    MonoSingleton<AudioManager>.Instance.PlayEffectAudio("get");
                    mainPanel.Instance.PlayDiamondAni();
                }
                else if (type == 3)
                {
                    // 种子
                    MonoSingleton<AudioManager>.Instance.PlayEffectAudio("get");
                    mainPanel.Instance.PlayFlowerAni(hua);
                }
                // Runs for every successful claim, whatever the reward type.
                Init();
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    /// <summary>
    /// The claimed-state button only plays a click and shows a dialog.
    /// </summary>
    private void OnClickTips()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        MonoSingleton<DialogPanel>.Instance.showDialog("明日再来");
    }

    /// <summary>
    /// Closing plays a click, asks other panels to refresh user info and the task list, logs an
    /// interstitial video point, then hides the panel.
    /// </summary>
    private void OnClickCloseBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        MonoSingleton<EventManager>.Instance.Send("refreshUserInfo");
        MonoSingleton<EventManager>.Instance.Send("refreshTaskList");
        UtilsTools.showInsertVideoDot("10");
        // Hiding the panel means OnEnable, and so Init, runs again the next time it is shown.
        gameObject.SetActive(false);
    }
}
