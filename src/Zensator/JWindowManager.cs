/*
 * Singleton that shows and hides windows already placed under BaseCanvas, finding them by
 * component type, inactive ones included. Opening a window activates it, reparents it to
 * BaseCanvas, lays it out full-screen or at a given anchored position, and brings it to the front.
 * Closing either deactivates it or destroys it. Screen fades run as coroutines over
 * FadeImageCanvas and _fade_image, and a cached message box is shown and hidden through the same
 * window lookup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator
{
    public class JWindowManager : JSingleton<JWindowManager>
    {
        #region variables
        public Image _fade_image;               //화면이 바깥으로 나가기 위한 전체 화면 이미지
        public Canvas BaseCanvas;
        public Canvas PostCanvas;
        public Canvas FadeImageCanvas;          //화면 전체 페이드 인/아웃시 사용되는 캔버스

        public JWindow_MessageBox _messageBox;       //화면으로 보여지는 메시지 박스
        #endregion


        #region methods

        public virtual void Awake()
        {
            // _messageBox must be assigned before Awake; it starts hidden.
            _messageBox.gameObject.SetActive(false);
        }

        public void OpenWindow(eWindowID type)
        {
        }

        public void OpenGameExitMessageBox()
        {
        }

        public void OpenWindow<T>(bool fullscreen = true) where T : JWindow_base
        {
            // The task is discarded after WrapErrors, so callers get no window back. This overload
            // defaults to full-screen, while the (x, y) overloads do not.
            _ = this.OpenWindowAsync<T>(0f, 0f, fullscreen).WrapErrors();
        }

        public void OpenWindow<T>(float x, float y) where T : JWindow_base
        {
            _ = this.OpenWindowAsync<T>(x, y).WrapErrors();
        }

        public async Task<T> OpenWindowAsync<T>(bool fullscreen = true) where T : JWindow_base
        {
            return await this.OpenWindowAsync<T>(0f, 0f, fullscreen);
        }

        /// <summary>
        /// Open window
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="x">for normal window</param>
        /// <param name="y">for normal window</param>
        /// <param name="fullscreen">for fullscreen window</param>
        /// <returns></returns>
        public async Task<T> OpenWindowAsync<T>(float x, float y, bool fullscreen = false) where T : JWindow_base
        {
            // A window that is not already somewhere under BaseCanvas is not found; the method
            // then logs an error and returns null rather than creating one.
            var window = this.FindWindow<T>();
            if (null != window)
            {
                window.gameObject.SetActive(true);
                window.transform.SetParent(BaseCanvas.transform);

                if (true == fullscreen)
                {
                    // Zero offsets make the window's edges coincide with its anchors, so it fills
                    // whatever area its anchors span.
                    window.GetComponent<RectTransform>().offsetMin = Vector3.zero;
                    window.GetComponent<RectTransform>().offsetMax = Vector3.zero;
                }
                else
                {
                    window.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
                }
                window.GetComponent<RectTransform>().localScale = Vector3.one;
                // The last sibling is drawn last, so the window appears above its siblings.
                window.transform.SetAsLastSibling();
            }
            else
            {
                JLogger.WriteError("[Error]Cant Found Window-" + typeof(T).Name);
            }
            return window;
        }

        public bool IsOpened<T>() where T : JWindow_base
        {
            var window = this.FindWindow<T>();
            // activeSelf reads the window's own flag, regardless of whether its parents are
            // active.
            return (null != window && window.gameObject.activeSelf);
        }

        public void ToggleWindow<T>(float x, float y) where T : JWindow_base
        {
            _ = this.ToggleWindowAsync<T>(x, y).WrapErrors();
        }

        /// <summary>
        /// 창 켜고 닫기 토글
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public async Task ToggleWindowAsync<T>(float x, float y) where T : JWindow_base
        {
            if (true == this.IsOpened<T>())
            {
                // Closing here only deactivates the window, so FindWindow can locate the same
                // instance when it is toggled open again.
                this.CloseWindow<T>(false);
            }
            else
            {
                await this.OpenWindowAsync<T>(x, y);
            }
        }

        /// <summary>
        /// Unlike the instance overload, this one destroys by default.
        /// </summary>
        public void CloseWindow<T>(bool destroy = true) where T : JWindow_base
        {
            var window = this.FindWindow<T>();
            this.CloseWindow(window, destroy);
        }

        public void CloseWindow(JWindow_base window, bool destroy = false)
        {
            if (null == window)
                return;

            // disable
            if (false == destroy)
                window.gameObject.SetActive(false);
            else
                Destroy(window.gameObject);
        }

        public T FindWindow<T>() where T : JWindow_base
        {
            // The true argument includes inactive children, which is how closed-but-kept windows
            // are found again.
            return BaseCanvas.GetComponentInChildren<T>(true);
        }

        public async Task<T> FindWindowAsync<T>() where T : JWindow_base
        {
            var window = this.FindWindow<T>();
            if (null == window)
            {
                // Waits one WaitForUpdate, then searches again. There is no cap on retries, so
                // this completes only once a T exists under BaseCanvas.
                await new WaitForUpdate();
                window = await this.FindWindowAsync<T>();
            }
            return window;
        }

        public void CloseAllWindows()
        {
        }

        /// <summary>
        /// 페이드 아웃 후 바로 페이드 인된다.
        /// 이때 fun_next() 함수 내에서 다음 스텝을 진행한다.
        /// </summary>
        /// <param name="fun_next"></param>
        public virtual void FadeOutIn(float duration, System.Action fun_next)
        {
            // A non-positive duration skips the fade and runs fun_next at once.
            if (duration <= 0)
            {
                fun_next();
            }
            else
            {
                StartCoroutine(coroutine_fadeOutIn(duration, fun_next));
            }
        }

        /// <summary>
        /// Takes the same path as FadeOutIn: an immediate call for a non-positive duration,
        /// otherwise coroutine_fadeOutIn.
        /// </summary>
        public virtual void FadeOutIn2(float duration, System.Action fun_next)
        {
            if (duration <= 0)
            {
                fun_next();
            }
            else
            {
                StartCoroutine(coroutine_fadeOutIn(duration, fun_next));
            }
        }

        public System.Collections.IEnumerator coroutine_fadeOutIn(float duration, System.Action fun_next)
        {
            // The sequence covers the screen, runs fun_next while covered, holds half a second,
            // and uncovers. It then hides the image and disables the canvas so it no longer draws.
            FadeImageCanvas.enabled = true;
            _fade_image.gameObject.SetActive(true);
            yield return this.FadeImage(false, duration);
            fun_next();
            yield return new WaitForSeconds(.5f);
            yield return this.FadeImage(true, duration);
            _fade_image.gameObject.SetActive(false);                    //겹쳐있던 점 해제
            FadeImageCanvas.enabled = false;
        }

        public System.Collections.IEnumerator coroutine_fadeIn(float duration)
        {
            // Pairs with coroutine_fadeOut, which hides the image and disables the canvas again.
            FadeImageCanvas.enabled = true;
            _fade_image.gameObject.SetActive(true);
            yield return _fade_image.DOFade(1, duration).WaitForCompletion();
        }

        public System.Collections.IEnumerator coroutine_fadeOut(float duration)
        {
            // Fades alpha to 0 with a DOTween tween and waits for it to finish before hiding the
            // image and disabling the canvas.
            yield return _fade_image.DOFade(0, duration).WaitForCompletion();
            _fade_image.gameObject.SetActive(false);
            FadeImageCanvas.enabled = false;
        }

        public System.Collections.IEnumerator coroutine_fadeOutIn2(float duration)
        {
            FadeImageCanvas.enabled = true;
            yield return _fade_image.DOFade(1, duration);
            yield return new WaitForSeconds(.5f);
            yield return _fade_image.DOFade(0, duration);
            FadeImageCanvas.enabled = false;
        }

        /// <summary>
        /// Sets the image to white with alpha i / duration each frame; with duration 2, i = 0.5
        /// gives alpha 0.25. fadeAway steps from 1 toward 0, and otherwise the alpha steps from 0
        /// toward 1.
        /// </summary>
        private IEnumerator FadeImage(bool fadeAway, float duration = 1f)
        {
            // fade from opaque to transparent
            if (fadeAway)
            {
                // loop over 1 second backwards
                for (float i = duration; i >= 0; i -= Time.deltaTime)
                {
                    // set color with i as alpha
                    _fade_image.color = new Color(1, 1, 1, i / duration);
                    yield return null;
                }
            }
            else// fade from transparent to opaque
            {
                // loop over 1 second
                for (float i = 0; i <= duration; i += Time.deltaTime)
                {
                    // set color with i as alpha
                    _fade_image.color = new Color(1, 1, 1, i / duration);
                    yield return null;
                }
            }
        }

        /// <summary>
        /// 메시지 박스 보이기/감추기
        /// </summary>
        public async void ShowMessageBox()
        {
            // 메시지 박스 활성화
            if (null == _messageBox)
            {
                // When no box is cached, the JWindow_MessageBox under BaseCanvas is opened at
                // anchored position (0, 0), not full-screen, and cached for later calls.
                _messageBox = await this.OpenWindowAsync<JWindow_MessageBox>(false);
            }
            _messageBox.gameObject.SetActive(true);
        }

        public void CloseMessageBox(eMessageBoxButton btnType = eMessageBoxButton.OK)
        {
            _messageBox.gameObject.SetActive(false);
            // The box is hidden first, then the CloseWindow event is raised on its object with the
            // pressed button type.
            JEventHandler.ExecuteEvent(_messageBox.gameObject, "CloseWindow", btnType);
        }


        /// <summary>
        /// common function
        /// </summary>
        public void ShowErrorMessage()
        {
            this.ShowMessageBox();
        }
        #endregion

        public void SetMessageBox(JWindow_MessageBox msgbox)
        {
            // Replaces the box that ShowMessageBox and CloseMessageBox act on.
            _messageBox = msgbox;
        }
    }
}
