/*
 * Loads the quiz and furniture tables from CSV files under one root folder into two public
 * dictionaries and keeps a single shared instance. Awake and Initialize both lead to LoadDatas,
 * and a static flag makes the loading happen once per process, whatever the number of instances.
 * The four quiz files all go into one int-keyed dictionary. DataInfo_Furniture and DataInfo_Quiz
 * each read one CSV row by column position.
 */
using System;
using System.Collections.Generic;

using SimpleJSON;

using UnityEngine;

public class DataInfoManager : MonoBehaviour
{
    public static DataInfoManager Instance;

    private string _rootpath = "03. Data/";

    public Dictionary<int, DataInfo_Quiz> _quiz_dic = new Dictionary<int, DataInfo_Quiz>();

    public Dictionary<string, DataInfo_Furniture> _furniture_dic = new Dictionary<string, DataInfo_Furniture>();

    /// <summary>
    /// Static, so the flag is shared by all instances and survives the destruction of the one that
    /// loaded.
    /// </summary>
    private static bool _is_load = false;
    public static bool IsLoad
    {
        get { return _is_load; }
    }

    public void Awake()
    {
        // Only the first instance becomes Instance, but every instance still calls LoadDatas,
        // which returns at once after the first load.
        if (Instance == null)
            Instance = this;

        LoadDatas();
    }

    /// <summary>
    /// Define Manager Data when booting
    /// 
    /// </summary>
    public static void Initialize()
    {
        // AddComponent runs Awake on the new component while Instance is still null, so Awake sets
        // Instance and loads; the call below then returns early on the flag.
        if (Instance == null)
            Instance = new GameObject(nameof(DataInfoManager)).AddComponent<DataInfoManager>();

        Instance.LoadDatas();
    }

    /// <summary>
    /// CSV Data Load
    /// 
    /// </summary>
    public virtual void LoadDatas()
    {
        if (_is_load == true)
            return;

        // The flag is set before the loads, so if a load throws, later calls do not try again.
        _is_load = true;

        CsvParser.Load<int, DataInfo_Quiz>(_quiz_dic, "Q3", _rootpath, false, false);
        CsvParser.Load<int, DataInfo_Quiz>(_quiz_dic, "Q4", _rootpath, false, false);
        CsvParser.Load<int, DataInfo_Quiz>(_quiz_dic, "Q5", _rootpath, false, false);
        CsvParser.Load<int, DataInfo_Quiz>(_quiz_dic, "Q6", _rootpath, false, false);

        CsvParser.Load<string, DataInfo_Furniture>(_furniture_dic, "Furnitures", _rootpath, false, false);
    }

    /// <summary>
    /// Overwrites the value when the key exists and adds it otherwise, so a duplicate key never
    /// throws.
    /// </summary>
    public static void AddCSV<T1, T2>(ref IDictionary<T1, T2> dict, T1 key, T2 new_value)
    {
        if (dict.ContainsKey(key))
        {
            dict[key] = new_value;
            return;
        }

        dict.Add(key, new_value);
    }

    /// <summary>
    /// Returns false when the key was not present.
    /// </summary>
    public static bool RemoveCSV<T1, T2>(ref IDictionary<T1, T2> dict, T1 key)
    {
        return dict.Remove(key);
    }

    public static void SaveCSV<T1, T2>(ref IDictionary<T1, T2> dict, List<string> attribute, string file_name, string path, string extension = ".txt")
    {

    }
}

public class DataInfo_Furniture : CsvData_base
{
    public string _id;
    public string _name;
    public int block0_count;
    public int block1_count;
    public int block2_count;
    public int block3_count;

    public int max_count;

    /// <summary>
    /// Columns in order: id, name, four block counts, max count.
    /// </summary>
    public override void Parse(string[] inputData)
    {
        int idx = 0;

        //--- 기본 카탈로그 ---
        _id = inputData[idx++];
        _name = inputData[idx++];

        block0_count = ParseInt(inputData[idx++]);
        block1_count = ParseInt(inputData[idx++]);
        block2_count = ParseInt(inputData[idx++]);
        block3_count = ParseInt(inputData[idx++]);

        max_count = ParseInt(inputData[idx++]);
    }
}

/// <summary>
/// Question Data
///   
///   Key : id
///   1				Q_3		문제이름			Q번호	참조할그림이름	전경1	전경2	전경3	전경4	정답		  힌트	해설1	해설2   해설3	해설4   추가
///   - 학년번호 + 11레벨번호, 5 레벨 번호 넘어갈 경우 _01 => 111013
///   - true/false면 기본 데이터1(출력물)
///   - 기본 데이터는 그룹지어서 사용, 인물표시_일단은 해당이미지 중복 사용
///   - 참조 그림 이름은 참고할 데이터가 있으면 사용, Null X
/// </summary>
public class DataInfo_Quiz : CsvData_base
{
    public int _id;
    public string _quiz_content;
    public string _content_image_path = null;
    public string[] _quiz_examples = new string[4];
    public int _answer_index;
    public string _hint;
    public string _explanation;
    public string _explanation_image_path;
    public bool IsQuizImage
    {
        // True only when the image flag column was true, because the path stays null otherwise.
        get { return !string.IsNullOrEmpty(_content_image_path); }
    }

    /// <summary>
    /// Columns in order: id, content, image flag, four examples, answer number, hint, explanation,
    /// explanation image.
    /// </summary>
    public override void Parse(string[] inputData)
    {
        int idx = 0;

        //--- 기본 카탈로그 ---
        _id = ParseInt(inputData[idx++]);
        string content = inputData[idx++];
        // Braces become Unity rich-text color tags, so "a {b} c" shows b in red: "a
        // <color=#ff0000ff>b</color> c".
        content = content.Replace("{", "<color=#ff0000ff>");
        content = content.Replace("}", "</color>");
        _quiz_content = content;

        if(ParseBool(inputData[idx++]))
        {
            // The id is split into grade, stage and level digits; for id 31002, gradeId is 3,
            // helpCode 1002, stage 1 and level 2, giving "Q_3_1_2".
            int gradeId = _id / 10000;
            int helpCode = _id - (gradeId * 10000);
            int stage = helpCode / 1000;
            int level = helpCode - (stage * 1000);

            _content_image_path = $"Q_{gradeId}_{stage}_{level}";
        }

        // Reads exactly four example columns, one per slot of the array.
        for (int i = 0; i < _quiz_examples.Length; i++)
        {
            _quiz_examples[i] = inputData[idx++];
        }

        // The CSV answer is 1-based, so a stored 1 becomes index 0.
        _answer_index = ParseInt(inputData[idx++]) - 1;
        _hint = inputData[idx++];
        _explanation = inputData[idx++];
        _explanation_image_path = inputData[idx++];
    }
}
