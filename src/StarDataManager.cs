/*
 * Keeps the best star count for each grade, stage and level in a 6x6x5 array. It loads them from a
 * JSON string saved in PlayerPrefs under "starData" and saves one cell back each time a higher
 * count is set. The JSON uses 1-based keys "gradeN" and "stageN" holding level arrays with 0-based
 * indices. MultiKeyDictionary is a two-level dictionary whose indexer creates missing inner
 * dictionaries.
 */
using UnityEngine;
using SimpleJSON;
using Zensator;
using System.Text;

/// <summary>
/// stage 클리어 별 데이터 관리용 스크립트 
/// </summary>
public class StarDataManager : MonoBehaviour
{
    public const int MAX_GRADE = 6;
    public const int MAX_STAGE = 6;
    public const int MAX_LEVEL = 5;

    static StarDataManager _instance;
    public static StarDataManager Instance
    {
        get
        {
            return _instance;
        }
    }


    void Awake()
    {
        // Instance is whichever component woke last.
        _instance = this;
    }

    private int[,,] starDatas = new int[MAX_GRADE, MAX_STAGE, MAX_LEVEL];
    /// <summary>
    /// 클레이 별 저장용 변수
    /// </summary>
    public int[,,] StarDatas
    {
        get
        {
            return starDatas;
        }
        set
        {
            starDatas = value;
        }
    }

    /// <summary>
    /// 게임내 전체 stage에 별 정보를 초기화 합니다.
    /// </summary>
    /// <param name="jsonData"></param>
    public void InitStageStars(JSONNode jsonData)
    {
        for (int a = 0; a < MAX_GRADE; a++)
        {
            for (int i = 0; i < MAX_STAGE; i++)
            {
                for (int j = 0; j < MAX_LEVEL; j++)
                {
                    // Cell [a,i,j] comes from "grade(a+1)"/"stage(i+1)"[j]; [0,0,0] reads grade1,
                    // stage1, index 0.
                    StarDatas[a, i, j] = jsonData["grade" + (a + 1).ToString()]["stage" + (i + 1).ToString()][j];
                }
            }
        }
    }

    public void SetStageStars(int grade, int stage, int level, int star)
    {
        // Only raises a count: with 2 stored, star 1 does nothing and star 3 stores 3 and saves.
        if (StarDatas[grade, stage, level] < star)
        {
            StarDatas[grade, stage, level] = star;

            SendStarData(grade, stage, level);
        }

    }

    /// <summary>
    /// 로컬에 저장된 별 데이터를 불러와 별 값을 설정한다.
    /// </summary>
    public void GetStarData()
    {
        // With nothing saved, "{}" is parsed.
        JSONNode ResultNode = JSON.Parse(PlayerPrefs.GetString("starData", "{}"));

        InitStageStars(ResultNode);
    }

    /// <summary>
    /// 로컬 별 데이터를 변경한다.
    /// </summary>
    /// <param name="grade"></param>
    /// <param name="stage"></param>
    /// <param name="level"></param>
    public void SendStarData(int grade, int stage, int level)
    {
        // Re-reads the saved JSON so only this one cell changes and the other saved cells stay as
        // they are.
        JSONNode ResultNode = JSON.Parse(PlayerPrefs.GetString("starData", "{}"));

        if (ResultNode["grade" + (grade + 1).ToString()]["stage" + (stage + 1).ToString()] == null)
        {
            ResultNode["grade" + (grade + 1).ToString()]["stage" + (stage + 1).ToString()] = new JSONArray();

            // A new stage array is seeded with MAX_LEVEL zeros, so index level exists before it
            // is written.
            for (int i = 0; i < MAX_LEVEL; i++)
            {
                ResultNode["grade" + (grade + 1).ToString()]["stage" + (stage + 1).ToString()].Add(0);
            }
        }

        ResultNode["grade" + (grade + 1).ToString()]["stage" + (stage + 1).ToString()][level] = StarDatas[grade, stage, level];

        // Writes the whole document back under the same key.
        PlayerPrefs.SetString("starData", ResultNode.ToString());

    }

    //에디터 단순 테스트용
    public static int GetStarJudge(int rank)
    {
        // Rank 1 gives 3 stars and rank 3 gives 1.
        return 4 - rank;
    }
}

/// <summary>
/// Dictionary of inner dictionaries addressed by two keys.
/// </summary>
public class MultiKeyDictionary<T1, T2, T3> : System.Collections.Generic.Dictionary<T1, System.Collections.Generic.Dictionary<T2, T3>>
{
    /// <summary>
    /// Hides the base indexer: reading an absent outer key adds and returns an empty inner
    /// dictionary, so reads never throw but do grow the map.
    /// </summary>
    public new System.Collections.Generic.Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!base.ContainsKey(key))
            {
                base.Add(key, new System.Collections.Generic.Dictionary<T2, T3>());
            }
            System.Collections.Generic.Dictionary<T2, T3> dic;
            base.TryGetValue(key, out dic);

            return dic;
        }
    }
    /// <summary>
    /// Unlike the indexer, adds nothing; false when the outer key is absent.
    /// </summary>
    public bool ContainsKey(T1 key1, T2 key2)
    {
        System.Collections.Generic.Dictionary<T2, T3> val;
        base.TryGetValue(key1, out val);

        if(null == val)
        {
            return false;
        }

        return val.ContainsKey(key2);
    }
}
