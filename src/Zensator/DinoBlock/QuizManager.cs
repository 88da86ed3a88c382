/*
 * Loads the four quiz tables Q3 to Q6 from the "03. Data/" path into one int-keyed dictionary when
 * the component awakes. The dictionary is filled only after Awake has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zensator.DinoBlock
{
    /// <summary>
    /// 퀴즈 데이터 저장
    /// </summary>
    public class QuizManager : MonoBehaviour
    {
        public Dictionary<int, DataInfo_Quiz> _quiz_dic = new Dictionary<int, DataInfo_Quiz>();
        private string _rootpath = "03. Data/";

        public void Awake()
        {
            CsvParser.Load<int, DataInfo_Quiz>(_quiz_dic, "Q3", _rootpath, false, false);
            CsvParser.Load<int, DataInfo_Quiz>(_quiz_dic, "Q4", _rootpath, false, false);
            CsvParser.Load<int, DataInfo_Quiz>(_quiz_dic, "Q5", _rootpath, false, false);
            CsvParser.Load<int, DataInfo_Quiz>(_quiz_dic, "Q6", _rootpath, false, false);
        }
    }
}
