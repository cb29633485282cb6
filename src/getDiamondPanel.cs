/*
 * Diamond reward popup. A caller sets count and calls Init, which turns the banner on and shows
 * the amount. Closing plays a sound, hides the panel, turns the banner off, starts the main
 * panel's diamond animation and asks listeners to refresh user info. Awake wires the button and
 * starts endless star pulses, and Update spins two lights in opposite directions.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class getDiamondPanel : MonoBehaviour
{
    public static getDiamondPanel Instance;
    private Vector3 rotVec = new Vector3(0, 0, -10);
    private Text countText;
    private Button closeBtn;

    private Transform lightTrans;
    private Transform lightTrans1;

    private Transform star1Trans;
    private Transform star2Trans;
    private Transform star3Trans;

    public int count = 0;

    void Awake()
    {
        Instance = this;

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
        // The negated angle turns the second light the other way at the same 100 degrees per
        // second.
        lightTrans1.Rotate(rotVec, -Time.deltaTime * 100);
    }

    public void Init()
    {
        NativeHelper.OnShowBanner(true);
        countText.text = "x" + count;
    }


    void OnClickClose()
    {
        AudioManager.Instance.PlayEffectAudio("get");
        gameObject.SetActive(false);

        NativeHelper.OnShowBanner(false);

        mainPanel.Instance.PlayDiamondAni();
        EventManager.Instance.Send("refreshUserInfo");
        UtilsTools.showInsertVideoDot("11");
    }
}
