/*
 * Defines the serializable records used as network data: the user, a furniture blueprint's block
 * counts, and a house with its placed furniture. DbNetDataCenter keeps the current user, the
 * house, the selected stage and the manager-mode flag as static state that every scene reads and
 * writes. InitVirtualDatas replaces the user with fixed sample values.
 */
using System;
using System.Collections.Generic;

namespace Zensator.DinoBlock
{
    [Serializable]
    public class DbNetData : JNetData
    {

    }

    [Serializable]
    public class DbNetData_User : DbNetData
    {
        public string UserID;
        public string Password;
        public string SchoolID;
        public string Name;
        public string SchoolTeacher;
        public int SchoolClass;     //??학년
        public int SchoolIndex;     //??번
        public int CumulativeScore;
        public int MaxLevel;

        /// <summary>
        /// This property is separate from DbNetDataCenter.SelectStage; setting one does not change
        /// the other.
        /// </summary>
        public int SelectStage { get; set; }

        /// <summary>
        /// GetBlockCount indexes this array by the eBlockType value, so the block types used must
        /// map to 0 through 3 for these four entries.
        /// </summary>
        public int[] BlockCounts = new int[] { 20, 50, 15, 15 };

        public List<string> Furnitures = new List<string>();

        public string GetSchoolClass => $"{SchoolClass}학년";
        public string GetSchoolIndex => $"{SchoolIndex}번";

        public int AddScore(int resultScore)
        {
            // Adds to the running total and returns the new total. For example, a total of 120
            // plus a result of 30 returns 150.
            return CumulativeScore += resultScore;
        }

        public int GetBlockCount(eBlockType type)
        {
            return BlockCounts[(int)type];
        }

        public int GetQuizIndex(int stage)
        {
            // The index is the school year times 10000 plus the stage times 1000. For example,
            // year 4 at stage 2 gives 42000.
            return SchoolClass * 10000 + 1000 * stage;
        }
    }

    [Serializable]
    public class DbNetData_FurnitureBlueprint : DbNetData
    {
        public int[] BlockCounts = new int[4];
    }

    [Serializable]
    public class JNetData_House : JNetData
    {
        public long HouseID;        //집 ID
        public string Name;         //집 이름
        public long OwnerUserID;    //집 소유자

        public JNetData_Furniture[] Furnitures; 
    }

    [Serializable]
    public class JNetData_Furniture : JNetData
    {
        public long FurnitureID;        //가구 인스턴스 ID
        public long HouseID;            //해당 가구가 속한 집의 ID
        public string AssetName;        //가구가 리소스 경로와 동일합니다.

        public float PositionX;         //그리드 위의 X 위치
        public float PositionY;         //그리드 위의 Y 위치 (계층)
        public float PositionZ;         //그리드 위의 Z 위치

        public float RotationY;         //가구의 회전
    }

    public static class DbNetDataCenter
    {
        public static DbNetData_User User = new DbNetData_User();
        public static JNetData_House House = new JNetData_House();
        public static int SelectStage;
        public static bool IsManagerMode;


        public static void InitVirtualDatas()
        {
            // This replaces the whole user object, so any block counts, furniture or stage set
            // earlier are reset to their defaults.
            User = new DbNetData_User()
            {
                Name = "아무개",
                SchoolID = "새싹 초등학교",
                SchoolClass = 3,
                SchoolIndex = 32,
                SchoolTeacher = "김하늘",
                CumulativeScore = 0,
                MaxLevel = 0
            };
        }
    }
}
