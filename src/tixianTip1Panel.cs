/*
 * Shows the withdrawal success message. A caller sets count and then calls Init to write it into
 * the text. Either button sends the refresh events for the withdrawal, invite and rank views,
 * calls UtilsTools.showInsertVideoDot with "20" and hides the panel.
 */
using BestHTTP;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
public class tixianTip1Panel : MonoBehaviour
{
    //单例
    public static tixianTip1Panel Instance;

    private Button closeBtn;
    private Button knowBtn;
    private Text destext;

    public float count;

    void Awake()
    {
        Instance = this;
        closeBtn = transform.Find("bg/close").GetComponent<Button>();
        knowBtn = transform.Find("bg/know").GetComponent<Button>();
        destext = transform.Find("bg/des").GetComponent<Text>();

        closeBtn.onClick.AddListener(OnClickClose);
        knowBtn.onClick.AddListener(OnClickClose);
    }

    /// <summary>
    /// count is read here, so it must be assigned before Init is called.
    /// </summary>
    public void Init()
    {
        destext.text = "恭喜您成功提现<color=#FF4E63>" + count + "元现金</color>，已直接打款到微信～";
    }

    private void OnClickClose()
    {
        AudioManager.Instance.PlayEffectAudio("click");

        EventManager.Instance.Send("refreshTixianInfo");
        EventManager.Instance.Send("refreshInviteInfo");
        EventManager.Instance.Send("refreshRankInfo");
        UtilsTools.showInsertVideoDot("20");
        gameObject.SetActive(false);
    }
}
