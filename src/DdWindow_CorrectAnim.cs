using UnityEngine;

/// <summary>
/// Turns on the result root object when ActiveResult is called.
/// </summary>
public class DdWindow_CorrectAnim : MonoBehaviour
{
  public GameObject ResultRoot;
  public GameObject[] ResultList; //0 : Panel, 1 : O, 2 : X

  public void ActiveResult()
  {
    ResultRoot.SetActive(true);
  }
}
