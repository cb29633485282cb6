/*
 * Static helpers: an MD5 hex digest, formatted local and Unix time strings, and two
 * fire-and-forget GET requests. These requests report an event together with the current user's
 * UID from ApplicationData.
 */
using System.Collections.Generic;
using DG.Tweening;
using System.Text;
using System.Security.Cryptography;
using System;
using UnityEngine;
using UnityEngine.UI;
public class UtilsTools : MonoBehaviour
{
	public static string EncryptString(string str)
	{
		System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
		byte[] t = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
		// Each of the 16 digest bytes becomes two lowercase hex digits, padded so 0x0a gives "0a",
		// for 32 characters in total.
		StringBuilder sb = new StringBuilder(32);
		for (int i = 0; i < t.Length; i++)
		{
			sb.Append(Convert.ToString(t[i], 16).PadLeft(2, '0'));
		}
		return sb.ToString();
	}
	public static string GetTradeTime()
	{
		// Seconds are written as a literal 00, so the result is local time truncated to the
		// minute.
		return DateTime.Now.ToString("yyyy-MM-dd HH:mm:00", System.Globalization.DateTimeFormatInfo.InvariantInfo);
	}
	//bflag true时间戳为10位 false 时间戳为13位
	public static string GetTimeStamp(bool bflag = true)
	{
		TimeSpan p = DateTime.UtcNow - new DateTime(1970, 1, 1, 0,0,0,0);
		string timeStamp = String.Empty;
		if (bflag)
		{
			// Convert.ToInt64 rounds the fractional seconds to the nearest whole value instead of
			// cutting them off.
			timeStamp =Convert.ToInt64(p.TotalSeconds).ToString();
		}
		else
		{
			timeStamp = Convert.ToInt64(p.TotalMilliseconds).ToString();
		}
		// Each call also logs the stamp through MonoBehaviour.print.
		print(timeStamp);
		return timeStamp;
	}
	//打点
	public static void SetDot(string code,string str="")
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("uid", Singleton<ApplicationData>.Instance.UID);
		dic.Add("code",code);
		dic.Add("var", str);

		// The request gives no result back to the caller; a failure is only logged.
		APIRequest.APIResponseCallback apiResponse = 
		(APIRequest apiRequest, bool isSuccess, string responseText) => 
		{
			if (!isSuccess)
			{
                Debug.LogError("APIRquest Error");
			}
		};
		APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "dot/to", dic, apiResponse, null);
	}

	//自製插屏广告打点
	public static void showInsertVideoDot(string code)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", Singleton<ApplicationData>.Instance.UID);
        dic.Add("type", code);

        APIRequest.APIResponseCallback apiResponse =
        (APIRequest apiRequest, bool isSuccess, string responseText) =>
        {
            // On success, the interstitial video is shown only when the response's data.istan
            // reads true.
            if (isSuccess)
            {
                SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(responseText);
                bool pop = json["data"]["istan"];
                if (pop)
                {
                    NativeHelper.OnShowInsertVideo();
                }
            }
            else
            {
                Debug.LogError("APIRquest Error");
            }
        };
        APIRequest.Create("").Send(BestHTTP.HTTPMethods.Get, "dot/close", dic, apiResponse, null);
    }
}
