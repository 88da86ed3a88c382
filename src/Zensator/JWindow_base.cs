/*
 * Base for UI windows: opens and closes them, reports pointer presses as focus requests, and
 * disables their buttons either all at once on a timer or by parent group. Each timed lock is
 * tracked by an id returned to the caller, so ButtonUnlock can stop the timer early; otherwise the
 * timer re-enables the buttons and runs the timeout callback. Static helpers instantiate,
 * enumerate and remove list item components under a parent transform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace Zensator
{
    /// <summary>
    /// Window базовый класс
    /// </summary>
    public class JWindow_base : JObject, IPointerDownHandler
    {
        public static Action<JWindow_base> OnFocusWindow;

        /// <summary>
        /// 창을 최상단에 보여지도록 할건지
        /// </summary>
        public bool BringToFront = true;

        /// <summary>
        /// 창 선택시 최상단으로 나오도록 할 것인지
        /// </summary>
        public bool UsingFocusWindow = true;

        /// <summary>
        /// Resources/GUI 경로 변경
        /// </summary>
        public static string GuiPath { get; set; }

        protected RectTransform _rectTransform;
        /// <summary>
        /// Looks the component up on every access, unlike _rectTransform, which is cached once in
        /// Awake.
        /// </summary>
        public RectTransform RectTransform { get { return GetComponent<RectTransform>(); } }

        System.Collections.Generic.Dictionary<long, Coroutine> _overlap_coroutine =
            new System.Collections.Generic.Dictionary<long, Coroutine>();

        // group button를 한번에 제어하기 위해 grouping해놓는다
        System.Collections.Generic.Dictionary<string, List<Button>> _button_groups =
            new System.Collections.Generic.Dictionary<string, List<Button>>();

        string _disable_group_name;
        #region interface
        public virtual void Open()
        {
            gameObject.SetActive(true);
        }

        public virtual void Close()
        {
            JSingleton<JWindowManager>.Instance?.CloseWindow(this);
        }

        public virtual bool ToggleOpenClose()
        {
            bool activeSelf = gameObject.activeSelf;
            gameObject.SetActive(!activeSelf);
            return !activeSelf;
        }

        public virtual bool ToggleOpenClose(GameObject go)
        {
            bool activeSelf = go.activeSelf;
            go.SetActive(!activeSelf);
            // Unlike the parameterless overload, which returns the new state, this returns the
            // state before the toggle.
            return activeSelf;
        }
        #endregion

        #region
        public override void Awake()
        {
            base.Awake();

            _rectTransform = GetComponent<RectTransform>();
        }

        public virtual void SetPosition(Vector3 pos)
        {
            // Needs Awake to have run first, since it uses the cached _rectTransform.
            _rectTransform.anchoredPosition = pos;
        }

        public virtual void RefreshData()
        {

        }

        public virtual void FadeEnd()
        {

        }

        #endregion

        private class OverlapInfo
        {
            public float _wait_time;
            public Action _error_action;
            public long _coroutine_id;
        }

        // 일정 시간동안 button 동작 불가
        public long ButtonLock(Action error_action = null)
        {
            // Uses a 10 second timeout; error_action runs only if the lock is not released before
            // then.
            return ButtonLock(10f, error_action);
        }

        // 일정 시간동안 button 동작 불가
        public virtual long ButtonLock(float wait_time, Action error_action = null)
        {
            long coroutine_id = JUtil.CreateUniqueId();
            // The coroutine is started by method name with the info as its single argument, and
            // its handle is stored under a fresh id so ButtonUnlock can stop it.
            _overlap_coroutine.Add(coroutine_id, StartCoroutine("OverlapButtonCoroutine",
                new OverlapInfo() { _wait_time = wait_time, _error_action = error_action, _coroutine_id = coroutine_id }));

            return coroutine_id;
        }

        // ButtonLock 해제, button 동작 다시 가능
        public virtual bool ButtonUnlock(long coroutine_id, bool enable_button = true)
        {
            if (_overlap_coroutine.ContainsKey(coroutine_id))
            {
                // Stopping the coroutine before its wait ends means error_action is never invoked
                // for this lock.
                StopCoroutine(_overlap_coroutine[coroutine_id]);
                if (enable_button)
                {
                    // button 다시 가능하도록
                    EnableButton();
                }
                _overlap_coroutine.Remove(coroutine_id);
                // Returns false when a pending lock was found and released, true when the id was
                // unknown or already finished.
                return false;
            }

            return true;
        }

        // 일정 시간동안 button 동작 불가 루틴
        IEnumerator OverlapButtonCoroutine(OverlapInfo overlap_info)
        {
            DisableButton();
            yield return new WaitForSeconds(overlap_info._wait_time);

            // Re-enables every child button even if another lock with a later deadline is still
            // running.
            EnableButton();

            overlap_info._error_action?.Invoke();
            _overlap_coroutine.Remove(overlap_info._coroutine_id);
        }

        public void DisableButton()
        {
            // GetComponentsInChildren without includeInactive skips buttons under inactive
            // objects, so they keep their interactable state.
            foreach (var btn in gameObject.GetComponentsInChildren<Button>())
            {
                btn.interactable = false;
            }
        }

        public void EnableButton()
        {
            foreach (var btn in gameObject.GetComponentsInChildren<Button>())
            {
                btn.interactable = true;
            }
        }

        // 그룹버튼단위로 모두 비활성화. 현재 선택된 버튼의 그룹이어야 한다.
        public void DisableGroupButton()
        {
            if(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null)
            {
                return;
            }
            Transform group_tm = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.parent;
            // Groups are keyed by parent name; the cache is rebuilt from scratch when the selected
            // button's parent is not yet in it.
            if (!_button_groups.ContainsKey(group_tm.name))
            {
                SetGroupButton();
            }
            foreach (var btn in _button_groups[group_tm.name])
            {
                btn.interactable = false;
            }

            // Only one disabled group is remembered; disabling another group replaces it, and
            // EnableGroupButton restores just the last one.
            _disable_group_name = group_tm.name;
        }

        public void EnableGroupButton()
        {
            if (_disable_group_name != null)
            {
                foreach (var btn in _button_groups[_disable_group_name])
                {
                    btn.interactable = true;
                }
            }

            _disable_group_name = null;
        }

        public void SetGroupButton()
        {
            _button_groups.Clear();
            foreach (var btn in gameObject.GetComponentsInChildren<Button>())
            {
                if (btn.transform.parent == null)
                {
                    continue;
                }
                var parent = btn.transform.parent.gameObject;
                // Parents that share a name end up in one list, e.g. two children both named Row
                // form a single group holding all their buttons.
                if (!_button_groups.ContainsKey(parent.name))
                {
                    _button_groups.Add(parent.name, new List<Button>());
                }
                _button_groups[parent.name].Add(btn);
            }
        }

        #region IPointerDownHandler members

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Raises the static event with this window for any listener; nothing happens when
            // focus is turned off or no one has subscribed.
            if (UsingFocusWindow) OnFocusWindow?.Invoke(this);
        }

        #endregion

        public static void ClearListItem(Transform parentTM)
        {
            JUtil.DestroyAllChildren(parentTM);
        }

        /// <param name="prefab">리스트 아이템 프리팹</param>
        /// <param name="parentTM">리스트</param>
        public static T AddListItem<T>(GameObject prefab, Transform parentTM, bool resetTM = true) where T : JListItem_base
        {
            // Created at the world origin and then parented with its world position kept, which
            // resetTM overrides with a zero local position and unit scale.
            GameObject go = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);

            // Null if the prefab root has no T component.
            T comp = go.GetComponent<T>();

            go.transform.SetParent(parentTM);
            if (resetTM)
            {
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
            }

            return comp;
        }

        public static IEnumerable<T> GetListItems<T>(Transform parentTM) where T : JListItem_base
        {
            // Yields lazily over direct children only, skipping those without a T component.
            for (int i=0; i<parentTM.childCount; i++)
            {
                T item = parentTM.GetChild(i).GetComponent<T>();
                if(item != null)
                {
                    yield return item;
                }
            }
        }

        public static void RemoveListItem<T>(Transform parentTM, Func<T, bool> pred) where T : JListItem_base
        {
            // Walks from the last child to the first so indexes stay valid; Destroy takes effect
            // only at the end of the frame, so removed children still count until then.
            for (int i = parentTM.childCount - 1; i >= 0; i--)
            {
                var item = parentTM.GetChild(i).GetComponent<T>();
                if(item != null && pred(item))
                {
                    GameObject.Destroy(item.gameObject);
                }
            }
        }
    }
}
