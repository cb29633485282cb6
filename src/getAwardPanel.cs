/*
 * Reward popup. A caller sets awardType, count and flowerID, then calls Init, which turns the
 * banner on and picks the icon and label. The close button plays the matching sound and main-panel
 * animation, hides the panel, turns the banner off, optionally opens the rank panel and broadcasts
 * refresh events. Awake wires the button and starts endless star pulses, and Update spins two
 * light rays in opposite directions. Instance holds the most recently awakened panel.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class getAwardPanel : MonoBehaviour
{
    public static getAwardPanel Instance;
    private Vector3 rotVec = new Vector3(0, 0, -10);
    private Text countText;
    private Button closeBtn;

    public Sprite[] awardSprite;

    private Transform lightTrans;
    private Transform lightTrans1;

    private Transform star1Trans;
    private Transform star2Trans;
    private Transform star3Trans;

    /// <summary>
    /// Selects the branch in both Init and OnClickClose. Only 1 to 4 are handled; any other value
    /// leaves the icon and text unchanged and plays no animation on close.
    /// </summary>
    public int awardType = 0;
    /// <summary>
    /// One-based. Init reads gardenPanel's sprite at flowerID - 1, so it must be at least 1 when
    /// awardType is 3.
    /// </summary>
    public int flowerID = 0;
    public float count = 0;

    public bool isShowRank = false;


    Image awardImage;

    void Awake()
    {
        Instance = this;
        awardImage = transform.Find("diamond").GetComponent<Image>();
        countText = transform.Find("Text").GetComponent<Text>();
        closeBtn = transform.Find("Button").GetComponent<Button>();
        lightTrans = transform.Find("light");
        lightTrans1 = transform.Find("light1");


        star1Trans = transform.Find("star1");
        star2Trans = transform.Find("star2");
        star3Trans = transform.Find("star3");

        closeBtn.onClick.AddListener(OnClickClose);
        star2Trans.DOScale(1f, 1).SetLoops(-1, LoopType.Yoyo);
        star1Trans.DOScale(1f, 1).SetLoops(-1, LoopType.Yoyo);
        star3Trans.DOScale(1f, 1).SetLoops(-1, LoopType.Yoyo);
    }


    void Update()
    {
        lightTrans.Rotate(rotVec, Time.deltaTime * 100f);
        lightTrans1.Rotate(rotVec, -Time.deltaTime * 100);
    }

    public void Init()
    {
        NativeHelper.OnShowBanner(true);
        if (awardType == 1)
        {
            awardImage.sprite = awardSprite[0];
            countText.text = "x" + count;
       
        }
        else if (awardType == 2)
        {
            awardImage.sprite = awardSprite[1];
            // Shows the raw amount, then count divided by 10000 and rounded to two places in
            // smaller tinted text; for example, count 12345 gives +12345 and ≈1.23.
            countText.text = "+" + count + "\n<size=32><color=#FFE386>≈" +
                             Math.Round(count / 10000f, 2) + "<size=24>元</size></color></size>";
        }
        else if (awardType == 3)
        {
            awardImage.sprite = gardenPanel.Instance.smallFlowerSprite[flowerID - 1];
            countText.text = "x" + count;
             
        }
        else if (awardType == 4)
        {
            awardImage.sprite = awardSprite[1];
            countText.text = "+" + count + "\n<size=32><color=#FFE386>≈" +
                             Math.Round(count / 10000f, 2) + "<size=24>元</size></color></size>";
        }
    }


    void OnClickClose()
    {
        if (awardType == 1)
        {
            AudioManager.Instance.PlayEffectAudio("get");
            mainPanel.Instance.PlayDiamondAni();
        }
        else if (awardType == 2)
        {
            AudioManager.Instance.PlayEffectAudio("coin");
            mainPanel.Instance.PlayCoinAni();
        }
        else if (awardType == 3)
        {
            AudioManager.Instance.PlayEffectAudio("get");
            mainPanel.Instance.PlayFlowerAni(flowerID);
        }
        else if (awardType == 4)
        {
            AudioManager.Instance.PlayEffectAudio("coin");
            mainPanel.Instance.PlayCoinAni1();
        }

        gameObject.SetActive(false);

        NativeHelper.OnShowBanner(false);

        // The rank panel is looked up by name as a sibling under this panel's parent.
        if (isShowRank)
        {
            transform.parent.Find("rankPanel").gameObject.SetActive(true);
        }

        EventManager.Instance.Send("refreshUserInfo");
        EventManager.Instance.Send("refreshTaskList");
        UtilsTools.showInsertVideoDot("11");
    }
}
