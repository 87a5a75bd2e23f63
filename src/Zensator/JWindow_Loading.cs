/*
 * Loading window with a slider and a percent label. It registers itself as Instance in Awake,
 * resets to 0 on each enable, and SetProgress shows a fraction from 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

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
            LoadingSlider.value = 0.0f;
            LoadingPercent.text = "0 %";
        }

        public void SetProgress(float progress)
        {
            LoadingSlider.value = progress;
            // The format rounds to whole percent. For example, 0.456 shows as "46 %".
            LoadingPercent.text = string.Format("{0:0} %", progress * 100.0f);
        }
    }
}
