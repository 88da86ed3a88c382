/*
 * Makes a UI element follow the mouse. OnEnable registers this instance as the static Instance and
 * seeds both stored positions. Each Update then copies the pointer's screen position into the
 * element's RectTransform.
 */
using UnityEngine;

namespace Zensator.DinoBlock
{
    public class DbMouseCursor : MonoBehaviour
    {
        public static DbMouseCursor Instance;

        Vector2 _currentPos;
        Vector2 _prevPos;

        private void OnEnable()
        {
            Instance = this;

            _currentPos = Input.mousePosition;
            _prevPos = _currentPos;
        }

        private void Update()
        {
            _prevPos = _currentPos;
            _currentPos = Input.mousePosition;

            this.gameObject.GetComponent<RectTransform>().position = new Vector3(_currentPos.x, _currentPos.y, 0);
        }
    }
}
