/*
 * A list item type that adds only an Icon Image to JListItem_base.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
    public class DbListItem_Picture : JListItem_base
    {
        public Image Icon;
    }
}
