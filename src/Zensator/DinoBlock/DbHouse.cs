/*
 * Stores the most recently woken house in Current and shows or hides its GameObject on request.
 */
using UnityEngine;

namespace Zensator.DinoBlock
{
  public class DbHouse : DbBaseObject
  {
    public static DbHouse Current;

    public void Awake()
    {
      Current = this;
    }

    public void Active()
    {
      gameObject.SetActive(true);
    }

    public void DeActive()
    {
      gameObject.SetActive(false);
    }
  }
}
