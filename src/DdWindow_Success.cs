using UnityEngine;

/// <summary>
/// Shows the popup with its first image turned on.
/// </summary>
public class DdWindow_Success : MonoBehaviour
{
  public GameObject Popup;
  public GameObject[] Images; //0 : STOP, 1 : OK, 2 : STOP2

  public void ActivePopup()
  {
    Popup.SetActive(true);
    Images[0].SetActive(true);
  }
}
