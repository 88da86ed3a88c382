/*
 * Shows loading progress on a slider and as a whole-number percentage, resetting both to zero each
 * time the window is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

using Zensator.DinoBlock;

/**
 * Loading 창
 */
namespace Zensator
{
    public class JWindow_Loading : JWindow_base
    {
        public static JWindow_Loading Instance;

        public Slider LoadingSlider;
        public Text LoadingPercent;

        public override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public void OnEnable()
        {
            LoadingSlider.value = 0f;
            LoadingPercent.text = "0 %";
        }

        public void SetProgress(float progress)
        {
            LoadingSlider.value = progress;
            // Rounds to no decimals, e.g. 0.456 becomes 45.6 and shows "46 %".
            LoadingPercent.text = string.Format("{0:0} %", progress * 100f);
        }
    }
}
