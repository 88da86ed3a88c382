/*
 * Spins the object about its local up axis while the left button stays held after a press whose
 * ray hit a collider. Horizontal mouse movement sets the angle.
 */
using UnityEngine;

namespace Zensator.DinoBlock
{
  public class DbMainActor : DbBaseObject
  {
    public float RotSpeed = 100f;
    private bool _selected = false;
    private Vector3 _lastTouchPosition;

    public void ResetRotation()
    {
      transform.localRotation = Quaternion.identity;
    }

    void Update()
    {
      RaycastHit hit;
      // A ray hitting any collider starts the spin, not only a hit on this object.
      if (Input.GetMouseButtonDown(0))
      {
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit))
        {
          _lastTouchPosition = Input.mousePosition;
          _selected = true;
        }
      }

      if (_selected)
      {
        var delta = Input.mousePosition - _lastTouchPosition;
        _lastTouchPosition = Input.mousePosition;

        // Horizontal pixel delta times RotSpeed times the frame time gives degrees; at 60 frames a
        // second, 3 px at 100 turn 5 degrees.
        transform.Rotate(Vector3.up, delta.x * RotSpeed * Time.deltaTime);

        // This is checked after rotating, so the frame of release still applies its last movement.
        if (Input.GetMouseButton(0) == false)
        {
          _selected = false;
        }
      }
    }
  }
}
