/*
 * A countdown shown as MM:SS text. StartTimer sets the remaining seconds and shows them at once.
 * Update counts down each frame while the timer runs; when the time drops below zero it stops the
 * timer and raises QuizTimeOut. Enabling or stopping resets the text to 00:00.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoBlock {
    public class UI_Timer : MonoBehaviour {
        private StringBuilder _builder = new StringBuilder();

        public Text _text_time;
        public RectTransform _img_timer;

        public bool _is_stop = true;
        private float _time;

        void Awake() {
            // If the field is unset, falls back to a descendant named Text_Time; if none is found,
            // _text_time stays null.
            if (null == _text_time) {
                Transform tm = Extension.FindTransform(this.gameObject, "Text_Time");
                if (null == tm) {
                    return;
                }

                _text_time = tm.GetComponent<Text>();
            }
        }

        private void OnEnable() {
            _is_stop = true;
            _text_time.text = "00:00";
        }

        public void StartTimer(float time) {
            _is_stop = false;
            _time = time;

            _builder.Length = 0;

            // Minutes wrap at 60 and seconds are the remainder, each padded to two digits: 125.7
            // truncates to 125 and shows 02:05.
            int minutes = (int)_time / 60 % 60;
            if (minutes < 10) {
                _builder.Append("0");
            }
            _builder.Append(minutes);
            _builder.Append(":");


            int seconds = (int)_time % 60;
            if (seconds < 10) _builder.Append("0");
            _builder.Append(seconds);

            _text_time.text = _builder.ToString();
        }

        public void StopTimer() {
            _is_stop = true;
            _text_time.text = "00:00";
        }


        private void Update() {

            if (!_is_stop) {
                _builder.Length = 0;

                _time -= Time.deltaTime;

                // The formatting below still runs in the frame the timer stops, so the shown text
                // comes from the negative time; -0.3 truncates to 0 and shows 00:00.
                if (_time < 0) {
                    StopTimer();
                    JEventHandler.ExecuteEvent("QuizTimeOut");
                }

                int minutes = (int)_time / 60 % 60;
                if (minutes < 10) {
                    _builder.Append("0");
                }
                _builder.Append(minutes);
                _builder.Append(":");


                int seconds = (int)_time % 60;
                if (seconds < 10) _builder.Append("0");
                _builder.Append(seconds);

                _text_time.text = _builder.ToString();
            }
        }
    }
}
