/*
 * Runs a popup that trades a reward video for diamonds. OnEnable shows a banner and loads the
 * remaining video count and award size from huayuan/zs_info into num and the labels. The get
 * button, while num is nonzero, plays a reward video; its close callback reports the view to
 * video/in and claims through huayuan/draw_zs, whose reply opens getDiamondPanel with the award.
 * Stars pulse and the light spins the whole time.
 */
using BestHTTP;
using DG.Tweening;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class addDiamondPanel : MonoBehaviour
{
    private Button closeBtn;
    private Button getBtn;
    private Text countText;
    private Text tipsText;
    private Transform lightTrans;
    private Transform star1Trans;
    private Transform star2Trans;
    private Transform star3Trans;
    /// <summary>
    /// Remaining claims from the server's stop_num; it stays 0 until the first reply, so an early
    /// click gets the come-back-tomorrow message.
    /// </summary>
    private int num;

    private void Awake()
    {
        closeBtn = transform.Find("bg/close").GetComponent<Button>();
        getBtn = transform.Find("bg/get").GetComponent<Button>();
        countText = transform.Find("bg/count").GetComponent<Text>();
        tipsText = transform.Find("bg/tip").GetComponent<Text>();
        lightTrans = transform.Find("bg/light");
        star1Trans = transform.Find("bg/star1");
        star2Trans = transform.Find("bg/star2");
        star3Trans = transform.Find("bg/star3");
        closeBtn.onClick.AddListener(OnClickClose);
        getBtn.onClick.AddListener(OnClickGet);
        // Each star scales to 1 over one second and back, endlessly (-1 loops, Yoyo), giving a
        // pulse.
        star2Trans.DOScale(1, 1).SetLoops(-1, LoopType.Yoyo);
        star1Trans.DOScale(1, 1).SetLoops(-1, LoopType.Yoyo);
        star3Trans.DOScale(1, 1).SetLoops(-1, LoopType.Yoyo);
    }

    private Vector3 rotVec = new Vector3(0, 0, -10);
    private void Update()
    {
        // The angle ignores the axis length, so this turns 100 degrees per second about -z; at 60
        // fps that is about 1.67 degrees a frame.
        lightTrans.Rotate(rotVec, Time.deltaTime * 100);
    }


    private void OnEnable()
    {
        NativeHelper.OnShowBanner(true);
        UtilsTools.SetDot("曝光-看视频领钻石弹窗-", "");
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("uid", ApplicationData.Instance.UID);
        APIRequest.Create("").Send(HTTPMethods.Get, "huayuan/zs_info", data, (apiRequest, isSuccess, responseText) => {
            if (isSuccess)
            {
                JSONNode data = JSON.Parse(responseText)["data"];
                num = data["stop_num"];
                countText.text = "x" + data["award"];
                tipsText.text = $"每晚0点重置视频次数(剩余{num}次)";
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        });
    }

    private void OnClickClose()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        gameObject.SetActive(false);
        NativeHelper.OnShowBanner(false);

        UtilsTools.showInsertVideoDot("1");

        UtilsTools.SetDot("点击-看视频领钻石弹窗-关闭", "");
    }

    private void OnClickGet()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        if (num == 0)
        {
            MonoSingleton<DialogPanel>.Instance.showDialog("明日再来");
            return;
        }
        UtilsTools.SetDot("点击-看视频领钻石弹窗-领取", "");
        NativeHelper.OnShowRewardVideo();
        // Assigned, not added, so this replaces whatever handler another panel left on
        // NativeHelperCallBack; name arrives from the video close and is sent as ad_space_id.
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = (name) => {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("uid", ApplicationData.Instance.UID);
            data.Add("ad_space_id", name);
            data.Add("type", "2");
            data.Add("online_time", ApplicationData.Instance.Time.ToString());
            data.Add("kill_pass", ApplicationData.Instance.CURRENT_LEVEL.ToString());
            // u is 10 to 99; the code is a six-digit random number, then EncryptString of "sb2", u
            // and the UID, then u itself. Type "2" and "sb2" pair here; drawPanel uses 3.
            int u = Random.Range(10, 100);
            data.Add("code", UnityEngine.Random.Range(100000, 1000000).ToString() + UtilsTools.EncryptString("sb2" + u + ApplicationData.Instance.UID) + u);
            APIRequest.Create("").Send(HTTPMethods.Get, "video/in", data, (apiRequest, isSuccess, responseText) => {
                if (!isSuccess)
                {
                    Debug.LogError("APIRquest Error");
                }
            });

            // The claim goes out at once, without waiting for or depending on the video/in reply.
            Dictionary<string, string> data1 = new Dictionary<string, string>();
            data1.Add("uid", ApplicationData.Instance.UID);
            APIRequest.Create("").Send(HTTPMethods.Get, "huayuan/draw_zs", data1, (apiRequest, isSuccess, responseText) => {
                if (isSuccess)
                {
                    JSONNode data = JSON.Parse(responseText)["data"];
                    num = data["stop_num"];
                    tipsText.text = $"每晚0点重置视频次数(剩余{num}次)";

                    // The popup and banner close before getDiamondPanel is activated, given the
                    // award and initialised, in that order.
                    gameObject.SetActive(false);

                    NativeHelper.OnShowBanner(false);
                    transform.parent.Find("getDiamondPanel").gameObject.SetActive(true);
                    getDiamondPanel.Instance.count = data["award"];
                    getDiamondPanel.Instance.Init();
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            });
        };
    }
}
