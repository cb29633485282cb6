/*
 * Receives string callbacks and forwards them to subscriber delegates, restores background volume
 * after video and popup callbacks, and sends login and device data to server endpoints. Callers
 * assign the public Action fields before the matching callback arrives; unassigned fields are
 * skipped through null-conditional invokes. A WeChat code goes through onWxCode, which stores the
 * returned uid in ApplicationData, raises onWechatLoginAction and then calls
 * NativeHelper.OnReportDeviceInfo.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class NativeHelperCallBack : MonoSingleton<NativeHelperCallBack>
{

	public Action<string> onVideoCloseAction;

	public Action onVideoErrorAction;

	public Action<string> TixianAction;

	public Action onWechatShareAction;

	public Action onWechatLoginAction;

	public Action onTenSecondsAction;

	/// <summary>
	/// Keeps this object across scene loads even when it was placed in a scene rather than created
	/// through Instance.
	/// </summary>
	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	public void OnTixianCallBack(string data)
	{ //提现回调
		TixianAction?.Invoke(data);
	}


	public void showVideoCallBack(string data)
	{
		// Subscribers run before the background volume is set back to full, and the volume is
		// changed only when AudioManager.isPlay is set.
		this.onVideoCloseAction?.Invoke(data);
		if (MonoSingleton<AudioManager>.Instance.isPlay)
		{
			MonoSingleton<AudioManager>.Instance.SetBgVolum(1f);
		}
	}

	public void videoErrorAction()
	{
		this.onVideoErrorAction?.Invoke();
	}

	public void showActiveTixianCallBack(string data = "")
	{
		if (MonoSingleton<AudioManager>.Instance.isPlay)
		{
			MonoSingleton<AudioManager>.Instance.SetBgVolum(1f);
		}
	}

	public void showDraweCallBack(string data = "")
	{
		if (MonoSingleton<AudioManager>.Instance.isPlay)
		{
			MonoSingleton<AudioManager>.Instance.SetBgVolum(1f);
		}
	}

	public void getWeChatCodeCallBack(string code)
	{
		// An empty code sends no server request and only shows a dialog.
		if (code != "")
		{
			this.onWxCode(code);
		}
		else
		{
			MonoSingleton<DialogPanel>.Instance.showDialog("微信授权失败");
		}
	}

	public void getDeviceInfoCallBack(string code)
	{
		if (code != "")
		{
			// Expects a JSON object with the keys imei, mac, oaid and andriodId, spelled exactly
			// as read here.
			JSONNode jSONNode = JSON.Parse(code);
			string str = (string)jSONNode["imei"];
			string str2 = (string)jSONNode["mac"];
			string str3 = (string)jSONNode["oaid"];
			string str4 = (string)jSONNode["andriodId"];
			Debug.LogError(str + "***" + str2 + "***" + str3 + "***" + str4 + "***");

			var data = new Dictionary<string, string>();
			data.Add("uid", Singleton<ApplicationData>.Instance.UID);
			data.Add("imei", str);
			data.Add("oaid", str3);
			data.Add("mac", str2);
			data.Add("andriodid", str4);

			// A failed request is only logged; nothing is retried or reported back to the caller.
			APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "monitor/Activate", data,
			(APIRequest apiRequest, bool isSuccess, string responseText) =>
			{
				if (!isSuccess)
				{
					Debug.LogError("APIRquest Error");
				}
			});

		}
		else
		{
			MonoSingleton<DialogPanel>.Instance.showDialog("微信授权失败");
		}
	}

	//分享
	public void shareToChatCallBack(string data = "")
	{
		this.onWechatShareAction?.Invoke();
	}

	public void reportAddressCallBack(string data = "")
	{
		Dictionary<string, string> data2 = new Dictionary<string, string>
		{
			{
				"uid",
				Singleton<ApplicationData>.Instance.UID
			},
			{
				"city",
				data
			}
		};
		APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "abc/is_p", data2, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
		{
			if (isSuccess)
			{
				JSONNode jSONNode = JSON.Parse(responseText)["data"];
			}
			else
			{
				Debug.LogError("APIRquest Error");
			}
		});
	}

	public void overTenSecondsDialog(string data = "")
	{
		Debug.Log(data + "================");
		// Only the exact string success triggers onTenSecondsAction; any other value is just
		// logged.
		if (data == "success")
		{
			this.onTenSecondsAction?.Invoke();
		}
	}

	public void onWxCode(string code)
	{
		Dictionary<string, string> data = new Dictionary<string, string>
		{
			{
				"code",
				code
			},
			{
				"uid",
				Singleton<ApplicationData>.Instance.UID
			}
		};
		APIRequest.Create().Send(BestHTTP.HTTPMethods.Get, "login/to", data, delegate (APIRequest apiRequest, bool isSuccess, string responseText)
		{
			if (isSuccess)
			{
				JSONNode jSONNode = JSON.Parse(responseText)["data"];
				// A zero uid is treated as a failed login and leaves ApplicationData.UID
				// unchanged.
				if (jSONNode["uid"].AsInt != 0)
				{
					int num = jSONNode["uid"];
					// The server's uid replaces the stored one before subscribers run, so
					// onWechatLoginAction handlers see the new value.
					Singleton<ApplicationData>.Instance.UID = num.ToString();
					this.onWechatLoginAction?.Invoke();
					MonoSingleton<DialogPanel>.Instance.showDialog("登陆成功！");
					NativeHelper.OnReportDeviceInfo();
				}
				else
				{
					MonoSingleton<DialogPanel>.Instance.showDialog("登陆失败！");
				}
			}
			else
			{
				Debug.LogError("APIRquest Error");
			}
		});
	}
}
