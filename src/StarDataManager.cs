/*
 * Keeps star counts per grade, stage and level in a 6×6×5 array and mirrors them in a JSON tree
 * keyed by 1-based names such as "grade1" and "stage3". CheckNewRecord stores a higher count and
 * sends the whole tree. GetStarData downloads the tree, refills the array and refreshes any
 * StarActiveManager. Both requests run as coroutines on the NetworkManager singleton and report
 * only through log messages.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using static System.Net.Mime.MediaTypeNames;

public class StarDataManager : MonoBehaviour
{

    private static StarDataManager _instance;

    public static StarDataManager Instance { get { return _instance; } }

    public const int MAX_GRADE = 6;
    public const int MAX_STAGE = 6;
    public const int MAX_LEVEL = 5;

    #region Val
    private int[,,] starDatas = new int[MAX_GRADE, MAX_STAGE, MAX_LEVEL];
    public int[,,] StarDatas { get { return this.starDatas; } set { this.starDatas = value; } }
    #endregion

    #region Server Data
    private JSONNode jsonData = new JSONObject();
    private string sendPath = "game/prog/detail/save";
    private string getPath = "game/get/prog/detail";

    #endregion

    private void Awake()
    {
        // The most recent Awake sets Instance; before any Awake has run, Instance is null.
        _instance = this;
    }

    #region Local Data


    public void CheckNewRecord(int grade, int stage, int level, int curStar)
    {
        // Only a strictly higher count is stored and sent: with 2 stored, a new 3 stores 3, while
        // a new 2 or less does nothing.
        if (StarDatas[grade,stage,level] < curStar)
        {
            StarDatas[grade,stage,level] = curStar;
            SendStarData(grade, stage, level);
        }
    }

    #endregion
    #region Server Connection
    public void SendStarData(int grade,int stage, int level)
    {

        // When no stage array exists under these names yet, one of MAX_LEVEL zeros is built so any
        // level slot can be written.
        if (jsonData["grade" + (grade + 1).ToString()]["stage" + (stage + 1).ToString()] == null)
        {
            jsonData["grade" + (grade + 1).ToString()]["stage" + (stage + 1).ToString()] = new JSONArray();

            for (int i = 0; i < MAX_LEVEL; i++)
            {
                jsonData["grade" + (grade + 1).ToString()]["stage" + (stage + 1).ToString()].Add(0);
            }
        }

        // Only this slot changes, but the send carries the entire tree, including every other
        // grade and stage loaded or written so far.
        jsonData["grade"+ (grade + 1).ToString()]["stage" + (stage + 1).ToString()][level] = StarDatas[grade, stage, level];

        // The coroutine runs on the NetworkManager object, so disabling this component does not
        // stop the request.
        SingletonDontDestroyMono<NetworkManager>.Instance.StartCoroutine(SendToServer());
    }
    public void GetStarData()
    {
        SingletonDontDestroyMono<NetworkManager>.Instance.StartCoroutine(GetFromServer());
    }

    IEnumerator SendToServer()
    {
        Debug.Log("[송신할 데이터] " + jsonData.ToString());

        WWWForm form = new WWWForm();
        form.AddField("gameId", NetworkManager.GameId); // 다이노 코딩 고유 게임 ID
        form.AddField("starData", jsonData.ToString());
        form.AddField("uuid", NetworkManager.uuid);

        // Yielding the nested coroutine keeps SendToServer running until GameConnect finishes.
        yield return SingletonDontDestroyMono<NetworkManager>.Instance.StartCoroutine(
            NetworkManager.GameConnect(
                sendPath,
                form,
                (data) =>
                {
                    try
                    {
                        var parsed = SimpleJSON.JSON.Parse(data);
                        // A code of 1 means success; any other code logs the error field, and
                        // exceptions during parsing are caught and logged instead of escaping the
                        // callback.
                        if (parsed["code"].AsInt == 1)
                        {
                            Debug.Log("[송신 성공]");
                        }
                        else
                        {
                            Debug.LogWarning("[송신 실패] " + parsed["error"]);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError("[송신 중 알 수 없는 오류] " + ex.Message);
                    }
                }
            )
        );
    }

    IEnumerator GetFromServer()
    {
        WWWForm form = new WWWForm();
        form.AddField("uuid", NetworkManager.uuid); // 다이노 코딩 고유 키값
        form.AddField("gameId", NetworkManager.GameId); // 다이노 코딩 고유 게임 ID

        yield return SingletonDontDestroyMono<NetworkManager>.Instance.StartCoroutine(
            NetworkManager.GameConnect(
                getPath,
                form,
                (data) =>
                {
                    try
                    {
                        // This local variable shadows the field, which is why the field is written
                        // as this.jsonData below.
                        var jsonData = SimpleJSON.JSON.Parse(data);
                        if (jsonData["code"].AsInt == 1)
                        {
                            // progDetailContent holds JSON as text, so it is parsed a second time,
                            // and the result replaces the whole local tree.
                            this.jsonData = JSON.Parse(jsonData["data"]["progDetailContent"]);

                            for(int grade = 0; grade < MAX_GRADE; grade++)
                            {
                                for (int stage = 0; stage < MAX_STAGE; stage++)
                                {
                                    for(int level = 0;  level < MAX_LEVEL; level++)
                                    {
                                        // Every entry is overwritten with the server value under
                                        // the same 1-based names, so local records are replaced
                                        // rather than merged.
                                        StarDatas[grade, stage, level] = this.jsonData["grade" + (grade + 1).ToString()]["stage" + (stage + 1).ToString()][level];
                                    }
                                }
                            }

                            // If no StarActiveManager is active now, its OnEnable redraws the
                            // stars later from the filled array.
                            StarActiveManager UIManager = FindObjectOfType<StarActiveManager>();
                            if (UIManager != null)
                            {
                                UIManager.InitStars();
                            }
                        }
                        else
                        {
                            Debug.LogWarning("[수신 실패] " + jsonData["error"]);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError("[수신 중 알 수 없는 오류] " + ex.Message);
                    }
                }
            )
        );
    }
    #endregion
}
