/*
 * Runs the home screen: it resolves its UI pieces, wires each button and fetches data from the
 * server. Most buttons activate a sibling panel found under the same parent. Awake registers two
 * refresh events and calls InitUserInfo and InitTaskList, which fill labels and fields from server
 * responses through SimpleJSON. Update reads those fields every frame to run the red bag cooldown
 * and the diamond pickup countdown. The diamond pickup moves through ShowDiamond,
 * OnClickDiamondBtn and UnShowDiamond, linked by isDiamondShow and canDiamondClick. A separate
 * withdrawal overload turns a check_out response code into the matching tip panel.
 */
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class mainPanel : MonoBehaviour
{
    /// <summary>
    /// Static handle to the most recently awakened instance; it is null until Awake runs.
    /// </summary>
    public static mainPanel Instance;
    Button signBtn;
    Button drawBtn;
    Button taskBtn;
    Button inviteBtn;
    Button speedBtn;
    Button rankBtn;
    Button helpBtn;
    Button redbagBtn;
    Button mineBtn;
    Button tixianBtn;
    Button addDiamondBtn;
    Text diamondCountText;
    Text cashCountText;
    Text nameText;
    Text dakaText;
    Text drawText;
    Image avatarImage;
    Text leveltext;
    Button bagBtn;
    Button bagBtn1;
    /// <summary>
    /// Only element 0 is read here, as the first guide target, so the array must hold at least one
    /// image.
    /// </summary>
    public Image[] guideList;
    Button diamondBtn;

    /// <summary>
    /// Parent of the task rows built by InitTaskList; its parent's parent is the scroll view whose
    /// Button ends the guide.
    /// </summary>
    Transform contentTrans;
    /// <summary>
    /// Containers found beside this panel. Each Play*Ani method activates their first five
    /// children, so each needs at least five.
    /// </summary>
    Transform flowerTrans;
    Transform diamondTrans;
    Transform diamondTrans1;
    Transform coinTrans;
    Transform coinTrans1;

    GameObject taskItem;
    GameObject guideStartPanel;
    Button guideStartBtn;
    public GameObject guidePanel;

    /// <summary>
    /// Both are overwritten on every InitUserInfo; cashCount takes cash, but the visible cash label
    /// shows rp_juan.
    /// </summary>
    public float diamondCount;
    public float cashCount;
    /// <summary>
    /// Taken from video_zs; zero switches the red bag label text and blocks type 1 claims in
    /// OnClickRedbagBtn.
    /// </summary>
    int redbagGetCount;
    public int rabbitGetCount;
    /// <summary>
    /// ready_count from the level response; above zero, the bag icon opens the level-up panel
    /// instead of the level list.
    /// </summary>
    int awardCount;
    /// <summary>
    /// level and count hold the pending reward's lv and award. The bagBtn lambda reads these fields
    /// when tapped, so it always passes the latest values.
    /// </summary>
    int level;
    float count;
    /// <summary>
    /// zs_fb_num; while it is zero, Update hides the diamond and does not run its countdown.
    /// </summary>
    int diamondGetCount;
    /// <summary>
    /// Both clocks start at 100 seconds, so the red bag stays hidden until the first user response
    /// replaces redbagCD with video_cd.
    /// </summary>
    float redbagCD = 100;
    float diamondTime = 100;
    /// <summary>
    /// canDiamondClick becomes true only after ShowDiamond's 1.4 s intro. isDiamondShow keeps
    /// Update from starting ShowDiamond twice and is cleared by UnShowDiamond.
    /// </summary>
    bool canDiamondClick = false;
    bool isDiamondShow;

    private void Awake()
    {
        Instance = this;

        // Registered before the first fetches, so later raising of these events reruns the same
        // requests; OnDestroy removes both handlers.
        MonoSingleton<EventManager>.Instance.Register("refreshUserInfo", InitUserInfo);
        MonoSingleton<EventManager>.Instance.Register("refreshTaskList", InitTaskList);
        UtilsTools.SetDot("曝光-首页-", "");
        // Every path must exist: transform.Find returns null for a missing child, the GetComponent
        // call then throws, and the rest of Awake does not run.
        diamondBtn = transform.Find("diamond").GetComponent<Button>();
        signBtn = transform.Find("signBtn").GetComponent<Button>();
        drawBtn = transform.Find("wheelBtn").GetComponent<Button>();
        taskBtn = transform.Find("taskBtn").GetComponent<Button>();
        inviteBtn = transform.Find("inviteBtn").GetComponent<Button>();
        speedBtn = transform.Find("speedBtn").GetComponent<Button>();
        rankBtn = transform.Find("rankBtn").GetComponent<Button>();
        helpBtn = transform.Find("helpBtn").GetComponent<Button>();
        redbagBtn = transform.Find("redbag").GetComponent<Button>();

        mineBtn = transform.Find("top/diamond/avatar").GetComponent<Button>();
        tixianBtn = transform.Find("top/tixian").GetComponent<Button>();
        addDiamondBtn = transform.Find("top/diamond/add").GetComponent<Button>();

        dakaText = transform.Find("signBtn/Image/Text").GetComponent<Text>();
        drawText = transform.Find("wheelBtn/Image/Text").GetComponent<Text>();
        diamondCountText = transform.Find("top/diamond/count").GetComponent<Text>();
        cashCountText = transform.Find("top/tixian/count").GetComponent<Text>();
        nameText = transform.Find("top/diamond/avatar/Image/lv").GetComponent<Text>();
        avatarImage = transform.Find("top/diamond/avatar/avatar").GetComponent<Image>();

        leveltext = transform.Find("top/task/level").GetComponent<Text>();
        bagBtn = transform.Find("top/task/bag").GetComponent<Button>();
        bagBtn1 = transform.Find("top/task/Scroll View/Viewport").GetComponent<Button>();
        contentTrans = transform.Find("top/task/Scroll View/Viewport/Content");

        // These lookups, and the panel lookups in the click handlers, search from the parent, so
        // this panel must sit beside those objects under one parent.
        flowerTrans = transform.parent.Find("flowerAniTrans");
        diamondTrans = transform.parent.Find("diamondAniTrans");
        diamondTrans1 = transform.parent.Find("diamondAniTrans1");
        coinTrans = transform.parent.Find("coinAniTrans");
        coinTrans1 = transform.parent.Find("coinAniTrans1");
       
        taskItem = Resources.Load<GameObject>("Prefabs/Items/levelTaskItem");

        guideStartPanel = transform.parent.Find("guideStart").gameObject;
        guidePanel = transform.parent.Find("guide").gameObject;
        guideStartBtn = transform.parent.Find("guideStart/guideStart/Button").GetComponent<Button>(); ;

        signBtn.onClick.AddListener(OnClickSignBtn);
        drawBtn.onClick.AddListener(OnClickDrawBtn);
        taskBtn.onClick.AddListener(OnClickTaskBtn);
        inviteBtn.onClick.AddListener(OnClickInviteBtn);
        tixianBtn.onClick.AddListener(OnClickTixianBtn);
        speedBtn.onClick.AddListener(OnClickSpeedBtn);
        rankBtn.onClick.AddListener(OnClickRankBtn);
        helpBtn.onClick.AddListener(OnClickHelpBtn);
        redbagBtn.onClick.AddListener(() => OnClickRedbagBtn());
        mineBtn.onClick.AddListener(OnClickMineBtn);
        addDiamondBtn.onClick.AddListener(OnClickAddDiamondBtn);
        diamondBtn.onClick.AddListener(OnClickDiamondBtn);
        // Two entries into one handler. The bag icon passes type 2 with the pending reward. The
        // viewport passes type 1 and always opens the level list.
        bagBtn.onClick.AddListener(() => OnClickBagBtn(2,level,count));
        bagBtn1.onClick.AddListener(() => OnClickBagBtn(1));

        // Both requests are asynchronous, so labels keep their scene values until the responses
        // arrive.
        InitUserInfo();
        InitTaskList();

        // Each scales the button's first child to 1.1 over one second and back, looping forever
        // with linear easing.
        signBtn.transform.GetChild(0).DOScale(1.1f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        drawBtn.transform.GetChild(0).DOScale(1.1f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        taskBtn.transform.GetChild(0).DOScale(1.1f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

        guideStartBtn.onClick.AddListener(OnClickGuideStartBtn);

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uid", Singleton<ApplicationData>.Instance.UID);
        // On a failed request neither branch runs, and hasFinishGuide keeps whatever value it had.
        APIRequest.Create("").Send(HTTPMethods.Get, "huayuan/is_new", param, (apiRequest, isSuccess, responseText) => {
            if (isSuccess)
            {
                JSONNode result = JSON.Parse(responseText);

                // An is_new value of 1 starts the first-time guide. Any other value marks the
                // guide as finished straight away, so hasFinishGuide ends up at 5 in both cases.
                if (result["data"]["is_new"].AsInt == 1)
                {
                    guideStartPanel.gameObject.SetActive(true);
                    // This is the scroll view's Button, two levels above contentTrans, not bagBtn1
                    // on the viewport. It is enabled only for the guide, and its first tap
                    // disables it again, so the listener stays attached but cannot fire
                    // afterwards.
                    contentTrans.parent.parent.GetComponent<Button>().enabled = true;
                    contentTrans.parent.parent.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        Singleton<ApplicationData>.Instance.hasFinishGuide = 5;
                        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");

                        guidePanel.SetActive(false);
                        contentTrans.parent.parent.GetComponent<Button>().enabled = false;
                    });
                }
                else
                {
                    Singleton<ApplicationData>.Instance.hasFinishGuide = 5;
                }
            }
        });
    }
    // Update is called once per frame
    void Update()
    {
        // The cooldown counts down each frame. With video_cd 30, the button appears about 30
        // seconds after the response. Once the cooldown is at or below zero, the label is reset
        // every frame from redbagGetCount.
        if (redbagCD > 0)
        {
            redbagCD -= Time.deltaTime;
            redbagBtn.gameObject.SetActive(false);
        }
        else
        {
            redbagBtn.gameObject.SetActive(true);

            if (redbagGetCount == 0)
            {
                redbagBtn.transform.GetChild(0).GetComponent<Text>().text = "明日再来";
            }
            else
            {
                redbagBtn.transform.GetChild(0).GetComponent<Text>().text = "立即领取";
            }
        }

        // The diamond clock runs only while diamondGetCount is above zero. When it passes zero,
        // ShowDiamond starts once, and the button then stays as that coroutine leaves it until a
        // claim runs UnShowDiamond.
        if (diamondGetCount > 0)
        {
            diamondTime -= Time.deltaTime;

            if (diamondTime > 0)
            {
                diamondBtn.gameObject.SetActive(false);
            }
            else
            {
                if (!isDiamondShow)
                {
                    isDiamondShow = true;
                    StartCoroutine(ShowDiamond());
                }
            }
        }
        else
        {
            diamondBtn.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        MonoSingleton<EventManager>.Instance.UnRegister("refreshUserInfo", InitUserInfo);
        MonoSingleton<EventManager>.Instance.UnRegister("refreshTaskList", InitTaskList);
    }

    /// <summary>
    /// params object[] lets this method serve both as the EventManager handler and as a direct
    /// call. Fields are filled through SimpleJSON's implicit conversions from JSONNode to float,
    /// int and string.
    /// </summary>
    void InitUserInfo(params object[] para)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").Send(HTTPMethods.Get, "huayuan/user", param, (apiRequest, isSuccess, responseText) => {
            if (isSuccess)
            {
                JSONNode result = JSON.Parse(responseText);
                JSONNode data = result["data"];
                diamondCount = data["zs"];
                cashCount = data["cash"];
                diamondCountText.text = diamondCount.ToString();
                cashCountText.text = data["rp_juan"];
                // Update consumes these fields: redbagGetCount and redbagCD drive the red bag
                // button, and diamondTime and diamondGetCount restart the diamond countdown after
                // each claim.
                redbagGetCount = data["video_zs"];
                rabbitGetCount = data["xiaodongwu"];
                dakaText.text = data["daka"];
                drawText.text = data["choujiang"];
                diamondTime = data["zs_fb_cd"];
                diamondGetCount = data["zs_fb_num"];

                // Hides the draw badge when choujiang is missing or empty.
                if (string.IsNullOrEmpty(data["choujiang"]))
                {
                    drawText.transform.parent.gameObject.SetActive(false);
                }

                // Shows the marker in the garden panel's rabbit slot only when xiaodongwu is
                // non-zero.
                if (rabbitGetCount == 0)
                {
                    transform.parent.Find("gardenPanel/rabbit/2/Image").gameObject.SetActive(false);
                }
                else
                {
                    transform.parent.Find("gardenPanel/rabbit/2/Image").gameObject.SetActive(true);
                }

                redbagCD = data["video_cd"];
                Singleton<ImageLoader>.Instance.LoadImage(data["avatar"], avatarImage, false);
                nameText.text = data["hy_lv"]["lv"] + "级花园";

                // When the cooldown is already zero, the button and its sprite animation are set
                // here at once. Update shows the button and sets the label, but it never starts or
                // stops this animation.
                if (redbagCD == 0)
                {
                    redbagBtn.gameObject.SetActive(true);

                    if (redbagGetCount == 0)
                    {
                        redbagBtn.transform.GetChild(0).GetComponent<Text>().text = "明日再来";
                        redbagBtn.transform.GetComponent<UGUISpriteAnimation>().Stop();
                    }
                    else
                    {
                        redbagBtn.transform.GetChild(0).GetComponent<Text>().text = "立即领取";
                        redbagBtn.transform.GetComponent<UGUISpriteAnimation>().Rewind();
                    }
                }

                // A positive ranking cash value opens the rank panel with its time; zero or a
                // missing value leaves that panel untouched.
                if (data["ranking"]["cash"].AsFloat > 0)
                {
                    transform.parent.Find("rankRedBagPanel").gameObject.SetActive(true);
                    rankRedBagPanel.Instance.time = data["ranking"]["time"];
                    rankRedBagPanel.Instance.Init();
                }

                // fb_today is negated, so redbagCount1 is true when fb_today is false;
                // OnClickRedbagBtn checks redbagCount1 for types other than 1.
                gardenPanel.Instance.redbagTime1 = data["fb_cd"].AsFloat;
                gardenPanel.Instance.redbagCount1 = !data["fb_today"].AsBool;
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    void InitTaskList(params object[] para)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").Send(HTTPMethods.Get, "huayuan/hy_level", param, (apiRequest, isSuccess, responseText) => {
            if (isSuccess)
            {
                JSONNode result = JSON.Parse(responseText);
                JSONNode data = result["data"]["huayuan"];
                JSONNode redata = result["data"];
                leveltext.text = "升级可得";
                level = redata["ready_award"]["lv"];
                count = redata["ready_award"]["award"];
                awardCount = result["data"]["ready_count"];
                // With pending rewards, the bag animates and shows the count badge. Otherwise its
                // animation stops and its rotation is set back to identity.
                if (result["data"]["ready_count"].AsInt > 0)
                {
                    bagBtn.transform.GetComponent<Animation>().Play();
                    bagBtn.transform.GetChild(0).gameObject.SetActive(true);
                    bagBtn.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = result["data"]["ready_count"];
                }
                else
                {
                    bagBtn.transform.localRotation = Quaternion.identity;
                    bagBtn.transform.GetComponent<Animation>().Stop();
                    bagBtn.transform.GetChild(0).gameObject.SetActive(false);
                }

                // Destroy is deferred to the end of the frame, so childCount stays constant and
                // each index is valid during the loop; the old rows disappear after the new ones
                // are added.
                if (contentTrans.childCount > 0)
                {
                    for (int i = 0; i < contentTrans.childCount; i++)
                    {
                        Destroy(contentTrans.GetChild(i).gameObject);
                    }
                }

                // For each row, c_id is 1-based into smallFlowerSprite, so c_id 1 gives index 0.
                // With num 3 and count 10, the fill is 0.3 and the label reads "3/10".
                for (int i = 0; i < data["list"].Count; i++)
                {
                    GameObject go = Instantiate(taskItem, contentTrans);
                    go.transform.GetChild(0).GetComponent<Image>().sprite = gardenPanel.Instance.smallFlowerSprite[(int)data["list"][i]["c_id"] - 1];
                    go.transform.GetChild(1).GetChild(0).GetComponent<Image>().fillAmount = (float)data["list"][i]["num"] / (float)data["list"][i]["count"].AsFloat;
                    go.transform.GetChild(2).GetComponent<Text>().text = data["list"][i]["num"] + "/" + data["list"][i]["count"].AsFloat;
                }
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    /// <summary>
    /// Plays child 0's sprite animation for 1.4 s, swaps it for child 2, and only then allows a
    /// claim.
    /// </summary>
    IEnumerator ShowDiamond()
    {
        diamondBtn.gameObject.SetActive(true);
        diamondBtn.transform.GetChild(0).gameObject.SetActive(true);
        diamondBtn.transform.GetChild(0).GetComponent<UGUISpriteAnimation>().Rewind();
        yield return new WaitForSeconds(1.4f);
        diamondBtn.transform.GetChild(0).gameObject.SetActive(false);
        diamondBtn.transform.GetChild(2).gameObject.SetActive(true);
        canDiamondClick = true;
    }

    /// <summary>
    /// Activates the five diamondTrans1 children and plays child 1's animation for 1.4 s. It then
    /// hides the button and clears isDiamondShow, so Update can show the diamond again when the
    /// next countdown ends.
    /// </summary>
    IEnumerator UnShowDiamond()
    {
        for(int i = 0; i < 5; i++)
        {
            diamondTrans1.GetChild(i).gameObject.SetActive(true);
        }

        diamondBtn.transform.GetChild(2).gameObject.SetActive(false);
        diamondBtn.transform.GetChild(1).gameObject.SetActive(true);

        diamondBtn.transform.GetChild(1).GetComponent<UGUISpriteAnimation>().Rewind();

        yield return new WaitForSeconds(1.4f);

        diamondBtn.gameObject.SetActive(false);
        isDiamondShow = false;
    }

    void OnClickDiamondBtn()
    {
        if (!canDiamondClick)
        {
            return;
        }

        UtilsTools.SetDot("点击-首页-钻石", "");

        // The button is locked before the request goes out so a second tap cannot send a duplicate
        // claim. It is unlocked when ShowDiamond runs again, or when the claim fails.
        canDiamondClick = false;
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("get");
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uid", Singleton<ApplicationData>.Instance.UID);
        // On success, the leaving animation starts and InitUserInfo reloads diamondTime and
        // diamondGetCount for the next round.
        APIRequest.Create("").Send(HTTPMethods.Get, "huayuan/draw_fb", param, (apiRequest, isSuccess, responseText) => {
            if (isSuccess)
            {
                JSONNode result = JSON.Parse(responseText);
                JSONNode data = result["data"];

                StartCoroutine(UnShowDiamond());
                InitUserInfo();
            }
            else
            {
                Debug.LogError("APIRquest Error");
                canDiamondClick = true;
            }
        });
    }

    /// <summary>
    /// Guide.Init is called by name through Invoke after 0.1 s, so renaming that method would stop
    /// the guide from starting without any compile error.
    /// </summary>
    private void OnClickGuideStartBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        guideStartPanel.SetActive(false);
        guidePanel.SetActive(true);
        guidePanel.transform.GetChild(0).gameObject.SetActive(true);
        guidePanel.GetComponent<Guide>().target = guideList[0];
        guidePanel.GetComponent<Guide>().Invoke("Init", 0.1f);
    }

    /// <summary>
    /// The level and count parameters shadow the fields of the same names; the type 1 path reads
    /// neither.
    /// </summary>
    void OnClickBagBtn(int type, int level = 0, float count = 0)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-首页-花园等级", "");
        if (type == 1)
        {
            transform.parent.Find("gardenLevelPanel").gameObject.SetActive(true);
        }
        else
        {
            if (awardCount > 0)
            {
                MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
                transform.parent.Find("levelUpPanel").gameObject.SetActive(true);
                levelUpPanel.Instance.lv = level;
                levelUpPanel.Instance.count = count;
                levelUpPanel.Instance.Init();
            }
            else
            {
                transform.parent.Find("gardenLevelPanel").gameObject.SetActive(true);
            }
        }
    }

    void OnClickMineBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-首页-我的", "");
        transform.parent.Find("minePanel").gameObject.SetActive(true);
    }

    void OnClickSignBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-首页-打卡赚钱", "");
        transform.parent.Find("dakaPanel").gameObject.SetActive(true);
    }

    void OnClickDrawBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-首页-幸运转盘", "");
        transform.parent.Find("drawPanel").gameObject.SetActive(true);
    }

    void OnClickTaskBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-首页-每日任务", "");
        transform.parent.Find("taskPanel").gameObject.SetActive(true);
    }

    /// <summary>
    /// Type 1, the default used by the red bag button, is gated on redbagGetCount. Any other type
    /// is gated on gardenPanel.Instance.redbagCount1. The type is passed on to redbagPanel after
    /// the panel is activated.
    /// </summary>
    public void OnClickRedbagBtn(int type = 1)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        if (type == 1)
        {
            if (redbagGetCount == 0)
            {
                MonoSingleton<DialogPanel>.Instance.showDialog("明日再来领取更多奖励吧～");
            }
            else
            {
                UtilsTools.SetDot("点击-首页-定时领红包", "");
                transform.parent.Find("redbagPanel").gameObject.SetActive(true);
                redbagPanel.Instance.type = type;
            }
        }
        else
        {
            if (gardenPanel.Instance.redbagCount1)
            {
                UtilsTools.SetDot("点击-首页-随机气泡红包", "");
                transform.parent.Find("redbagPanel").gameObject.SetActive(true);
                redbagPanel.Instance.type = type;
            }
            else
            {
                MonoSingleton<DialogPanel>.Instance.showDialog("明日再来领取更多奖励吧～");
            }
        }
    }

    void OnClickInviteBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-首页-邀请入口", "");
        transform.parent.Find("invitePanel").gameObject.SetActive(true);
    }

    void OnClickTixianBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-首页-游戏提现", "");
        transform.parent.Find("tixianPanel").gameObject.SetActive(true);
        // isSelected is cleared before Init every time the panel opens.
        tixianPanel.Instance.isSelected = false;
        tixianPanel.Instance.Init();
    }

    void OnClickSpeedBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-首页-全体加速", "");
        transform.parent.Find("reduceAllTimePanel").gameObject.SetActive(true);
    }

    void OnClickRankBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-首页-排行榜", "");
        transform.parent.Find("rankPanel").gameObject.SetActive(true);
    }

    void OnClickHelpBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-首页-怎么玩", "");
        transform.parent.Find("helpPanel").gameObject.SetActive(true);
    }

    void OnClickAddDiamondBtn()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        UtilsTools.SetDot("点击-首页-代币", "");
        transform.parent.Find("addDiamondPanel").gameObject.SetActive(true);
    }

    /// <summary>
    /// index is 1-based like c_id, so index 1 uses smallFlowerSprite[0].
    /// </summary>
    public void PlayFlowerAni(int index)
    {
        StartCoroutine(playFlowerAni(index));
    }

    public void PlayDiamondAni()
    {
        StartCoroutine(playDiamondAni());
    }

    /// <summary>
    /// Activates all five children in the same frame, unlike the staggered coroutines below.
    /// </summary>
    public void PlayDiamondAni1()
    {
        for (int i = 0; i < 5; i++)
        {
            diamondTrans1.GetChild(i).gameObject.SetActive(true);
        }
    }

    public void PlayCoinAni()
    {
        StartCoroutine(playCoinAni());
    }

    public void PlayCoinAni1()
    {
        StartCoroutine(playCoinAni1());
    }

    /// <summary>
    /// Activates five children 0.03 s apart, so the last appears about 0.12 s after the first. The
    /// three coroutines below use the same pattern on other containers.
    /// </summary>
    IEnumerator playFlowerAni(int index)
    {
        for (int i = 0; i < 5; i++)
        {
            flowerTrans.GetChild(i).GetComponent<Image>().sprite = gardenPanel.Instance.smallFlowerSprite[index - 1];
            flowerTrans.GetChild(i).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.03f);
        }
    }

    IEnumerator playDiamondAni()
    {
        for (int i = 0; i < 5; i++)
        {
            diamondTrans.GetChild(i).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.03f);
        }
    }

    IEnumerator playCoinAni()
    {
        for (int i = 0; i < 5; i++)
        {
            coinTrans.GetChild(i).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.03f);
        }
    }

    IEnumerator playCoinAni1()
    {
        for (int i = 0; i < 5; i++)
        {
            coinTrans1.GetChild(i).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.03f);
        }
    }

    /// <summary>
    /// This overload takes a withdrawal id and is separate from the parameterless button handler.
    /// It calls the native helper and assigns TixianAction. The string handed to that action is
    /// sent as "system", along with uid and tx_id, to tuixy/check_out.
    /// </summary>
    public void OnClickTixianBtn(string tixianID)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");

        NativeHelper.OnGetTixianInfo();
        MonoSingleton<NativeHelperCallBack>.Instance.TixianAction = (data) =>
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("uid", Singleton<ApplicationData>.Instance.UID);
            param.Add("tx_id", tixianID);
            param.Add("system", data);
            APIRequest.Create("").Send(HTTPMethods.Get, "tuixy/check_out", param, (apiRequest, isSuccess, responseText) => {
                if (isSuccess)
                {
                    JSONNode result = JSON.Parse(responseText);
                    JSONNode data1 = result["data"];

                    // Branches on the response's code field, and codes not listed below show
                    // nothing. Codes 200 and 304 also send the same parameters to tuixy/fetch,
                    // whose result is only logged on failure.
                    if (result["code"].AsInt == 200)
                    {
                        transform.parent.Find("tixianTip1Panel").gameObject.SetActive(true);
                        tixianTip1Panel.Instance.count = data1["money"];
                        tixianTip1Panel.Instance.Init();

                        APIRequest.Create("").Send(HTTPMethods.Get, "tuixy/fetch", param, (apiRequest1, isSuccess1, responseText1) => {
                            if (!isSuccess1)
                            {
                                Debug.LogError("APIRquest Error");
                            }
                        });
                    }
                    else if (result["code"].AsInt == 300)
                    {
                        MonoSingleton<DialogPanel>.Instance.showDialog(result["message"]);
                    }
                    else if (result["code"].AsInt == 301)
                    {
                        // Code 301 hands the tip panel the id plus data's cash, money, video and
                        // count before Init.
                        transform.parent.Find("tixianTip2Panel").gameObject.SetActive(true);
                        tixianTip2Panel.Instance.tixianID = tixianID;
                        tixianTip2Panel.Instance.normalCount = data1["cash"];
                        tixianTip2Panel.Instance.videoCount = data1["money"];
                        tixianTip2Panel.Instance.curVideoCount = data1["video"];
                        tixianTip2Panel.Instance.totalVideoCount = data1["count"];
                        tixianTip2Panel.Instance.Init();
                    }
                    else if(result["code"].AsInt == 302)
                    {
                        transform.parent.Find("tixianTip3Panel").gameObject.SetActive(true);
                        tixianTip3Panel.Instance.time = data1["time"];
                    }
                    else if (result["code"].AsInt == 304)
                    {
                        transform.parent.Find("tixianTip4Panel").gameObject.SetActive(true);
                        APIRequest.Create("").Send(HTTPMethods.Get, "tuixy/fetch", param, (apiRequest1, isSuccess1, responseText1) => {
                            if (!isSuccess1)
                            {
                                Debug.LogError("APIRquest Error");
                            }
                        });
                    }
                    else if (result["code"].AsInt == 305)
                    {
                        // For code 305, only the ids "17" and "23" show the server message; every
                        // other id opens tip panel 5.
                        if (tixianID == "17" || tixianID == "23")
                        {
                            MonoSingleton<DialogPanel>.Instance.showDialog(result["message"]);
                        }
                        else
                        {
                            transform.parent.Find("tixianTip5Panel").gameObject.SetActive(true);
                        }
                    }
                    else if (result["code"].AsInt == 306)
                    {
                        // Codes 306 and 307 open the same panel, with type 1 and type 2
                        // respectively, and pass the curr and count values from data.
                        transform.parent.Find("tixianTip6Panel").gameObject.SetActive(true);
                        tixianTip6Panel.Instance.type = 1;
                        tixianTip6Panel.Instance.curr = data1["curr"];
                        tixianTip6Panel.Instance.count = data1["count"];
                        tixianTip6Panel.Instance.init();
                    }
                    else if (result["code"].AsInt == 307)
                    {
                        transform.parent.Find("tixianTip6Panel").gameObject.SetActive(true);
                        tixianTip6Panel.Instance.type = 2;
                        tixianTip6Panel.Instance.curr = data1["curr"];
                        tixianTip6Panel.Instance.count = data1["count"];
                        tixianTip6Panel.Instance.init();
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
