using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using Zensator.DinoCoding;

/// <summary>
/// Talks to the game server: sign-in, stage clears and the form posts of StarDataManager. The
/// state is static; requests run as coroutines on the scene's instance.
/// </summary>
public class NetworkManager : SingletonDontDestroyMono<NetworkManager>
{
    public const int GameId = 18; // 다이노 코딩 고유 게임 ID

    /// <summary>
    /// Server address with a trailing slash; request paths are appended to it.
    /// </summary>
    public static string ServerUrl = "http://127.0.0.1:5080/";

    public static bool isLogin;
    public static bool isGuestLogin;
    public static string uuid = "";

    private const string _loginPath = "user/login";
    private const string _stageClearPath = "game/stage/clear";

    /// <summary>
    /// Signs in as DcNetDataCenter.NetUser. On success the uuid is kept and the stars are loaded;
    /// on failure the game stays signed out, so a later press tries again.
    /// </summary>
    public static void Login()
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", DcNetDataCenter.NetUser.UserID ?? "");
        form.AddField("password", DcNetDataCenter.NetUser.Password ?? "");

        Instance.StartCoroutine(GameConnect(_loginPath, form, (data) =>
        {
            JSONNode reply = parseReply(data, "[로그인 실패] ");
            if (reply == null)
                return;

            uuid = reply["data"]["uuid"];
            isLogin = true;
            isGuestLogin = false;
            Debug.Log("[로그인 성공] " + DcNetDataCenter.NetUser.UserID);

            if (StarDataManager.Instance != null)
                StarDataManager.Instance.GetStarData();
        }));
    }

    /// <summary>
    /// Reports a cleared level. The reply only matters when it is an error, which is logged.
    /// </summary>
    public static void StageClear(int grade, int stage, int level)
    {
        WWWForm form = new WWWForm();
        form.AddField("gameId", GameId);
        form.AddField("uuid", uuid);
        form.AddField("grade", grade);
        form.AddField("stage", stage);
        form.AddField("level", level);

        Instance.StartCoroutine(GameConnect(_stageClearPath, form, (data) => parseReply(data, "[클리어 송신 실패] ")));
    }

    /// <summary>
    /// Posts the form to ServerUrl + path and hands the reply text on. A transport error is
    /// logged and the callback is not called.
    /// </summary>
    public static IEnumerator GameConnect(string path, WWWForm form, Action<string> onResponse)
    {
        UnityWebRequest request = UnityWebRequest.Post(ServerUrl + path, form);
        yield return request.SendWebRequest();

        if (!string.IsNullOrEmpty(request.error))
        {
            Debug.LogWarning("[통신 오류] " + path + ": " + request.error);
            yield break;
        }

        onResponse(request.downloadHandler.text);
    }

    /// <summary>
    /// The reply when its code is 1; otherwise logs a warning and returns null.
    /// </summary>
    private static JSONNode parseReply(string data, string failTag)
    {
        try
        {
            JSONNode reply = JSON.Parse(data);
            if (reply["code"].AsInt == 1)
                return reply;

            Debug.LogWarning(failTag + reply["error"]);
        }
        catch (Exception ex)
        {
            Debug.LogWarning(failTag + ex.Message);
        }
        return null;
    }
}
