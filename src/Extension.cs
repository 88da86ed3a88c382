/*
 * Finds a descendant Transform by name, for a GameObject or a Transform, returning the first match
 * or null.
 */
using UnityEngine;

public static class Extension
{
  public static Transform FindTransform (this GameObject parentObj, string objName)
  {
    return FindTransform (parentObj.transform, objName);
  }

  public static Transform FindTransform (this Transform parentTM, string objName)
  {
    if (parentTM == null)
      return null;

    // Searches depth first, so a match deep inside an earlier child wins over a later direct child
    // with the same name.
    foreach (Transform child in parentTM)
    {
      if (child.name == objName )
        return child;

      Transform _tm = FindTransform (child.transform, objName);
      if (_tm != null )
        return _tm;
    }
    return null;
  }
}
