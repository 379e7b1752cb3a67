/*
 * Results overlay that animates one StatsBar per category from a stored PlayerPrefs score. Opening
 * the screen replays all bar and number tweens from zero. The reset button wipes every PlayerPrefs
 * entry and reloads the "Interface" level. The close button only hides the overlay.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Interface.Navigation;
using Scripts.Asalt.Interface;
using Scripts.Asalt.UI.Base;
using UnityEngine;

namespace Scripts.Asalt.UI
{
    public class UIResultsScreen : UIAbstractScreen
    {
        [SerializeField] private GameObject _closeButton;

        [SerializeField] private GameObject _resetButton;
        [SerializeField] private StatsBar _naturalNumbersBar;
        [SerializeField] private StatsBar _additionAndSubstractionBar;
        [SerializeField] private StatsBar _multiplyBar;
        [SerializeField] private StatsBar _divisionBar;
        [SerializeField] private StatsBar _operationsOrderBar;
        [SerializeField] private StatsBar _fractionsBar;
        [SerializeField] private StatsBar _geometryElementBar;
        [SerializeField] private StatsBar _measurementUnitsBar;

        private void Start()
        {
            _closeButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += CloseResultsScreen;
            _resetButton.AddComponent<MouseEventSystem>().MouseEvent += DoReset;
        }

        /// <summary>
        /// DeleteAll clears every PlayerPrefs key, not just the score keys below. Reloading
        /// "Interface" afterwards makes the menu re-read its progress values from the emptied
        /// store.
        /// </summary>
        private void DoReset(GameObject target, MouseEventType type)
        {
            switch (type)
            {
                case MouseEventType.CLICK:
                    if (Navigator.getInstance().isLoading)
                        return;

                    PlayerPrefs.DeleteAll();
                    Navigator.getInstance().LoadLevel("Interface");
                    break;
            }
        }

        private void CloseResultsScreen(GameObject target, MouseEventType type)
        {
            switch (type)
            {
                case MouseEventType.CLICK:
                    Hide();
                    break;
            }
        }

        /// <summary>
        /// Results are read fresh on each Show, so scores saved since the last opening appear. The
        /// args value is not passed on.
        /// </summary>
        public override void Show(object args = null)
        {
            base.Show();
            DisplayResults();
        }

        public override void Hide()
        {
            base.Hide();
        }

        private void DisplayResults()
        {
            // Each stored score is doubled before clamping in TweenScalingBar. A stored 25 shows
            // as 50%.
            TweenScalingBar(_naturalNumbersBar, PlayerPrefs.GetInt("NATURAL_NUMBERS_0_1M", 0) * 2);
            TweenScalingBar(_additionAndSubstractionBar, PlayerPrefs.GetInt("ADDITION_SUBSTRACTION", 0) * 2);
            TweenScalingBar(_multiplyBar, PlayerPrefs.GetInt("MULTIPLY", 0) * 2);
            TweenScalingBar(_divisionBar, PlayerPrefs.GetInt("DIVISION", 0) * 2);
            TweenScalingBar(_operationsOrderBar, PlayerPrefs.GetInt("OPERATIONS_ORDER", 0) * 2);
            TweenScalingBar(_fractionsBar, PlayerPrefs.GetInt("FRACTIONS", 0) * 2);
            TweenScalingBar(_geometryElementBar, PlayerPrefs.GetInt("GEOMETRY_ELEMENTS", 0) * 2);
            TweenScalingBar(_measurementUnitsBar, PlayerPrefs.GetInt("MEASUREMENT_UNITS", 0) * 2);
        }

        /// <summary>
        /// Clamps to 0–100, then tweens both the bar fill and the number display from 0 over 2 s
        /// with the same easing, so they finish together. The number target is rounded; 73.6 would
        /// display as 74.
        /// </summary>
        private void TweenScalingBar(StatsBar bar, float targetValue)
        {
            targetValue = Mathf.Clamp(targetValue, 0, 100);
            DOTween.To(() => bar.precentage, v => bar.precentage = v, targetValue, 2f).From(0f)
                .SetEase(Ease.OutExpo);

            DOTween.To(() => bar.PercentageNumber.currentNumber, x => bar.PercentageNumber.currentNumber = x,
                    Mathf.RoundToInt(targetValue), 2f)
                .From(0)
                .SetEase(Ease.OutExpo);
        }
    }
}
