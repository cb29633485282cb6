/*
 * Runs a grid of garden plots. It fetches the plot list from the "huayuan/map" endpoint and turns
 * each plot into a display state through ChangeGardenStatus, which also rewires the plot's buttons
 * so clicks lead to unlocking, planting, speeding up, bug killing or harvesting. Each action sends
 * a BestHTTP request, parses the SimpleJSON reply and redraws the affected plot, sometimes after a
 * short coroutine animation. Calls share the plot chosen for the diamond speed-up, the diamond
 * price from the last map reply, the list of plots to animate and a flag that blocks overlapping
 * speed-ups. Awake also registers two EventManager events (dropped in OnDestroy), starts a rabbit
 * animation and drives a timed red-bag button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each entry of gardenTrans is one plot with a fixed child layout the code relies on. Child 0 is
/// the plot image and a button, children 1 to 7 are the per-state overlays, 8 carries a TimeCtrl
/// countdown, 9 holds four small flower images, 10 a sprite animation and 12 a showToast. Most
/// handlers index gardenTrans directly by the server's plot id, so that id must be a valid array
/// position.
/// </summary>
public class gardenPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no check, so a second live panel replaces the first.
    /// </summary>
    public static gardenPanel Instance;
    /// <summary>
    /// The flower sprite arrays are indexed by flower id minus one, so id 1 uses element 0 and ids
    /// start at 1.
    /// </summary>
    public Sprite[] bigFlowerSprite;
    public Sprite[] smallFlowerSprite;
    public Sprite[] bugsFlowerSprite;
    /// <summary>
    /// Element 0 is drawn for locked and unlockable plots, element 1 for every other state.
    /// </summary>
    public Sprite[] gardenSprite;
    public Transform[] gardenTrans;
    public Button redbagBtn1;
    Button scoreBtn;
    Button rabbitBtn;
    Button rabbitBtn1;
    /// <summary>
    /// The one growing plot that currently shows the diamond speed-up button. InitAllGardenInfo
    /// sets it to the array position of the first growing plot, and OnClickFlower moves it.
    /// </summary>
    public int curSelectGardenID;
    /// <summary>
    /// Plots that the speed-up animations play on. OnClickReduce resets it to the single plot it
    /// speeds up, and playSpeedAni reads whatever it holds when it runs.
    /// </summary>
    public List<int> speedGardenList = new List<int>();
    /// <summary>
    /// Diamond price of one speed-up, taken from "speed_one_zs" in each map reply. It stays 0 until
    /// the first reply arrives, so until then the balance check in OnClickReduce always passes.
    /// </summary>
    int reduceNeedDiamondCount;
    /// <summary>
    /// True while a speed-up is in flight. It is cleared on low diamonds, on request failure or at
    /// the end of playSingleSpeedAni.
    /// </summary>
    bool isSpeed;

    /// <summary>
    /// redbagCount1 enables the red-bag button, and redbagTime1 is the seconds left before Update
    /// shows it.
    /// </summary>
    public bool redbagCount1 = false;
    public float redbagTime1 = 0;

    private void Awake()
    {
        Instance = this;
        // Both handlers take an object array, so the events can pass a payload. The "playSpeedAni"
        // sender must pass at least one element, because the handler reads para[0].
        MonoSingleton<EventManager>.Instance.Register("refreshGardenInfo", InitAllGardenInfo);
        MonoSingleton<EventManager>.Instance.Register("playSpeedAni", playSpeedAni);
        scoreBtn = transform.Find("store").GetComponent<Button>();
        rabbitBtn = transform.Find("rabbit").GetComponent<Button>();
        rabbitBtn1 = transform.Find("rabbit/2/Image").GetComponent<Button>();
        redbagBtn1 = transform.Find("redbag1").GetComponent<Button>();
        rabbitBtn.onClick.AddListener(OnClickRabbit);
        rabbitBtn1.onClick.AddListener(OnClickRabbit);
        scoreBtn.onClick.AddListener(OnClickStoreBtn);

        // Endless DOTween loops: the rabbit image bobs to local Y 65 and back once a second, and
        // the red-bag button shakes its scale every second.
        rabbitBtn1.transform.DOLocalMoveY(65, 1).SetLoops(-1, LoopType.Yoyo);
        redbagBtn1.transform.DOShakeScale(1, .5f, 10, 90, true).SetLoops(-1);
        MonoSingleton<AudioManager>.Instance.PlayBgAudio("bg");
        // Draws the plots as soon as the panel wakes, before any event asks for a refresh.
        InitAllGardenInfo();
        NativeHelper.OnReportDeviceInfo();
        StartCoroutine(playRabbitAni());
        // The argument 2 is passed through as it stands; its meaning lies with mainPanel.
        redbagBtn1.onClick.AddListener(() =>
        {
            mainPanel.Instance.OnClickRedbagBtn(2);
        });
    }

    /// <summary>
    /// Hides the red-bag button each frame while its timer counts down and shows it once the timer
    /// reaches zero or below. With a timer of 3, the button reappears in the first frame after
    /// three seconds have passed. When redbagCount1 is false, the button stays hidden however the
    /// timer stands.
    /// </summary>
    private void Update()
    {
        if (redbagCount1)
        {
            if (redbagTime1 > 0)
            {
                // The timer can overshoot below zero by one frame's delta. That still counts as
                // expired, so the else branch shows the button.
                redbagTime1 -= Time.deltaTime;
                redbagBtn1.gameObject.SetActive(false);
            }
            else
            {
                redbagBtn1.gameObject.SetActive(true);
            }
        }
        else
        {
            redbagBtn1.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        MonoSingleton<EventManager>.Instance.UnRegister("refreshGardenInfo", InitAllGardenInfo);
        MonoSingleton<EventManager>.Instance.UnRegister("playSpeedAni", playSpeedAni);
    }

    /// <summary>
    /// Adapter from the EventManager signature to the coroutine. The first payload item becomes the
    /// toast text, and the string argument picks the IEnumerator overload.
    /// </summary>
    void playSpeedAni(params object[] para)
    {
        StartCoroutine(playSpeedAni(para[0].ToString()));
    }

    #region 数据方法

    /// <summary>
    /// 初始化花园
    /// </summary>
    private void InitAllGardenInfo(params object[] para)
    {
        // These flags make only the first match get special treatment: the first reachable locked
        // plot becomes unlockable, and the first growing plot gets the speed-up button.
        bool isShowGrow = true;
        bool isShowReduce = true;

        Dictionary<string, string> dic = new Dictionary<string, string>
        {
            { "uid", Singleton<ApplicationData>.Instance.UID }
        };
        // The reply arrives later in a callback, so the plots keep their old look until then. A
        // failed request only logs and leaves them as they were.
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "huayuan/map", dic, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
        {
            if (isSuccess)
            {
                JSONNode jsonData = JSON.Parse(responseText)["data"];
                reduceNeedDiamondCount = (int)jsonData["speed_one_zs"];
                int gardenLevel = (int)jsonData["huayuan"]["level"];
                // Reply entries are laid onto gardenTrans by position, so the reply must not hold
                // more entries than there are plot transforms.
                for (int i = 0; i < jsonData["maps"].Count; i++)
                {
                    Transform trans = gardenTrans[i];
                    int gardenId = (int)jsonData["maps"][i]["loc"];
                    int flowerId = (int)jsonData["maps"][i]["c_id"];
                    float count = (float)jsonData["maps"][i]["finish_sec_count"];
                    float time = (float)jsonData["maps"][i]["finish_sec"];
                    string flowerName = (string)jsonData["maps"][i]["hua_name"];
                    int count_hylv = (int)jsonData["maps"][i]["count_hylv"];
                    if ((bool)jsonData["maps"][i]["is_unlock"])
                    {
                        // An unlocked plot with flower id 0 has nothing planted and becomes
                        // plantable.
                        if (jsonData["maps"][i]["c_id"].AsInt == 0)
                        {
                            ChangeGardenStatus(trans, 3, -1, gardenId);
                        }
                        else
                        {
                            // Growing plots with time remaining show the countdown. Only the first
                            // of them shows the speed-up button; its array position i becomes
                            // curSelectGardenID.
                            if (jsonData["maps"][i]["finish_sec"].AsInt > 0)
                            {
                                if (isShowReduce)
                                {
                                    isShowReduce = false;
                                    curSelectGardenID = i;
                                    ChangeGardenStatus(trans, 5, -1, gardenId, flowerId, true);
                                }
                                else
                                {
                                    ChangeGardenStatus(trans, 4, -1, gardenId, flowerId, true);
                                }
                            }
                            else
                            {
                                // No time remaining means the flower is ready to harvest.
                                ChangeGardenStatus(trans, 7, -1, gardenId, flowerId, true);
                            }

                            // A bug overrides the state just drawn. The second call hides children
                            // 1 to 8 again, countdown included, and shows the bug sprite and bug
                            // button instead.
                            if ((bool)jsonData["maps"][i]["is_bug"])
                            {
                                ChangeGardenStatus(trans, 6, -1, gardenId, flowerId, false, flowerName);
                            }
                        }
                    }
                    else
                    {
                        // Example with gardenLevel 3 and locked plots needing levels 2, 3 and 5:
                        // the first becomes unlockable, the second shows a lock naming level 3,
                        // and the third shows a lock naming level 5.
                        if (count_hylv <= gardenLevel)
                        {
                            if (isShowGrow)
                            {
                                isShowGrow = false;
                                ChangeGardenStatus(trans, 2, -1, gardenId);
                            }
                            else
                            {
                                // This plot meets the level but is not the first one that does. It
                                // stays locked until an earlier unlock opens it.
                                ChangeGardenStatus(trans, 1, count_hylv);
                            }
                        }
                        else
                        {
                            ChangeGardenStatus(trans, 1, count_hylv);
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        }, null);
    }

    /// <summary>
    /// 改变花园状态
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="status">1锁住 2可以解锁 3可以种植 4可以铲除 5花开特效 6花生虫 7可收获 8.开始种植</param>
    public void ChangeGardenStatus(Transform trans, int status, int gardenLevel = -1, int gardenID = -1, int flowerID = -1, bool isNew = false, string flowerName = null)
    {
        // Resets overlays 1 to 8 before drawing a state. Child 0 and children 9 and up are left as
        // they are.
        for (int i = 1; i < 9; i++)
        {
            trans.GetChild(i).gameObject.SetActive(false);
        }
        // Each case shows one overlay and wires both it and child 0 to the same handler.
        // RemoveAllListeners comes first so that redrawing a plot does not stack handlers. The
        // lambdas capture this call's parameters, so later clicks reuse the ids given here. An
        // unknown status leaves overlays 1 to 8 hidden and listeners unchanged.
        switch (status)
        {
            case 1:
                trans.GetChild(0).GetComponent<Image>().sprite = gardenSprite[0];
                trans.GetChild(1).gameObject.SetActive(true);
                // The lambda captures gardenLevel, which for this state is the required level
                // shown in the lock message.
                trans.GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickLock(gardenLevel);
                });
                trans.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickLock(gardenLevel);
                });
                break;
            case 2:
                trans.GetChild(0).GetComponent<Image>().sprite = gardenSprite[0];
                trans.GetChild(2).gameObject.SetActive(true);
                trans.GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickReclaim(gardenID);
                });
                trans.GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickReclaim(gardenID);
                });
                break;
            case 3:
                trans.GetChild(0).GetComponent<Image>().sprite = gardenSprite[1];
                trans.GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickGrow(gardenID);
                });
                trans.GetChild(3).gameObject.SetActive(true);
                trans.GetChild(3).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickGrow(gardenID);
                });
                break;
            case 4:
                trans.GetChild(0).GetComponent<Image>().sprite = gardenSprite[1];
                trans.GetChild(4).gameObject.SetActive(true);
                trans.GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickFlower(gardenID);
                });
                trans.GetChild(4).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(4).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickFlower(gardenID);
                });
                trans.GetChild(8).gameObject.SetActive(true);
                // The countdown gets the plot id before Init. Init(false) is called on every
                // redraw, so the countdown is reinitialized each time the plot is drawn.
                trans.GetChild(8).GetComponent<TimeCtrl>().gardenID = gardenID;
                trans.GetChild(8).GetComponent<TimeCtrl>().Init(false);
                break;
            case 5:
                trans.GetChild(0).GetComponent<Image>().sprite = gardenSprite[1];
                trans.GetChild(4).gameObject.SetActive(true);
                // Only listeners are removed from the flower here. While the speed-up button
                // shows, clicks on the plot go to OnClickReduce instead of OnClickFlower.
                trans.GetChild(4).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(5).gameObject.SetActive(true);
                // The price label is whatever the last map reply set, or 0 before any reply.
                trans.GetChild(5).GetChild(0).GetComponent<Text>().text = reduceNeedDiamondCount.ToString();
                trans.GetChild(5).GetComponent<reduceTimeCtrl>().gardenID = gardenID;
                trans.GetChild(8).gameObject.SetActive(true);
                trans.GetChild(8).GetComponent<TimeCtrl>().gardenID = gardenID;
                trans.GetChild(8).GetComponent<TimeCtrl>().Init(false);
                trans.GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickReduce(gardenID);
                });
                trans.GetChild(5).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(5).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickReduce(gardenID);
                });
                break;
            case 6:
                trans.GetChild(0).GetComponent<Image>().sprite = gardenSprite[1];
                trans.GetChild(4).gameObject.SetActive(true);
                trans.GetChild(4).GetComponent<Button>().onClick.RemoveAllListeners();
                // Needs flowerID of 1 or more; the default of -1 would index before the array.
                trans.GetChild(4).GetComponent<Image>().sprite = bugsFlowerSprite[flowerID - 1];
                trans.GetChild(6).gameObject.SetActive(true);
                trans.GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickKillBug(gardenID, flowerID, flowerName);
                });
                trans.GetChild(6).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(6).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickKillBug(gardenID, flowerID, flowerName);
                });
                break;
            case 7:
                trans.GetChild(0).GetComponent<Image>().sprite = gardenSprite[1];
                trans.GetChild(4).gameObject.SetActive(true);
                // The flower is made inert, so only child 0 and the harvest button respond.
                trans.GetChild(4).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(7).gameObject.SetActive(true);
                trans.GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickGetFlower(gardenID);
                });
                trans.GetChild(7).GetComponent<Button>().onClick.RemoveAllListeners();
                trans.GetChild(7).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickGetFlower(gardenID);
                });
                break;
        }
        // The large flower sprite is replaced only when isNew is true. Redraws that pass the
        // default flowerID of -1 keep the sprite already shown, so they never index with -1.
        if (isNew)
        {
            if (status == 4 || status == 5 || status == 7)
            {
                trans.GetChild(4).GetComponent<Image>().sprite = bigFlowerSprite[flowerID - 1];
            }
        }
    }

    #endregion

    #region 点击方法

    /// <summary>
    /// 点击仓库按钮
    /// </summary>
    private void OnClickStoreBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-首页-仓库", "");
        transform.parent.Find("storePanel").gameObject.SetActive(true);
    }

    /// <summary>
    /// 开启兔子动作
    /// </summary>
    /// <returns></returns>
    IEnumerator playRabbitAni()
    {
        // Shows the first rabbit pose after one second. After a further 5.4 seconds (3.3 + 0.7 +
        // 1.4) it swaps to the second pose, which stays on.
        yield return new WaitForSeconds(1);
        rabbitBtn.transform.GetChild(0).gameObject.SetActive(true);
        yield return new WaitForSeconds(3.3f + 0.7f + 1.4f);
        rabbitBtn.transform.GetChild(0).gameObject.SetActive(false);
        rabbitBtn.transform.GetChild(1).gameObject.SetActive(true);
    }

    private void OnClickRabbit()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        // A count of zero ends the click with a message and does not open the reward panel.
        if (mainPanel.Instance.rabbitGetCount == 0)
        {
            MonoSingleton<DialogPanel>.Instance.showDialog("明日再来~");
            return;
        }
        UtilsTools.SetDot("点击-首页-小动物送奖励", "");
        transform.parent.Find("rabbitPanel").gameObject.SetActive(true);
    }

    private void OnClickLock(int gardenLevel)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        MonoSingleton<DialogPanel>.Instance.showDialog(gardenLevel + "级可解锁");
    }

    /// <summary>
    /// 点击解锁
    /// </summary>
    /// <param name="gardenID"></param>
    private void OnClickReclaim(int gardenID)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        Dictionary<string, string> dic = new Dictionary<string, string>
        {
            { "uid", Singleton<ApplicationData>.Instance.UID },
            { "loc", gardenID.ToString() }
        };
        // Asks the server to unlock the plot. Code 300 shows the server message, code 200 unlocks,
        // and any other code does nothing visible.
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "huayuan/unlock_map", dic, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
        {
            if (isSuccess)
            {
                JSONNode jsonData = JSON.Parse(responseText);
                JSONNode data = jsonData["data"];
                if (jsonData["code"].AsInt == 300)
                {
                    MonoSingleton<DialogPanel>.Instance.showDialog((string)jsonData["message"]);
                }
                else if (jsonData["code"].AsInt == 200)
                {
                    // When the server asks for a video, the plot changes only after the
                    // video-close callback fires. Assigning onVideoCloseAction replaces any
                    // earlier callback rather than adding to it.
                    if (data["is_video"].AsInt == 1)
                    {
                        NativeHelper.OnShowRewardVideo();
                        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = (str) =>
                        {
                            Dictionary<string, string> dic1 = new Dictionary<string, string>
                            {
                                { "uid", Singleton<ApplicationData>.Instance.UID },
                                { "ad_space_id", str },
                                { "type", "4" },
                                { "online_time", Singleton<ApplicationData>.Instance.Time.ToString() },
                                { "kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString() },
                            };
                            // The report code is built from a random six-digit prefix, an
                            // encrypted string that includes a random two-digit number and the
                            // user id, and that same number appended at the end.
                            int num = UnityEngine.Random.Range(10, 100);
                            dic1.Add("code", UnityEngine.Random.Range(100000, 1000000) + UtilsTools.EncryptString("sb" + "4" + num + Singleton<ApplicationData>.Instance.UID) + num);
                            // The report result is not waited on. The plot below is redrawn
                            // whether or not the report succeeds, and a failure is only logged.
                            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", dic1, delegate (APIRequest apiRequest1, bool isSuccess1, string responseText1)
                            {
                                if (!isSuccess1)
                                {
                                    Debug.LogError("APIRquest Error");
                                }
                            }, null);
                            ChangeGardenStatus(gardenTrans[gardenID], 3, -1, gardenID);
                            // The guard keeps gardenID + 1 at most 8. When the server allows it,
                            // the next plot becomes unlockable right away without a fresh map
                            // request.
                            if (gardenID < 8 && (bool)data["is_unlock_next"])
                            {
                                ChangeGardenStatus(gardenTrans[gardenID + 1], 2, -1, gardenID + 1);
                            }
                            MonoSingleton<DialogPanel>.Instance.showDialog((string)jsonData["message"]);
                        };
                    }
                    else
                    {
                        ChangeGardenStatus(gardenTrans[gardenID], 3, -1, gardenID);
                        if (gardenID < 8 && (bool)data["is_unlock_next"])
                        {
                            ChangeGardenStatus(gardenTrans[gardenID + 1], 2, -1, gardenID + 1);
                        }
                        MonoSingleton<DialogPanel>.Instance.showDialog((string)jsonData["message"]);
                    }
                }
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        }, null);
    }

    /// <summary>
    /// 点击种植
    /// </summary>
    /// <param name="gardenID"></param>
    private void OnClickGrow(int gardenID)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        // A guide value other than 5 switches the tutorial overlay to its next step, pointing at
        // guideList[1]. Init runs half a second later through Invoke.
        if (Singleton<ApplicationData>.Instance.hasFinishGuide != 5)
        {
            mainPanel.Instance.guidePanel.transform.GetChild(0).gameObject.SetActive(false);
            mainPanel.Instance.guidePanel.transform.GetChild(1).gameObject.SetActive(true);
            mainPanel.Instance.guidePanel.GetComponent<Guide>().target = mainPanel.Instance.guideList[1];
            mainPanel.Instance.guidePanel.GetComponent<Guide>().Invoke("Init", 0.5f);
        }
        transform.parent.Find("seedPanel").gameObject.SetActive(true);
        // The plot id is set before Init so the seed panel knows which plot to plant.
        seedPanel.Instance.curPointGardenID = gardenID;
        seedPanel.Instance.Init();
    }

    /// <summary>
    /// 点击花朵
    /// </summary>
    /// <param name="gardenID"></param>
    public void OnClickFlower(int gardenID)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        print(curSelectGardenID + "___" + gardenID);
        if (gardenID != curSelectGardenID)
        {
            // The old id is copied into a local because curSelectGardenID changes below. The
            // lambdas must keep pointing at the old plot, not the new one.
            int curSelect = curSelectGardenID;
            // This undoes status 5 on the previously selected plot: it hides the speed-up button
            // and rewires the image and flower back to OnClickFlower, matching status 4. It does
            // not call ChangeGardenStatus, so that plot's countdown (child 8) keeps running. A plot
            // whose countdown is gone (ripe, buggy or empty) keeps its own listeners.
            if (gardenTrans[curSelectGardenID].GetChild(8).gameObject.activeSelf)
            {
                gardenTrans[curSelectGardenID].GetChild(5).gameObject.gameObject.SetActive(false);
                gardenTrans[curSelectGardenID].GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
                gardenTrans[curSelectGardenID].GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickFlower(curSelect);
                });
                gardenTrans[curSelectGardenID].GetChild(4).GetComponent<Button>().onClick.RemoveAllListeners();
                gardenTrans[curSelectGardenID].GetChild(4).GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickFlower(curSelect);
                });
            }
            curSelectGardenID = gardenID;
            // Status 5 is drawn with the default flowerID, so the flower sprite already shown
            // stays.
            ChangeGardenStatus(gardenTrans[gardenID], 5, -1, gardenID);
        }
        else
        {
            ChangeGardenStatus(gardenTrans[gardenID], 5, -1, gardenID);
        }
    }

    /// <summary>
    /// 点击减时间
    /// </summary>
    /// <param name="gardenID"></param>
    private void OnClickReduce(int gardenID)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        // Ignores clicks while a speed-up is running, so a fast double tap sends only one request.
        if (isSpeed)
        {
            return;
        }
        isSpeed = true;
        // With too few diamonds, the top-up panel opens and the flag is released so the player can
        // try again.
        if (mainPanel.Instance.diamondCount < reduceNeedDiamondCount)
        {
            transform.parent.Find("addDiamondPanel").gameObject.SetActive(true);
            isSpeed = false;
            return;
        }
        UtilsTools.SetDot("点击-首页-钻石加速", "");
        // During the tutorial, this moves the guide on to the step pointing at guideList[3].
        if (Singleton<ApplicationData>.Instance.hasFinishGuide != 5)
        {
            mainPanel.Instance.guidePanel.transform.GetChild(1).gameObject.SetActive(false);
            mainPanel.Instance.guidePanel.transform.GetChild(2).gameObject.SetActive(false);
            mainPanel.Instance.guidePanel.transform.GetChild(3).gameObject.SetActive(true);
            mainPanel.Instance.guidePanel.GetComponent<Guide>().target = mainPanel.Instance.guideList[3];
            mainPanel.Instance.guidePanel.GetComponent<Guide>().Invoke("Init", 0.1f);
        }
        // The button hides before the request, so it cannot be clicked again while waiting.
        gardenTrans[gardenID].GetChild(5).gameObject.SetActive(false);
        Dictionary<string, string> dic = new Dictionary<string, string>
        {
            { "uid", Singleton<ApplicationData>.Instance.UID },
            { "loc", gardenID.ToString() }
        };
        // The reply code is not checked here; any successful transport reply runs the animation
        // with the reply's map fields.
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "huayuan/speed", dic, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
        {
            if (isSuccess)
            {
                JSONNode jsonData = JSON.Parse(responseText);
                JSONNode data = jsonData["data"];
                // Limits the animation to this one plot, overwriting any list left from earlier.
                speedGardenList.Clear();
                speedGardenList.Add(gardenID);
                // Remaining time above zero passes true as isFinish, so the plot redraws as still
                // growing. Zero time passes false, which leads to the bug or harvest state.
                if (data["map"]["finish_sec"].AsInt > 0)
                {
                    StartCoroutine(playSingleSpeedAni(true, gardenID, (string)jsonData["message"], (bool)data["map"]["is_bug"], (int)data["map"]["c_id"], (string)data["map"]["hua_name"]));
                }
                else
                {
                    StartCoroutine(playSingleSpeedAni(false, gardenID, (string)jsonData["message"], (bool)data["map"]["is_bug"], (int)data["map"]["c_id"], (string)data["map"]["hua_name"]));
                }

                // Lets other panels reload the user's totals after diamonds are spent.
                MonoSingleton<EventManager>.Instance.Send("refreshUserInfo");
            }
            else
            {
                Debug.LogError("APIRquest Error");
                isSpeed = false;
            }
        }, null);
    }

    /// <summary>
    /// 点击杀虫
    /// </summary>
    /// <param name="gardenID"></param>
    /// <param name="flowerID"></param>
    /// <param name="flowrName"></param>
    private void OnClickKillBug(int gardenID, int flowerID, string flowrName)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        // The panel is activated before its fields are filled, and Init runs after all three are
        // set.
        transform.parent.Find("killBugPanel").gameObject.SetActive(true);
        killBugPanel.Instance.gardenID = gardenID;
        killBugPanel.Instance.flowerID = flowerID;
        killBugPanel.Instance.flowerName = flowrName;
        killBugPanel.Instance.Init();
    }

    /// <summary>
    /// 点击领取花朵
    /// </summary>
    /// <param name="gardenID"></param>
    private void OnClickGetFlower(int gardenID)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        // Hides the harvest button before the request so the flower cannot be claimed twice.
        gardenTrans[gardenID].GetChild(7).gameObject.SetActive(false);
        Dictionary<string, string> dic = new Dictionary<string, string>
        {
            { "uid", Singleton<ApplicationData>.Instance.UID },
            { "loc", gardenID.ToString() }
        };
        // Reply codes: 300 shows the message, 302 empties the plot at once, and 301 harvests and
        // opens a level-up panel. Any other code harvests and may open the red-bag panel when
        // "fubiao" is true. In every harvesting branch, the plot becomes plantable only after
        // PlayWinAni finishes.
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "huayuan/draw", dic, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
        {
            if (isSuccess)
            {
                JSONNode jsonData = JSON.Parse(responseText);
                JSONNode data = jsonData["data"];
                if (jsonData["code"].AsInt == 300)
                {
                    MonoSingleton<DialogPanel>.Instance.showDialog((string)jsonData["message"]);
                }
                else if (jsonData["code"].AsInt == 302)
                {
                    ChangeGardenStatus(gardenTrans[gardenID], 3, -1, gardenID);
                }
                else if (jsonData["code"].AsInt == 301)
                {
                    MonoSingleton<AudioManager>.Instance.PlayEffectAudio("get");
                    MonoSingleton<EventManager>.Instance.Send("refreshTaskList");
                    StartCoroutine(PlayWinAni(gardenTrans[gardenID], gardenID, (int)data["c_id"]));
                    // During the tutorial, the guide is closed and a separate level-up panel is
                    // used.
                    if (Singleton<ApplicationData>.Instance.hasFinishGuide != 5)
                    {
                        mainPanel.Instance.guidePanel.SetActive(false);
                        transform.parent.Find("levelUpPanel1").gameObject.SetActive(true);
                    }
                    else
                    {
                        transform.parent.Find("levelUpPanel").gameObject.SetActive(true);
                    }

                    // Level and money come from the reply and must be set before Init reads them.
                    levelUpPanel.Instance.lv = (int)data["lv"];
                    levelUpPanel.Instance.count = (float)data["money"];
                    levelUpPanel.Instance.Init();
                }
                else
                {
                    if ((bool)data["fubiao"])
                    {
                        transform.parent.Find("redbagPanel").gameObject.SetActive(true);
                        redbagPanel.Instance.type = 2;
                    }
                    MonoSingleton<AudioManager>.Instance.PlayEffectAudio("get");
                    MonoSingleton<EventManager>.Instance.Send("refreshTaskList");
                    StartCoroutine(PlayWinAni(gardenTrans[gardenID], gardenID, (int)data["c_id"]));
                }
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        }, null);
    }

    /// <summary>
    /// 播放领取花朵获得出现小花动画
    /// </summary>
    /// <returns></returns>
    public IEnumerator PlayWinAni(Transform trans, int gardenID, int flowerID)
    {
        for (int i = 0; i < 4; i++)
        {
            // flowerID comes from the reply's c_id and must be at least 1 to index the sprite
            // array.
            trans.GetChild(9).GetChild(i).GetComponent<Image>().sprite = smallFlowerSprite[flowerID - 1];
            trans.GetChild(9).GetChild(i).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.1f);
        }
        ChangeGardenStatus(trans, 3, -1, gardenID);
    }

    #endregion

    #region 动画方法

    /// <summary>
    /// 播放单个加速动画
    /// </summary>
    /// <param name="isFinish"></param>
    /// <param name="gardenID"></param>
    /// <param name="str"></param>
    /// <param name="flowerName"></param>
    /// <returns></returns>
    IEnumerator playSingleSpeedAni(bool isFinish, int gardenID, string str, bool isBug, int flowerID, string flowerName)
    {
        for (int i = 0; i < speedGardenList.Count; i++)
        {
            gardenTrans[speedGardenList[i]].GetChild(10).gameObject.SetActive(true);
            // Rewind restarts the sprite animation from its first frame, so a repeat speed-up
            // plays it in full.
            gardenTrans[speedGardenList[i]].GetChild(10).GetComponent<UGUISpriteAnimation>().Rewind();
        }
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("speed");
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < speedGardenList.Count; i++)
        {
            gardenTrans[speedGardenList[i]].GetChild(10).gameObject.SetActive(false);
            gardenTrans[speedGardenList[i]].GetChild(12).GetComponent<showToast>().showDialog(str);
        }
        if (isFinish)
        {
            // The redraw passes flowerID -1 with isNew false, so the flower sprite already on the
            // plot is kept.
            ChangeGardenStatus(gardenTrans[gardenID], 4, -1, gardenID, -1);
        }
        else
        {
            if (isBug)
            {
                ChangeGardenStatus(gardenTrans[gardenID], 6, -1, gardenID, flowerID, false, flowerName);
            }
            else
            {
                ChangeGardenStatus(gardenTrans[gardenID], 7, -1, gardenID, -1);
            }
        }
        // Releases the guard only after the redraw, so no second speed-up can start mid-animation.
        isSpeed = false;
    }

    /// <summary>
    /// 播放全体加速动画
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public IEnumerator playSpeedAni(string str)
    {
        transform.parent.Find("speedAll").gameObject.SetActive(true);
        transform.parent.Find("speedAll").GetChild(0).GetComponent<UGUISpriteAnimation>().Rewind();
        yield return new WaitForSeconds(1.6f);
        transform.parent.Find("speedAll").gameObject.SetActive(false);
        for (int i = 0; i < speedGardenList.Count; i++)
        {
            gardenTrans[speedGardenList[i]].GetChild(10).gameObject.SetActive(true);
            gardenTrans[speedGardenList[i]].GetChild(10).GetComponent<UGUISpriteAnimation>().Rewind();
        }
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("speed");
        yield return new WaitForSeconds(0.5f);
        // Redraws every plot from the server instead of one plot, because a speed-up of all plots
        // can change any of them.
        InitAllGardenInfo();
        for (int i = 0; i < speedGardenList.Count; i++)
        {
            gardenTrans[speedGardenList[i]].GetChild(10).gameObject.SetActive(false);
            gardenTrans[speedGardenList[i]].GetChild(12).GetComponent<showToast>().showDialog(str);
        }
    }

    #endregion
}
