/*
 * Runs a daily lucky wheel of eight prizes. Init loads choujiang/info into the slots and remaining
 * count, then binds the draw button to OnClickAddChance when a video is needed or to OnClickDraw.
 * A draw calls choujiang/draw, rebinds the button from the reply, and playAni spins to the
 * returned index and opens getAwardPanel. isDrawing stays raised across the video, request and
 * spin, blocking new draws and closing until it clears.
 */
using BestHTTP;
using DG.Tweening;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class drawPanel : MonoBehaviour
{
    /// <summary>
    /// Indexed by prize type minus 1, so server types start at 1.
    /// </summary>
    public Sprite[] awardSprite;
    private Button closeBtn;
    private Button drawBtn;
    private Text tipsText;
    private Text btnText;
    private GameObject videoIconObj;
    private Transform awardTrans;
    private int count;
    public bool isDrawing = false;


    void Awake()
    {
        closeBtn = transform.Find("bg/close").GetComponent<Button>();
        drawBtn = transform.Find("bg/draw").GetComponent<Button>();
        tipsText = transform.Find("bg/draw/tip").GetComponent<Text>();
        btnText = transform.Find("bg/draw/btn").GetComponent<Text>();
        videoIconObj = transform.Find("bg/draw/video").gameObject;
        awardTrans = transform.Find("bg/awardTrans");
      
        closeBtn.onClick.AddListener(OnClickClose);
    }

    private void OnEnable()
    {
        UtilsTools.SetDot("曝光-幸运转盘-", "");
        NativeHelper.OnShowNativeBanner(true);
        Init();
    }

    private void Init()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("uid", ApplicationData.Instance.UID);
        APIRequest.Create("").Send(HTTPMethods.Get, "choujiang/info", data, (apiRequest, isSuccess, responseText) => {
            if (isSuccess)
            {
                JSONNode data = JSONNode.Parse(responseText)["data"];
                // Exactly entries 0 to 7 fill the slots, so awardTrans needs eight children and
                // the list eight entries.
                for (int i = 0; i < 8; i++)
                {
                    awardTrans.GetChild(i).GetComponent<Image>().sprite = awardSprite[(int)data["list"][i]["type"] - 1];
                    awardTrans.GetChild(i).GetChild(0).GetComponent<Text>().text = (string)data["list"][i]["desc"];
                }
                count = data["count"];
                tipsText.text = $"今日剩余{count}次,每日零点更新";
                // Clearing first leaves one handler per refresh; with count 0 none is bound and
                // the button is disabled.
                drawBtn.onClick.RemoveAllListeners();
                if (count > 0)
                {
                    drawBtn.enabled = true;
                    btnText.text = "免费抽奖";
                    // Here jihui 0 means a video must come first; the draw reply signals the same
                    // with is_add 1.
                    if (data["jihui"].AsInt == 0)
                    {
                        videoIconObj.SetActive(true);
                        drawBtn.onClick.AddListener(OnClickAddChance);
                    }
                    else
                    {
                        videoIconObj.SetActive(false);
                        drawBtn.onClick.AddListener(OnClickDraw);
                    }
                }
                else
                {
                    videoIconObj.SetActive(false);
                    drawBtn.enabled = false;
                    btnText.text = "明日再来";
                }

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
        // Closing is ignored mid-draw; otherwise it hides the panel and banner and asks user info
        // and task list to refresh.
        if (isDrawing)
        {
            return;
        }
        gameObject.SetActive(false);
        NativeHelper.OnShowNativeBanner(false);
        MonoSingleton<EventManager>.Instance.Send("refreshUserInfo");
        MonoSingleton<EventManager>.Instance.Send("refreshTaskList");

        UtilsTools.SetDot("点击-幸运转盘-关闭", "");

        UtilsTools.showInsertVideoDot("9");
    }

    private void OnClickDraw()
    {
        if (isDrawing)
        {
            return;
        }
        UtilsTools.SetDot("点击-幸运转盘-抽奖", "2");
        isDrawing = true;
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        // Each spin starts from zero because playAni rotates to an absolute angle.
        awardTrans.localEulerAngles = Vector3.zero;
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("uid", ApplicationData.Instance.UID);
        APIRequest.Create("").Send(HTTPMethods.Get, "choujiang/draw", data, (apiRequest, isSuccess, responseText) => {
            if (isSuccess)
            {
                JSONNode data = JSONNode.Parse(responseText)["data"];
                var index = data["index"];
                count = data["num"];
                tipsText.text = $"今日剩余{count}次,每日零点更新";
                drawBtn.onClick.RemoveAllListeners();
                if (count > 0)
                {
                    drawBtn.enabled = true;
                    btnText.text = "免费抽奖";
                    if (data["is_add"].AsInt == 1)
                    {
                        videoIconObj.SetActive(true);
                        drawBtn.onClick.AddListener(OnClickAddChance);
                    }
                    else
                    {
                        videoIconObj.SetActive(false);
                        drawBtn.onClick.AddListener(OnClickDraw);
                    }
                }
                else
                {
                    videoIconObj.SetActive(false);
                    drawBtn.enabled = false;
                    btnText.text = "明日再来";
                }
                // hua is passed as the flower id; the button is already rebound before the spin
                // starts.
                StartCoroutine(playAni((int)index, (int)data["type"], (float)data["award"], (int)data["hua"]));
            }
            else
            {
                Debug.LogError("APIRquest Error");
                // Clearing the flag on failure lets the player try again.
                isDrawing = false;
            }
        });
    }

    /// <summary>
    /// Unlike OnClickDraw, the click sound plays before the busy check.
    /// </summary>
    private void OnClickAddChance()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        if (isDrawing)
        {
            return;
        }
        UtilsTools.SetDot("点击-幸运转盘-抽奖", "1");
        isDrawing = true;
        NativeHelper.OnShowRewardVideo();
        MonoSingleton<NativeHelperCallBack>.Instance.onVideoCloseAction = (name) => {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("uid", ApplicationData.Instance.UID);
            data.Add("ad_space_id", name);
            data.Add("type", "3");
            data.Add("online_time", ApplicationData.Instance.Time.ToString());
            data.Add("kill_pass", ApplicationData.Instance.CURRENT_LEVEL.ToString());
            int u = UnityEngine.Random.Range(10, 100);
            data.Add("code", UnityEngine.Random.Range(100000, 1000000).ToString() + UtilsTools.EncryptString("sb3" + u + ApplicationData.Instance.UID) + u);
            APIRequest.Create("").Send(HTTPMethods.Get, "video/in", data, (apiRequest1, isSuccess1, responseText1) => {
                if (!isSuccess1)
                {
                    Debug.LogError("APIRquest Error");
                }
            });

            Dictionary<string, string> data1 = new Dictionary<string, string>();
            data1.Add("uid", ApplicationData.Instance.UID);

            
            // A granted chance clears isDrawing before calling OnClickDraw, which would otherwise
            // return at its guard.
            APIRequest.Create("").Send(HTTPMethods.Get, "choujiang/add", data1, (apiRequest, isSuccess, responseText) => {
                if (isSuccess)
                {
                    JSONNode data = JSONNode.Parse(responseText)["data"];
                    isDrawing = false;
                    OnClickDraw();
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                    isDrawing = false;
                }
            });
            
        };
    }

    private IEnumerator playAni(int index,int type, float count, int flowerID)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("draw");
        // Target z is -3600 + index × 45: ten clockwise turns, then 45 degrees per slot back, e.g.
        // index 3 gives -3465, resting at 135. FastBeyond360 keeps the full turns.
        awardTrans.DORotate(new Vector3(0, 0, -3600 + index * 45), 4.2f, RotateMode.FastBeyond360).SetEase(Ease.InOutCirc);
        // Waits the tween's 4.2 seconds before releasing the flag and showing the prize.
        yield return new WaitForSeconds(4.2f);
        isDrawing = false;
        // The award panel is activated before its fields are set, and Init runs last.
        transform.parent.Find("getAwardPanel").gameObject.SetActive(true);
        getAwardPanel.Instance.awardType = type;
        getAwardPanel.Instance.count = count;
        getAwardPanel.Instance.flowerID = flowerID;
        getAwardPanel.Instance.isShowRank = false;
        getAwardPanel.Instance.Init();
    }
}
