/*
 * A seed picker that slides up over the garden. Init turns planting on, lifts gardenPanel and the
 * seed sheet, queues the empty plots with CheckGardenStatus and loads the seed buttons from
 * "huayuan/cangku". Choosing a seed sends "huayuan/put" for the plot at the head of the queue. On
 * success, PlayAni plays a planting effect, sets that plot to status 5, dequeues it and turns
 * planting back on. canSeed blocks new plants and closing while a plant is in progress, and
 * canClick blocks closing until the slide-in finishes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class seedPanel : MonoBehaviour
{
    public static seedPanel Instance;
    /// <summary>
    /// The plot index where the queue starts: plots from this index to 8 are queued first, then 0
    /// up to it.
    /// </summary>
    public int curPointGardenID;
    private Button closeBtn1;
    private Button closeBtn2;
    private RectTransform seedTrans;
    private Transform seedGrid;
    /// <summary>
    /// False when any plot has child 1 or child 2 active. It only picks which message shows when no
    /// plot can be planted.
    /// </summary>
    private bool isAllUnLock;
    private Vector3 originalVec;
    /// <summary>
    /// The sheet rises 540 units from originalVec; every close path moves it back to originalVec.
    /// </summary>
    private Vector3 offestVec = new Vector3(0, 540, 0);
    private bool canClick;
    public bool canSeed;

    private void Awake()
    {
        Instance = this;
        closeBtn1 = transform.GetComponent<Button>();
        closeBtn2 = transform.Find("bg/close").GetComponent<Button>();
        seedTrans = transform.Find("bg").GetComponent<RectTransform>();
        seedGrid = transform.Find("bg/seedgrid");
        closeBtn1.onClick.AddListener(OnClickClose);
        closeBtn2.onClick.AddListener(OnClickClose);
        originalVec = seedTrans.localPosition;
    }
    /// <summary>
    /// Indices of the plots that can be planted, in visiting order. The head is the plot the put
    /// request targets.
    /// </summary>
    private Queue<int> gardenList = new Queue<int>();

    public void Init()
    {
        canSeed = true;
        canClick = false;
        transform.parent.Find("gardenPanel").DOLocalMoveY(270f, 0.3f);
        // canClick turns true only when the 0.5 second move completes, so close clicks during the
        // slide-in are ignored.
        seedTrans.DOLocalMove(originalVec + offestVec, 0.5f).OnComplete(() =>
        {
            canClick = true;
        });
        CheckGardenStatus();
        InitCount();
    }

    /// <summary>
    /// 根据当前状态初始化界面
    /// </summary>
    private void InitCount()
    {
        Dictionary<string, string> dataDic = new Dictionary<string, string>();
        dataDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "huayuan/cangku", dataDic,
            (apiRequest, isSuccess, responseText) =>
            {

                if (isSuccess)//成功收到消息
                {
                    JSONNode node = JSON.Parse(responseText)["data"];
                    int backpackCount = node["backpack"].Count;
                    // Entry i fills seedGrid child i, so the grid needs at least as many children
                    // as the backpack has entries.
                    for (int i = 0;i< backpackCount;i++)
                    {
                        int flowerID = node["backpack"][i]["c_id"];
                        int shengyu = node["backpack"][i]["shengyu"];
                        string flowername = node["backpack"][i]["c_name"];

                        seedGrid.GetChild(i).name = flowerID.ToString();
                        seedGrid.GetChild(i).GetChild(1).GetComponent<Text>().text = "今日剩" + shengyu + "次";
                        // InitCount runs again after every successful plant, so old listeners are
                        // removed first; otherwise each refresh would add another handler to the
                        // same button.
                        seedGrid.GetChild(i).GetComponent<Button>().onClick.RemoveAllListeners();
                        seedGrid.GetChild(i).GetComponent<Button>().onClick.AddListener(() =>
                        {
                            // shengyu is captured when the list refreshes, so the button checks
                            // that cached count, not a fresh value from the server.
                            if(shengyu > 0)
                            {
                                OnPlantFlower(flowerID);
                            }
                            else
                            {
                                MonoSingleton<DialogPanel>.Instance.showDialog("今日" + flowername + "种植次数已用完，选择其他种子吧～");
                            }
                        });
                    }
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                }
            }
        );
    }

    /// <summary>
    /// 1，检查花园解锁情况  2，检查花园是否有鲜花  3，排队列
    /// </summary>
    private void CheckGardenStatus()
    {
        isAllUnLock = true;
        gardenList.Clear();
        for(int i = 0;i< 9;i++)
        {
            // A plot with child 1 or child 2 active counts as still locked for the choice of
            // message.
            if (gardenPanel.Instance.gardenTrans[i].GetChild(1).gameObject.activeInHierarchy||
                gardenPanel.Instance.gardenTrans[i].GetChild(2).gameObject.activeInHierarchy)
            {
                isAllUnLock = false;
            }
        }

        // Two passes give a wrap-around order: with curPointGardenID 6, the queue visits 6, 7, 8
        // and then 0 to 5, skipping any plot with child 1, 2 or 4 active.
        for (int i = 0; i < 9; i++)
        {
            if(i >= curPointGardenID)
            {
                if (!gardenPanel.Instance.gardenTrans[i].GetChild(1).gameObject.activeInHierarchy &&
                    !gardenPanel.Instance.gardenTrans[i].GetChild(2).gameObject.activeInHierarchy &&
                    !gardenPanel.Instance.gardenTrans[i].GetChild(4).gameObject.activeInHierarchy)
                {
                    gardenList.Enqueue(i);
                }
            }
        }
        for (int i = 0; i < 9; i++)
        {
            if (i < curPointGardenID)
            {
                if (!gardenPanel.Instance.gardenTrans[i].GetChild(1).gameObject.activeInHierarchy &&
                       !gardenPanel.Instance.gardenTrans[i].GetChild(2).gameObject.activeInHierarchy &&
                       !gardenPanel.Instance.gardenTrans[i].GetChild(4).gameObject.activeInHierarchy)
                {
                    gardenList.Enqueue(i);
                }
            }
        }
    }

    private void OnPlantFlower(int flowerID)
    {
        if (!canSeed)
            return;
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        canSeed = false;
        // With no plot free, the panel shows the matching message, restores canSeed and slides
        // both panels back before it deactivates.
        if(gardenList.Count == 0)
        {
            if(isAllUnLock)
            {
                MonoSingleton<DialogPanel>.Instance.showDialog("先收获鲜花再去种植吧～");
            }
            else
            {
                MonoSingleton<DialogPanel>.Instance.showDialog("先解锁土地再去种植吧～");
            }
            canSeed = true;
            transform.parent.Find("gardenPanel").DOLocalMoveY(0, 0.3f);
            seedTrans.DOLocalMove(originalVec, 0.5f).OnComplete(() =>
            {
                gameObject.SetActive(false);
                DOTween.Kill(seedTrans);
            });
            return;
        }
        Dictionary<string, string> dataDic = new Dictionary<string, string>();
        dataDic.Add("uid", Singleton<ApplicationData>.Instance.UID);
        // Peek leaves the plot at the head; PlayAni dequeues it once the animation has run.
        dataDic.Add("loc", gardenList.Peek().ToString());
        dataDic.Add("c_id", flowerID.ToString());
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "huayuan/put", dataDic,
            (apiRequest, isSuccess, responseText) =>
            {
                if (isSuccess)//成功收到消息
                {
                   JSONNode node = JSON.Parse(responseText)["data"];
                    int i = gardenList.Peek();
                    // CheckGardenStatus rebuilds the queue before PlayAni changes the plot, so the
                    // planted plot still counts as empty. With the plots unchanged, the rebuild
                    // keeps the same order, and PlayAni's Dequeue then removes that plot.
                    StartCoroutine(PlayAni(i,flowerID));
                    CheckGardenStatus();
                    InitCount();
                }
                else
                {
                    Debug.LogError("APIRquest Error");
                    // On failure only canSeed is restored, so the player can choose a seed again;
                    // the queue is left as it was.
                    canSeed = true;
                }
            }
        );
    }

    private IEnumerator PlayAni(int index,int flowerID)
    {
        // Child 11 holds a sprite animation that is rewound and shown for 0.25 seconds before the
        // plot changes.
        gardenPanel.Instance.gardenTrans[index].GetChild(11).gameObject.SetActive(true);
        gardenPanel.Instance.gardenTrans[index].GetChild(11).GetComponent<UGUISpriteAnimation>().Rewind();
        yield return new WaitForSeconds(0.25f);
        gardenPanel.Instance.gardenTrans[index].GetChild(11).gameObject.SetActive(false);
        // If the previously selected plot has child 4 active, it is redrawn with status 4 before
        // the selection moves to the new plot.
        if(gardenPanel.Instance.gardenTrans[gardenPanel.Instance.curSelectGardenID].GetChild(4).gameObject.activeInHierarchy)
        {
            gardenPanel.Instance.ChangeGardenStatus(gardenPanel.Instance.gardenTrans[gardenPanel.Instance.curSelectGardenID], 4, -1, gardenPanel.Instance.curSelectGardenID);
        }
       
        gardenPanel.Instance.curSelectGardenID = index;
        gardenPanel.Instance.ChangeGardenStatus(gardenPanel.Instance.gardenTrans[index], 5, -1, index, flowerID, true);
        gardenList.Dequeue();
        canSeed = true;
        // While hasFinishGuide is not 5, the guide moves to its next step, aimed at guideList[2]
        // after 0.3 seconds, and the sheet closes by itself. Otherwise the sheet stays open for
        // more planting.
        if (Singleton<ApplicationData>.Instance.hasFinishGuide != 5)
        {
            mainPanel.Instance.guidePanel.transform.GetChild(1).gameObject.SetActive(false);
            mainPanel.Instance.guidePanel.transform.GetChild(2).gameObject.SetActive(true);
            mainPanel.Instance.guidePanel.GetComponent<Guide>().target = mainPanel.Instance.guideList[2];
            mainPanel.Instance.guidePanel.GetComponent<Guide>().Invoke("Init", 0.3f);
            this.transform.parent.Find("gardenPanel").DOLocalMoveY(0, 0.3f);
            seedTrans.DOLocalMove(originalVec, 0.5f).OnComplete(() =>
            {
                gameObject.SetActive(false);
                DOTween.Kill(seedTrans);
            });
        }
    }

    /// <summary>
    /// Ignored while a plant is in progress or before the slide-in has finished.
    /// </summary>
    private void OnClickClose()
    {
        if (!canSeed)
            return;
        if (!canClick)
            return;
        MonoSingleton<AudioManager>.Instance.PlayEffectAudio("click");
        transform.parent.Find("gardenPanel").DOLocalMoveY(0, 0.3f);
        seedTrans.DOLocalMove(originalVec, 0.5f).OnComplete(() =>
        {
            gameObject.SetActive(false);
            DOTween.Kill(seedTrans);
        });
    }
}
