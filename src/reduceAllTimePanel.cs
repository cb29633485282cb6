/*
 * A popup that speeds up all flowers at once. Each time it is enabled, it fetches
 * "huayuan/all_speed_info", shows the minutes saved and the video uses left, and stores that count
 * in num and the speed flag in needReduce. The reduce button checks those two fields before it
 * plays a rewarded video. When the video closes, it reports the view with type "10" and calls
 * "huayuan/speed" with loc "-1". If ids come back, it copies them into gardenPanel.speedGardenList
 * and sends a "playSpeedAni" event; if none come back, it shows the server message. Update spins a
 * light graphic on every frame.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class reduceAllTimePanel : MonoBehaviour
{
    private Button closeBtn;
    private Button reduceBtn;
    private Text desText;
    private Text tipsText;
    private Transform lightTrans;
    /// <summary>
    /// Video uses left, from the last info reply; 0 blocks the reduce button. Until the first reply
    /// arrives it keeps its earlier value (0 on first show), so an early click is treated as no
    /// uses left.
    /// </summary>
    private int num;
    /// <summary>
    /// Mirrors the info reply's speed flag. When it is false, the button closes the panel and tells
    /// the player to plant flowers instead of playing a video.
    /// </summary>
    private bool needReduce;
    /// <summary>
    /// Rotate(axis, angle) uses only the direction of this axis, so the light turns about the z
    /// axis at 100 degrees per second.
    /// </summary>
    private Vector3 rotVec = new Vector3(0, 0, -10f);

    private void Awake()
    {
        closeBtn = transform.Find("bg/close").GetComponent<Button>();
        reduceBtn= transform.Find("bg/reduce").GetComponent<Button>();
        desText = transform.Find("bg/des").GetComponent<Text>();
        tipsText = transform.Find("bg/tip").GetComponent<Text>();
        lightTrans = transform.Find("bg/light");
        closeBtn.onClick.AddListener(OnClickClose);
        reduceBtn.onClick.AddListener(OnClickReduce);
    }
    
    private void OnEnable()
    {
        NativeHelper.OnShowBanner(true);
        UtilsTools.SetDot("曝光-全体加速弹窗-");
        Dictionary<string, string> dataDic = new Dictionary<string, string>();
        dataDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "huayuan/all_speed_info", dataDic,
            (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)//成功收到消息
                {
                    JSONNode node = JSON.Parse(responseText)["data"];
                    // The sec value sits between rich-text size tags, so the number shows at size
                    // 44 inside the sentence.
                    desText.text = "全部花朵成熟时间缩短<size=44>" + node["sec"] + "</size>分钟";
                    num = node["stop_num"];
                    tipsText.text = "每晚0点重置视频次数(剩余" + num + "次)";
                    // SimpleJSON converts the node to a bool here; the branches copy that value
                    // into needReduce.
                    if(node["speed"])
                    {
                        needReduce = true;
                    }
                    else
                    {
                        needReduce = false;
                    }
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            }
        );
    }

    private void Update()
    {
        lightTrans.Rotate(rotVec, Time.deltaTime * 100f);
    }

    private void OnClickClose()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        gameObject.SetActive(false);
        NativeHelper.OnShowBanner(false);
        UtilsTools.SetDot("点击-全体加速-关闭");
        UtilsTools.showInsertVideoDot("8");
    }

    private void OnClickReduce()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        // The use count is checked first, so with zero uses the player sees the come-back-tomorrow
        // dialog even when nothing could be sped up, and the panel stays open.
        if (num == 0)
        {
            MonoSingleton<DialogPanel>.Instance.showDialog("明日再来");
            return;
        }
        if(!needReduce)
        {
            gameObject.SetActive(false);
            NativeHelper.OnShowBanner(false);
            MonoSingleton<DialogPanel>.Instance.showDialog("没有可加速的鲜花，快去种花吧～");
            return;
        }
        UtilsTools.SetDot("点击-全体加速-看视频加速");
        NativeHelper.OnShowRewardVideo();
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = (str) =>
        {
            Dictionary<string, string> dataDic = new Dictionary<string, string>();
            dataDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
            dataDic.Add("ad_space_id", str);
            dataDic.Add("type", "10");
            dataDic.Add("online_time", Singleton<ApplicationData>.Instance.Time.ToString());
            dataDic.Add("kill_pass", Singleton<ApplicationData>.Instance.CURRENT_LEVEL.ToString());
            // This local num hides the field num. It only feeds the code parameter and does not
            // change the remaining use count.
            int num = Random.Range(10, 100);
            dataDic.Add("code", Random.Range(100000, 1000000) + UtilsTools.EncryptString("sb10" + num + Singleton<ApplicationData>.Instance.UID) + num);
            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "video/in", dataDic,
                (apiRequest, isSuccess, responseText) =>
                {
                    if (!isSuccess)
                    {
                        Debug.LogError("APIRquest Error");
                        return;
                    }
                }
            );
            Dictionary<string, string> dataDic1 = new Dictionary<string, string>();
            dataDic1.Add("uid", Singleton<ApplicationData>.Instance.UID);
            dataDic1.Add("loc", "-1");
            APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "huayuan/speed", dataDic1,
                (apiRequest, isSuccess, responseText) =>
                {
                    if (isSuccess)//成功收到消息
                    {
                        JSONNode node = JSON.Parse(responseText);
                        JSONNode data = node["data"];
                        // With one or more ids, speedGardenList is cleared and refilled in reply
                        // order, and the top-level message goes with the event. With none, only
                        // the message dialog shows. The panel closes in both cases.
                        if(data["ids"].Count > 0)
                        {
                            gardenPanel.Instance.speedGardenList.Clear();
                            for (int i = 0;i< data["ids"].Count;i++)
                            {
                                gardenPanel.Instance.speedGardenList.Add(data["ids"][i]);
                            }
                            MonoSingleton<EventManager>.Instance.Send("playSpeedAni", new object[] { (string)node["message"] });
                        }
                        else
                        {
                            MonoSingleton<DialogPanel>.Instance.showDialog(node["message"]);
                        }
                        gameObject.SetActive(false);
                        NativeHelper.OnShowBanner(false);
                    }
                    else
                    {
                        Debug.LogError("APIRquest Error");
                    }
                }
            );
        };
    }
}
