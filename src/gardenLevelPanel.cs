/*
 * Shows the garden-level panel. Each time it is enabled, it asks the server for the player's
 * garden level and rebuilds two scrolling lists from the reply. The first list shows flower
 * collection tasks with progress bars. The second shows level reward cards whose look and click
 * behaviour depend on a status code. Start caches child references and loads the two item prefabs.
 * Claimable cards hand their level and amount to levelUpPanel, and closing the panel hides it and
 * turns the native banner back off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class gardenLevelPanel : MonoBehaviour
{
    /// <summary>
    /// Index 0 is the button sprite for an unfinished task and index 1 is the sprite for a finished
    /// one.
    /// </summary>
    public Sprite[] btnSprite;

    /// <summary>
    /// Index 1 of sprites1 and sprites2 marks level cards below the current level, and sprites3
    /// holds one card background per status.
    /// </summary>
    public Sprite[] sprites1;
    public Sprite[] sprites2;
    public Sprite[] sprites3;

    private Transform levelTrans;

    Button closeBtn, jixuBtn;
    Text levelText, countText;

    private Transform contentTrans;
    private GameObject gardenLevelItem;

    private GameObject levelItem;

    int level;

    // Start is called before the first frame update
    void Start()
    {
        closeBtn = transform.Find("bg/close").GetComponent<Button>();
        jixuBtn = transform.Find("bg/Button").GetComponent<Button>();
        levelText = transform.Find("bg/level").GetComponent<Text>();
        countText = transform.Find("bg/awardCount").GetComponent<Text>();
        contentTrans = transform.Find("bg/Scroll View/Viewport/Content");
        levelTrans = transform.Find("bg/Scroll View (1)/Viewport/Content");

        gardenLevelItem = Resources.Load<GameObject>("Prefabs/Items/gardenLevelItem");
        levelItem = Resources.Load<GameObject>("Prefabs/Items/levelItem");
        closeBtn.onClick.AddListener(OnClickClose);
        jixuBtn.onClick.AddListener(OnClickClose);
    }

    /// <summary>
    /// The native banner shown here is hidden again in OnClickClose.
    /// </summary>
    private void OnEnable()
    {
        NativeHelper.OnShowNativeBanner(true);
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("uid", Singleton<ApplicationData>.Instance.UID);
        // This is a GET with the player's uid, and the UI is filled in only inside the callback
        // once the reply arrives.
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "huayuan/hy_level", parameters, (apiRequest, isSuccess, responseText) =>
        {
            if (isSuccess)
            {
                var data = SimpleJSON.JSON.Parse(responseText);
                var item = data["data"]["huayuan"];
                var item1 = data["data"];
                level = item["level"];
                levelText.text = "· 当前花园等级:" + item["level"] + "级 ·";
                countText.text = "收获以下可获得" + item["up_money"] + "元";
                // Destroy is deferred to the end of the frame, so childCount does not shrink
                // during the loop and every old item is reached by index.
                if (contentTrans.childCount > 0)
                {
                    for (int j = 0; j < contentTrans.childCount; j++)
                    {
                        Destroy(contentTrans.GetChild(j).gameObject);
                    }
                }
                for (int i = 0; i < item["list"].Count; i++)
                {
                    GameObject itemObj = Instantiate(gardenLevelItem, contentTrans);
                    // c_id is 1-based, so c_id 3 selects element 2 of smallFlowerSprite.
                    itemObj.transform.GetChild(0).GetComponent<Image>().sprite = gardenPanel.Instance.smallFlowerSprite[item["list"][i]["c_id"] - 1];
                    itemObj.transform.GetChild(1).GetComponent<Text>().text = item["list"][i]["name"];
                    // The progress fill is num divided by count, so 2 of 5 gives 0.4.
                    itemObj.transform.GetChild(2).GetChild(0).GetComponent<Image>().fillAmount = (float)item["list"][i]["num"] / item["list"][i]["count"].AsFloat;
                    itemObj.transform.GetChild(2).GetChild(1).GetComponent<Text>().text = item["list"][i]["num"] + "/" + item["list"][i]["count"].AsFloat;

                    // An unfinished task gets a button that just closes the panel, and its
                    // listeners are cleared first so close is the only action.
                    if (item["list"][i]["num"].AsInt < item["list"][i]["count"].AsInt)
                    {
                        itemObj.transform.GetChild(3).GetComponent<Button>().onClick.RemoveAllListeners();
                        itemObj.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(OnClickClose);
                        itemObj.transform.GetChild(3).GetComponent<Image>().sprite = btnSprite[0];
                    }
                    else
                    {
                        itemObj.transform.GetChild(3).GetComponent<Image>().sprite = btnSprite[1];
                        itemObj.transform.GetChild(3).GetComponent<Button>().enabled = false;
                    }
                }
                if (levelTrans.childCount > 0)
                {
                    for (int j = 0; j < levelTrans.childCount; j++)
                    {
                        Destroy(levelTrans.GetChild(j).gameObject);
                    }
                }
                for (int i = 0; i < item1["ready_list"].Count; i++)
                {
                    GameObject itemObj = Instantiate(levelItem, levelTrans);
                    itemObj.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>().text = item1["ready_list"][i]["lv"];
                    // With the current level at 5, cards for lv 1 to 4 get the alternate sprites
                    // and lv 5 itself does not.
                    if (level > item1["ready_list"][i]["lv"])
                    {
                        itemObj.transform.GetChild(0).GetComponent<Image>().sprite = sprites1[1];
                        itemObj.transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite = sprites2[1];
                    }

                    // Status 1 makes the card claimable, and statuses 2 and 3 only change the
                    // background. Any other value keeps the prefab's sprite.
                    switch (item1["ready_list"][i]["status"].AsInt)
                    {
                        case 1:
                            itemObj.GetComponent<Image>().sprite = sprites3[0];
                            itemObj.GetComponent<Button>().enabled = true;
                            // The values are copied into locals because the lambda would otherwise
                            // capture the shared loop variable i and read it only after the loop
                            // ends.
                            var level1 = item1["ready_list"][i]["lv"];
                            var count = item1["ready_list"][i]["award"];
                            itemObj.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                OnClickRedbag(level1, count);
                            });
                            itemObj.transform.GetChild(3).gameObject.SetActive(true);
                            itemObj.transform.GetChild(3).GetComponent<Text>().text = "¥" + item1["ready_list"][i]["award"];
                            itemObj.transform.GetChild(2).gameObject.SetActive(true);
                            // Child 2 bobs upward by 120 units every half second, repeating
                            // without end.
                            itemObj.transform.GetChild(2).DOLocalMoveY(120, 0.5f).SetLoops(-1);
                            break;
                        case 2:
                            itemObj.GetComponent<Image>().sprite = sprites3[1];
                            break;
                        case 3:
                            itemObj.GetComponent<Image>().sprite = sprites3[2];
                            break;
                    }

                    // The current-level card gets the claimable background and its award text, but
                    // this branch adds no click handler.
                    if (item1["ready_list"][i]["curr"])
                    {
                        itemObj.GetComponent<Image>().sprite = sprites3[0];
                        itemObj.transform.GetChild(3).gameObject.SetActive(true);
                        itemObj.transform.GetChild(3).GetComponent<Text>().text = "¥" + item1["ready_list"][i]["award"];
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
    /// The target panel is activated first, and its lv and count fields are set before Init so that
    /// Init can read them.
    /// </summary>
    private void OnClickRedbag(int level, float count)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        transform.parent.Find("levelUpPanel").gameObject.SetActive(true);
        levelUpPanel.Instance.lv = level;
        levelUpPanel.Instance.count = count;
        levelUpPanel.Instance.Init();
    }

    private void OnClickClose()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        gameObject.SetActive(false);
        NativeHelper.OnShowNativeBanner(false);
        // Closing always sends the same "2" marker, whichever button triggered it.
        UtilsTools.showInsertVideoDot("2");
    }
}
