using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// 아이템 관리 변수
    /// </summary>
    public class JListItem_base : JObject
    {
    }
}
