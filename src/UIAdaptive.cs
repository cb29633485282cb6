/*
 * Fits a UI canvas to the screen by comparing the screen's aspect ratio with a reference
 * resolution. On Awake it picks whether the root CanvasScaler matches width or height, and it
 * records the resolution the canvas ends up at. Adaptive must run before SetCanvasMatchModel,
 * because only Adaptive fetches the scaler.
 */
using UnityEngine;
public class UIAdaptive : MonoBehaviour {
	
public float adjustor = 0.0f;//调整器  
public float standard_width =  1334.0f;//参考宽  
public float standard_height = 750.0f;//参考高  

[SerializeField]
    Vector2 realScaleResolution = new Vector2();
    UnityEngine.UI.CanvasScaler canvasScalerTemp;
    public Vector2 GetRealScaleResolution()
    {
        return realScaleResolution;
    }
    private void Awake()
    {
        Adaptive();
    }
    public void Adaptive()
    {
        float adaptedWidth = 0f;
        float adaptedHeight = 0f;

        adaptedWidth = Screen.width;
        adaptedHeight = Screen.height;

        float standardAspectRatio = standard_width / standard_height;//求得参考的比例 
        float adaptedAspectRatio = adaptedWidth / adaptedHeight;//求得实际屏幕的比例 

        // Example with the default reference of 1334/750 ≈ 1.779. A 4:3 screen (1.333) is
        // narrower, so adjustor ≈ 1.334. A 2:1 screen is wider and leaves adjustor untouched.
        if (adaptedAspectRatio < standardAspectRatio)
        {
            adjustor = standardAspectRatio / adaptedAspectRatio;//求得调节器 
        }

        canvasScalerTemp = transform.root.GetComponent<UnityEngine.UI.CanvasScaler>();
        // adjustor is never reset here, so a nonzero value left from the inspector or an earlier
        // call still takes the width branch. With 2:1 the height branch gives (1500, 750).
        if (adjustor == 0)
        {
            canvasScalerTemp.matchWidthOrHeight = 1;
            realScaleResolution = new Vector2(standard_height * adaptedAspectRatio, standard_height);
        }
        else
        {
            // The 4:3 case matches width and gives (1334, ≈1000.5).
            canvasScalerTemp.matchWidthOrHeight = 0;
            realScaleResolution = new Vector2(standard_width, standard_width / adaptedAspectRatio);
        }
    }
    public void SetCanvasMatchModel(float f)
    {
        canvasScalerTemp.matchWidthOrHeight = f;
    }
}
