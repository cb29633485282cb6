/*
 * Keeps the app's version string, login and user profile values, score, coins, level and several
 * progress flags in PlayerPrefs, one key per property, named the same as the property. Each getter
 * first writes the property's default and saves when its key is missing, so the first read
 * persists that default. Each setter writes and calls PlayerPrefs.Save immediately, so values
 * survive a restart without a separate save step. Vision is also read by APIRequest to fill the
 * "version" request header when no native headers are set.
 */
using UnityEngine;
public class ApplicationData : Singleton<ApplicationData>
{
    public static string packageName = "com.pelvevel.huayuan";
    /// <summary>
    /// 当前版本号
    /// </summary>
    public string Vision
    {
        // A missing key is seeded with "100", so both the first launch and APIRequest's default
        // header see that value.
        get
        {
            if (!PlayerPrefs.HasKey("Vision"))
            {
                PlayerPrefs.SetString("Vision", "100");
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetString("Vision");
        }
        set
        {
            // Saved immediately; the next request without native headers sends the new version.
            PlayerPrefs.SetString("Vision", value);
            PlayerPrefs.Save();
        }
    }
    #region 用户数据
    /// <summary>
    /// 是否登陆过 0/1
    /// </summary>
    public int isLogin
    {
        // Stored as an int where 0 and 1 are used as flags; the default is 0.
        get
        {
            if (!PlayerPrefs.HasKey("isLogin"))
            {
                PlayerPrefs.SetInt("isLogin", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("isLogin");
        }
        set
        {
            PlayerPrefs.SetInt("isLogin", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// 用户登录次数 默认 1
    /// </summary>
    public int UserCount
    {
        // Unlike the other counters this one starts at 1 instead of 0.
        get
        {
            if (!PlayerPrefs.HasKey("UserCount"))
            {
                PlayerPrefs.SetInt("UserCount", 1);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("UserCount");
        }
        set
        {
            PlayerPrefs.SetInt("UserCount", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// 倒计时
    /// </summary>
    public float Time
    {
        // Stored as a float through SetFloat and GetFloat, with a default of 0.
        get
        {
            if (!PlayerPrefs.HasKey("Time"))
            {
                PlayerPrefs.SetFloat("Time", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetFloat("Time");
        }
        set
        {
            PlayerPrefs.SetFloat("Time", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// 用户ID
    /// </summary>
    public string UID
    {
        get
        {
            // The string profile values are seeded through SetString with a null value when
            // absent; the getter returns whatever GetString then yields.
            if (!PlayerPrefs.HasKey("UID"))
            {
                PlayerPrefs.SetString("UID", null);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetString("UID");
        }
        set
        {
            PlayerPrefs.SetString("UID", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// 用户昵称
    /// </summary>
    public string NAME
    {
        get
        {
            if (!PlayerPrefs.HasKey("NAME"))
            {
                PlayerPrefs.SetString("NAME", null);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetString("NAME");
        }
        set
        {
            PlayerPrefs.SetString("NAME", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// 用户头像
    /// </summary>
    public string AVATAR_URL
    {
        get
        {
            if (!PlayerPrefs.HasKey("AVATAR_URL"))
            {
                PlayerPrefs.SetString("AVATAR_URL", null);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetString("AVATAR_URL");
        }
        set
        {
            PlayerPrefs.SetString("AVATAR_URL", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// 用户积分
    /// </summary>
    public int SCORE
    {
        get
        {
            // SCORE and COIN both default to 0 and are saved on every assignment, so frequent
            // updates each trigger a save.
            if (!PlayerPrefs.HasKey("SCORE"))
            {
                PlayerPrefs.SetInt("SCORE", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("SCORE");
        }
        set
        {
            PlayerPrefs.SetInt("SCORE", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// 用户金币
    /// </summary>
    public int COIN
    {
        get
        {
            if (!PlayerPrefs.HasKey("COIN"))
            {
                PlayerPrefs.SetInt("COIN", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("COIN");
        }
        set
        {
            PlayerPrefs.SetInt("COIN", value);
            PlayerPrefs.Save();
        }
    }
    #endregion
    /// <summary>
    /// 当前卡关数
    /// </summary>
    public int CURRENT_LEVEL
    {
        get
        {
            // The level count starts at 1 rather than 0.
            if (!PlayerPrefs.HasKey("CURRENT_LEVEL"))
            {
                PlayerPrefs.SetInt("CURRENT_LEVEL", 1);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("CURRENT_LEVEL");
        }
        set
        {
            PlayerPrefs.SetInt("CURRENT_LEVEL", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// 0/是否是第一次登录
    /// </summary>
    public int isFirstLogin
    {
        get
        {
            // Defaults to 0; the getter only seeds the key, and it is up to callers to change the
            // value.
            if (!PlayerPrefs.HasKey("isFirstLogin"))
            {
                PlayerPrefs.SetInt("isFirstLogin", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("isFirstLogin");
        }
        set
        {
            PlayerPrefs.SetInt("isFirstLogin", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// 主界面进入显示礼包/小游戏第几次进入
    /// </summary>
    public int homePanelShowTime
    {
        get
        {
            // A counter of entries to the main screen, starting at 0, that callers increment
            // through the setter.
            if (!PlayerPrefs.HasKey("homePanelShowTime"))
            {
                PlayerPrefs.SetInt("homePanelShowTime", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("homePanelShowTime");
        }
        set
        {
            PlayerPrefs.SetInt("homePanelShowTime", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// 0/没开始  1/开始
    /// </summary>
    public int isOpen
    {
        get
        {
            // 0 means not started and 1 means started; the default is 0.
            if (!PlayerPrefs.HasKey("isOpen"))
            {
                PlayerPrefs.SetInt("isOpen", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("isOpen");
        }
        set
        {
            PlayerPrefs.SetInt("isOpen", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// 新手引导是否完成 0/没有  1/完成引导
    /// </summary>
    public int hasFinishGuide
    {
        get
        {
            // Remains 0 until a caller sets it to 1, and the value persists across launches.
            if (!PlayerPrefs.HasKey("hasFinishGuide"))
            {
                PlayerPrefs.SetInt("hasFinishGuide", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("hasFinishGuide");
        }
        set
        {
            PlayerPrefs.SetInt("hasFinishGuide", value);
            PlayerPrefs.Save();
        }
    }
}
