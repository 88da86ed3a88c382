/*
 * Turns a call to DisableText into the DisableWarningText event on JEventHandler.
 */
using UnityEngine;

namespace Zensator.DinoBlock
{
  public class Animation_Manager:MonoBehaviour
  {
    public void DisableText()
    {
      JEventHandler.ExecuteEvent("DisableWarningText");
    }
  }
}
