/*
 * Counts down four seconds after each activation, then calls gardenPanel.ChangeGardenStatus on
 * gardenTrans[gardenID] with status 4 and hides itself. OnEnable resets the timer, so gardenID
 * must be set before the object is enabled.
 */
using DG.Tweening;
using UnityEngine;

public class reduceTimeCtrl : MonoBehaviour
{
    public static reduceTimeCtrl Instance;
    public int gardenID;
    public int flowerID;

    private void Awake()
    {
        Instance = this;
    }
    private float time = 4f;

    private void Update()
    {
        if(time > 0)
        {
            time -= Time.deltaTime;
            return;
        }
        gardenPanel.Instance.ChangeGardenStatus(gardenPanel.Instance.gardenTrans[gardenID], 4, -1, gardenID);
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        time = 4;
    }
}
