/*
 * Wraps BestHTTP for one program's API calls, raw posts, HEAD size checks and streamed file
 * downloads. Each instance keeps one current HTTPRequest and one set of callbacks, and every send
 * method overwrites both, so an instance tracks only its latest call. Send encrypts the parameter
 * string from ParamsUrlFromDict with EncryptDecipherTool, then URL-encodes it. OnRequestFinished
 * reverses the encoding on the reply before handing it to the caller. Headers come from the static
 * nativeHeadersDict when it is filled, otherwise from fixed defaults plus ApplicationData's
 * Vision. Downloads append streamed fragments to the save path and report progress and completion
 * through their own callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using System.IO;
using System;
using System.Web;
using LSCommon.Machine;
using SimpleJSON;

public class APIRequest
{
    #region Member

    /// <summary>
    /// Aliases of the BestHTTP method values, so callers can pass them to Send without referencing
    /// HTTPMethods themselves.
    /// </summary>
    public const HTTPMethods kHttpMethodDELETE = HTTPMethods.Delete;
    public const HTTPMethods kHttpMethodPUT = HTTPMethods.Put;
    public const HTTPMethods kHttpMethodPOST = HTTPMethods.Post;
    public const HTTPMethods kHttpMethodHEAD = HTTPMethods.Head;
    public const HTTPMethods kHttpMethodGET = HTTPMethods.Get;
    public const HTTPMethods kHttpMethodPath = HTTPMethods.Patch;

    /// <summary>
    /// On success responseText is the URL-decoded, deciphered body; on failure it is the text that
    /// OnRequestFinished builds from the request state.
    /// </summary>
    public delegate void APIResponseCallback(APIRequest apiRequest, bool isSuccess, string responseText);

    public delegate void APIDownloadProgressCallback(APIRequest apiRequest, float progress);

    /// <summary>
    /// On failure savePath carries an error description instead of a path, and code is -1 when the
    /// request ended in a non-Finished state.
    /// </summary>
    public delegate void APIDownloadCompleteCallback(APIRequest apiRequest, bool isSuccess, int code, string savePath);


    /// <summary>
    /// Native传递的全局请求Header
    /// </summary>
    public static Dictionary<string, string> nativeHeadersDict;
    public static string kAPIBaseUrl = "https://api.example/huayuan_unity/"; //api url
    /// <summary>
    /// Not read by any code in this class.
    /// </summary>
    public static bool bUseHttpDNS = true;//是否使用httpdns
    /// <summary>
    /// Read only by Create, which ends with kAPIBaseUrl on every branch regardless of this flag.
    /// </summary>
    public static bool bUseIPUrlMode = false;
    /// <summary>
    /// Set by setTestUrlPersistent and restored from PlayerPrefs by intTestUrlConfig.
    /// </summary>
    public static bool bUseTestServer = false;//测试线

    /// <summary>
    /// Replaced by each Send, SendRawData or RequestContentSize call, so only the latest caller is
    /// notified.
    /// </summary>
    private APIResponseCallback onResponseCallback;

    private APIDownloadProgressCallback onDownloadProgressCallback;
    private APIDownloadCompleteCallback onDownloadCompleteCallback;


    /// <summary>
    /// The latest request started by this instance; url and Cancel act on it.
    /// </summary>
    private HTTPRequest request;
    private string _baseURL;

    private string downloadSavePath;
    /// <summary>
    /// Running total of bytes written by ProcessFragments for the current download, reset by
    /// DownloadFile.
    /// </summary>
    private int donwloadedLength = 0;
    private float downloadProgress = 0.0f;
    private int downloadContentLength = -1;
    /// <summary>
    /// Seconds; applied only by Send, so SendRawData, RequestContentSize and DownloadFile leave the
    /// library default in place.
    /// </summary>
    private double requestTimeOut = 60;


    /// <summary>
    /// 记录渠道号
    /// </summary>
    private static string shareChannel = null;

    #endregion

    #region Public

    /// <summary>
    /// Absolute URI of the latest request, or an empty string before any request has been created.
    /// </summary>
    public string url
    {
        get
        {
            if (request != null)
            {
                // Reads Uri from the request object, so it reflects the URL after the base URL and
                // any GET query were added.
                return request.Uri.AbsoluteUri;
            }
            return "";
        }
    }

    #region testIp   

    /// <summary>
    /// PlayerPrefs keys: flag holds the stored test URL and flag1 holds the test-server switch as 0
    /// or 1.
    /// </summary>
    private const string flag = "Persistent_Test_Url"; //测试域名标识
    private const string flag1 = "use_test_url";       //是否是预发线测试
    /// <summary>
    /// save persistent  
    /// </summary>
    /// <param name="url"></param>
    public static void setTestUrlPersistent(string url, bool bUseTest)
    {
        // A non-empty url is saved along with the switch. An empty url updates only the switch,
        // leaving any previously stored URL in place.
        if (!string.IsNullOrEmpty(url))
        {
            PlayerPrefs.SetString(flag, url);
            PlayerPrefs.SetInt(flag1, bUseTest ? 1 : 0);

            bUseTestServer = bUseTest;
        }
        else
        {
            bUseTestServer = bUseTest;
            PlayerPrefs.SetInt(flag1, bUseTest ? 1 : 0);
        }
    }

    /// <summary>
    /// Restores bUseTestServer from PlayerPrefs only when a test URL has been stored; it does
    /// nothing if the flag is already true.
    /// </summary>
    public static void intTestUrlConfig()
    {
        if (bUseTestServer)
            return;

        if (!string.IsNullOrEmpty(PlayerPrefs.GetString(flag)))
        {
            bUseTestServer = PlayerPrefs.GetInt(flag1)>0;
        }
    }

    #endregion

    /// <summary>
    /// A null or empty baseURL resolves to kAPIBaseUrl. Any other value is used as given and
    /// prefixed to relative URLs later.
    /// </summary>
    public static APIRequest Create(string baseURL="")
    {
        if (baseURL==null || baseURL == "")
        {
            baseURL = kAPIBaseUrl;
            if (bUseIPUrlMode)
            {
                baseURL = kAPIBaseUrl;
            }
            else if (bUseTestServer)
            {
                baseURL = kAPIBaseUrl;
            }
        }
        return new APIRequest(baseURL);
    }

    /// <summary>
    /// After this call _setRequestHeaders falls back to the default os and version headers.
    /// </summary>
    public static void resetNativeHeaders()
    {
        nativeHeadersDict = null;
        Debug.Log("resetNativeHeaders ");
    }

    public APIRequest(string baseURL)
    {
        _baseURL = baseURL;
    }

    /// <summary>
    /// A non-empty native dictionary replaces the defaults completely, and every entry except
    /// User-Agent is copied. The version header reads ApplicationData.Vision, which defaults to
    /// "100".
    /// </summary>
    private void _setRequestHeaders(HTTPRequest request)
    {
        if (nativeHeadersDict != null && nativeHeadersDict.Keys.Count > 0)
        {
            foreach (var keyvalue in nativeHeadersDict)
            {
                if (keyvalue.Key != "User-Agent")
                    request.SetHeader(keyvalue.Key, keyvalue.Value);
            }
        }
        else
        {
            request.SetHeader("os", "andriod");
            request.SetHeader("version", ApplicationData.Instance.Vision);
        }
    }

    /// <summary>
    /// Aborts and disposes the request held in the field, which is the one started most recently.
    /// </summary>
    public void Cancel()
    {
        request.Abort();
        request.Dispose();
    }

  

    /// <summary>
    /// Posts rawData as a UTF-8 body without encryption, reachability check or timeout setting; the
    /// reply still goes through OnRequestFinished.
    /// </summary>
    public void SendRawData(string url, string rawData, APIResponseCallback callback)
    {
        this.onResponseCallback = callback;

        // Any URL not starting with "http", which also covers "https", is treated as relative. For
        // example, "user/info" becomes _baseURL + "user/info".
        if (!url.StartsWith("http"))
        {
            url = _baseURL + url;
        }

        request = new HTTPRequest(new Uri(url), HTTPMethods.Post, OnRequestFinished);
        request.DisableCache = true;

        _setRequestHeaders(request);

        request.RawData = System.Text.UTF8Encoding.UTF8.GetBytes(rawData);
        string log = "Request " + request.MethodType.ToString() + " " + request.Uri.AbsoluteUri;
        log += " \n rawData: " + rawData;
        Debug.Log(string.Format("<color=#ffff00>{0}</color>", log));
        request.Send();
    }

    /// <summary>
    /// Must be called before Send to take effect, as in Create().SetTimeOut(10).Send(...), because
    /// Send reads requestTimeOut just before sending.
    /// </summary>
    public APIRequest SetTimeOut(double time)
    {
        requestTimeOut = time;
        return this;
    }
    /// <summary>
    /// 发送请求
    /// </summary>
    /// <param name="method">方法类型</param>
    /// <param name="url"></param>
    /// <param name="paramsDict">参数</param>
    /// <param name="callback"></param>
    /// <param name="uploadImagePath">上传Image（头像）</param>
    /// <returns></returns>
    public APIRequest Send(HTTPMethods method, string url, Dictionary<string,string> paramsDict, APIResponseCallback callback, string uploadImagePath = null)
    {
        this.onResponseCallback = callback;

        if (!url.StartsWith("http"))
        {
            url = _baseURL + url;
        }
        if (paramsDict != null)
            Debug.Log(ParamsUrlFromDict(paramsDict));
        // For GET the parameters travel in the query string. For example, {"id":"7"} becomes
        // "?id=7", which is encrypted, URL-encoded and appended as "?code=...".
        if (paramsDict != null && method == HTTPMethods.Get)
        {
            url +="?code="+HttpUtility.UrlEncode(EncryptDecipherTool.Encrypt(ParamsUrlFromDict(paramsDict)));
        }
        // When offline the callback fires synchronously with false before any request is built, so
        // the request field and url still refer to the previous call.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogFormat("[{0}] NetworkReachability NotReachable ", url);
            if (this.onResponseCallback != null)
                this.onResponseCallback.Invoke(this, false, "NetworkReachability NotReachable");
            return this;
        }

        request = new HTTPRequest(new Uri(url), method, OnRequestFinished);
        request.DisableCache = true;
        _setRequestHeaders(request);
        // Non-GET methods carry the same encrypted, URL-encoded parameter string in a single form
        // field named "data".
        if (paramsDict != null && method != HTTPMethods.Get)
        {
            request.AddField("data", HttpUtility.UrlEncode(EncryptDecipherTool.Encrypt(ParamsUrlFromDict(paramsDict))));
        }
        // The avatar is attached only when the path names an existing file; otherwise the request
        // goes out without it.
        if (!string.IsNullOrEmpty(uploadImagePath) && File.Exists(uploadImagePath))
        {
            byte[] bytes = File.ReadAllBytes(uploadImagePath);
            request.AddBinaryData("avatar_file", bytes, "avatar.jpg", "image/jpeg");
        }
        string log = "Request " + request.MethodType.ToString() + " " + request.Uri.AbsoluteUri;
        if (paramsDict != null && method != HTTPMethods.Get)
        {
            string dataStr = ParamsUrlFromDict(paramsDict);
            log += " params:[" + dataStr + "]";
        }
        Debug.Log(string.Format("<color=#ffff00>{0}</color>", log));
        // Set last so that a value given through SetTimeOut before this call applies.
        request.Timeout = TimeSpan.FromSeconds(requestTimeOut);
        request.Send();

        return this;
    }

    /// <summary>
    /// Maps the final request state to a success flag and a text. isSuccess can be true only in the
    /// Finished branch, where it follows the response status.
    /// </summary>
    void OnRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        int responseCode = 0;
        string text = "";
        bool isSuccess = false;

        //请求返回正常
        if (request.State == HTTPRequestStates.Finished)
        {
            isSuccess = response.IsSuccess;
            text = response.DataAsText;
            responseCode = response.StatusCode;
        }
        else if (request.State == HTTPRequestStates.Error)
        {
            if (request.Exception != null)
                text = request.Exception.Message;
            else
                text = "Error without Exception";
        }
        else if (request.State == HTTPRequestStates.TimedOut || request.State == HTTPRequestStates.ConnectionTimedOut)
        {
            text = "Time Out!";
        }
        else
        {
            text = request.State.ToString();
        }

        // An empty body skips the deciphering but still reaches the callback, so the caller
        // learns the request ended.
        if (string.IsNullOrEmpty(text))
        {
             if (this.onResponseCallback != null)
                 this.onResponseCallback.Invoke(this, isSuccess, text);
             return;
        }
        // Every non-empty text, including the error strings built above, is URL-decoded and
        // deciphered before it is logged and passed on.
        text = HttpUtility.UrlDecode(text);
        text = EncryptDecipherTool.Decipher(text);
        string log = "Response:  " + request.Uri.AbsoluteUri + "  " + text;
        Debug.Log(string.Format("<color=#34F91A>{0}</color>", log));

        if (isSuccess)
        {
            // Only successful replies are parsed. An "error" value of 40001 raises the
            // "RefreshLoginStatus" event with the reply's "msg", and the caller's callback still
            // runs afterwards.
            JSONNode json = SimpleJSON.JSON.Parse(text);
            if (json != null)
            {
                if (json!=null && json["error"] != null && json["error"].AsInt == 40001)
                {
                    Debug.LogError(json["msg"]);
                    string errorMsg = (string)json["error"] + " - " + (string)json["msg"];
                    MonoSingleton<EventManager>.Instance.Send("RefreshLoginStatus", json["msg"]);
                }
            }
           
        }
        // Runs for both success and failure, after any login-status event has been sent.
        if (this.onResponseCallback != null)
            this.onResponseCallback.Invoke(this, isSuccess, text);
    }

    /// <summary>
    /// Issues a HEAD request and reports Content-Length as a decimal string: "0" when the header is
    /// absent, the response is null or the request did not finish.
    /// </summary>
    public void RequestContentSize(string url, MonoBehaviour mono, APIResponseCallback callback)
    {
        this.onResponseCallback = callback;

        if (!url.StartsWith("http"))
        {
            url = _baseURL + url;
        }

        this.request = new HTTPRequest(new Uri(url), HTTPMethods.Head, (HTTPRequest request, HTTPResponse response) =>
        {
            if (response != null && request.State == HTTPRequestStates.Finished)
            {
                string contentLengthValue = response.GetFirstHeaderValue("content-length");
                int contentLength = 0;
                if (!string.IsNullOrEmpty(contentLengthValue))
                {
                    // A header value above int.MaxValue makes int.Parse throw.
                    contentLength = int.Parse(contentLengthValue);
                    Debug.LogFormat("RequestContentSize [{0}] {1} , Content-Length = {2}", response.StatusCode, request.Uri.AbsoluteUri, contentLength);
                }
                if (this.onResponseCallback != null)
                    this.onResponseCallback.Invoke(this, response.IsSuccess, contentLength.ToString());
            }
            else
            {
                if (this.onResponseCallback != null)
                    this.onResponseCallback.Invoke(this, false, "0");
            }
            // Disposed inside its own callback, after the caller has been notified.
            request.Dispose();
        });
        this.request.Send();
    }

    /// <summary>
    /// 下载文件
    /// </summary>
    /// <param name="url"></param>
    /// <param name="savePath"></param>
    /// <param name="progressCallback"></param>
    /// <param name="completeCallback"></param>
    /// <param name="forceDownload">强制重新下载</param>
    public void DownloadFile(string url, string savePath, APIDownloadProgressCallback progressCallback, APIDownloadCompleteCallback completeCallback, bool forceDownload = false)
    {
        // Per-download state is reset here because the same instance may be reused for another
        // download.
        downloadSavePath = savePath;
        donwloadedLength = 0;
        downloadProgress = 0.0f;
        downloadContentLength = -1;
        onDownloadProgressCallback = progressCallback;
        onDownloadCompleteCallback = completeCallback;

        if (!url.StartsWith("http"))
        {
            url = _baseURL + url;
        }
        // An existing .tmp file, or any existing file on a forced download, is deleted and
        // downloaded again because the writer only appends to it.
        if (!forceDownload && File.Exists(savePath))
        {
            Debug.Log("DownloadFile exists " + savePath);
            if (savePath.EndsWith(".tmp"))
            {
                File.Delete(savePath);
                Debug.Log("Delete exists File " + savePath);
            }
            else
            {
                // An existing non-.tmp file counts as already downloaded and is reported with code
                // 200 without any network request.
                if (onDownloadCompleteCallback != null)
                    onDownloadCompleteCallback.Invoke(this, true, 200, savePath);
                return;
            }
        }
        else if (!forceDownload)
        {
            // Replace removes every ".tmp" in the path. For example, "a/b.zip.tmp" is treated as
            // done when "a/b.zip" exists, and the .tmp path is still the one reported.
            if (savePath.EndsWith(".tmp") && File.Exists(savePath.Replace(".tmp", "")))
            {
                if (onDownloadCompleteCallback != null)
                    onDownloadCompleteCallback.Invoke(this, true, 200, savePath);
                return;
            }
        }
        else if (File.Exists(savePath))
        {
            File.Delete(savePath);
        }


        // Streaming makes BestHTTP call OnDownloadingCallback repeatedly while data arrives, not
        // just once at the end.
        request = new HTTPRequest(new Uri(url), OnDownloadingCallback);
        request.UseStreaming = true;
        // Fragments of up to 512 * 1024 = 524288 bytes are delivered per batch.
        request.StreamFragmentSize = 512 * 1024;
        request.DisableCache = true;
        Debug.Log("DownloadFile " + request.Uri.AbsoluteUri + " to " + savePath);
        request.Send();
    }

    private void OnDownloadingCallback(HTTPRequest request, HTTPResponse response)
    {
        // Processing callbacks carry partial data. For example, 262144 of 1048576 bytes written
        // gives a progress of 0.25.
        if (request.State == HTTPRequestStates.Processing)
        {
            #region Content length
            // Read once per download; -1 means the header has not been seen yet.
            if (downloadContentLength == -1)
            {
                string contentLengthValue = response.GetFirstHeaderValue("content-length");
                if (!string.IsNullOrEmpty(contentLengthValue))
                {
                    downloadContentLength = int.Parse(contentLengthValue);
                    Debug.Log("GetFirstHeaderValue content-length = " + downloadContentLength);
                }
            }
            #endregion

            // Fragments are written before progress is computed, so the reported value includes
            // the current batch.
            ProcessFragments(response.GetStreamedFragments());

            // Without Content-Length the progress stays 0 until the download completes.
            if (downloadContentLength > 0)
                downloadProgress = (float)donwloadedLength / downloadContentLength;

            if (onDownloadProgressCallback != null)
                onDownloadProgressCallback.Invoke(this, downloadProgress);
        }
        else if (request.State == HTTPRequestStates.Finished)
        {
            // A finished but unsuccessful response is reported as a failure with its status code.
            if (response.IsSuccess == true)
            {
                // The final batch of fragments arrives with the Finished state and is written
                // before completion is reported.
                ProcessFragments(response.GetStreamedFragments());
                if (response.IsStreamingFinished == true)
                {
                    if (onDownloadProgressCallback != null)
                        onDownloadProgressCallback.Invoke(this, 1f);
                    Debug.LogFormat("Download Complete [{0}] {1} to {2} , data = {3} bytes",
                        response.StatusCode, request.Uri.AbsoluteUri, downloadSavePath, donwloadedLength);

                    if (onDownloadCompleteCallback != null)
                        onDownloadCompleteCallback.Invoke(this, true, response.StatusCode, downloadSavePath);
                }
                else
                {
                    if (onDownloadCompleteCallback != null)
                        onDownloadCompleteCallback.Invoke(this, false, response.StatusCode, "Finished but Is not StreamingFinished");

                }
            }
            else
            {
                if (onDownloadCompleteCallback != null)
                    onDownloadCompleteCallback.Invoke(this, false, response.StatusCode, "Finished but Is not Success");
            }

        }
        else
        {
            // Any other end state, such as a timeout or an abort, is reported with code -1 and the
            // state name, plus the exception message for Error.
            string ret = request.State.ToString();
            if (request.State == HTTPRequestStates.Error)
            {
                if(request.Exception != null)
                    ret += ":" + request.Exception.Message;
            }
            if (onDownloadCompleteCallback != null)
                onDownloadCompleteCallback.Invoke(this, false, -1, ret);
        }
    }

    private void ProcessFragments(List<byte[]> fragments)
    {
        if (fragments != null && fragments.Count > 0)
        {
            // Append mode creates the file if it is missing and adds each batch to its end, so
            // bytes already in the file stay ahead of the new data.
            using (FileStream fs = new FileStream(downloadSavePath, FileMode.Append))
            {
                foreach (byte[] fragment in fragments)
                {
                    fs.Write(fragment, 0, fragment.Length);
                    donwloadedLength += fragment.Length;
                }
            }
        }
    }
    /// <summary>
    /// Joins pairs as "?k=v&amp;k=v" without escaping keys or values. For example,
    /// {"a":"1","b":"2"} gives "?a=1&amp;b=2", and an empty dictionary gives "" because Remove
    /// drops the lone "?".
    /// </summary>
    public static string ParamsUrlFromDict(Dictionary<string,string> dict)
    {
        string ret = "?";
        foreach (var keyvalue in dict)
        {
            ret += keyvalue.Key+"="+ keyvalue.Value+"&";
        }
        ret = ret.Remove(ret.Length-1);
        return ret;
    }

 #endregion
}
