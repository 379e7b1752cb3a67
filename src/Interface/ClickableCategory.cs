/*
 * One selectable category tile on the menu. It toggles a checkmark on click, swaps between normal
 * and highlight visuals on hover, and animates a progress bar from a stored PlayerPrefs score.
 * Unless MainInterface.ownsGame is true, only the object named "natural_numbers" can be checked,
 * and clicks on any other tile are forwarded through OnCategoryClick instead. AsaltInterface reads
 * IsChecked and Category when building a test.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Interface;
using EduUtils.Visual;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Scripts.Asalt.Interface
{
	public class ClickableCategory : MonoBehaviour
	{
		[SerializeField] private GameObject _normalState;
		[SerializeField] private GameObject _highlightState;

		[SerializeField] private ScalingBar _progressBar;

		[SerializeField] private GameObject _checkmark;

	    [SerializeField] private Category _category;
		/// <summary>
		/// Shown read-only in the inspector. It changes only through the click toggle below.
		/// </summary>
		[SerializeField, ReadOnly] private bool _isChecked;
		public bool IsChecked { get => _isChecked; private set => _isChecked = value; }
		public Category Category { get => _category; private set => _category = value; }

		public event UnityAction<string> OnCategoryClick;

		/// <summary>
		/// Runs as a coroutine so the progress animation starts 0.5 s after the tile starts.
		/// </summary>
		private IEnumerator Start()
		{
			gameObject.AddComponent<MouseEventSystem>()
				.MouseEvent += HandleMouseEvent;
			// Sets a flag on the shared mouse processor. Each tile sets it to true.
			MouseEventProccessor.Instance.captureMouseMouveEvents = true;

            yield return new WaitForSeconds(0.5f);
			SetCategoryProgress();
		}

		/// <summary>
		/// Only a false state changes anything, by adding a grayscale component. Passing true never
		/// removes grayscale that was added earlier.
		/// </summary>
		public void SetState(bool state)
		{
			if (!state)
			{
				_normalState.AddComponent<EDUGrayscale>();
			}
		}

		private void SetCategoryProgress()
		{
			// The stored score is doubled and clamped to 0–100. A stored 30 gives 60%, and a
			// stored 60 gives 120, clamped to 100. A missing key gives 0.
			var percentage = Mathf.Clamp(PlayerPrefs.GetInt(_category.ToString(), 0) * 2, 0, 100);
			DOTween.To(() => _progressBar.precentage, p => _progressBar.precentage = p, percentage, 2f)
				.From(0f).SetEase(Ease.OutExpo);
		}

		private void HandleMouseEvent(GameObject target, MouseEventType type)
		{
			switch (type)
			{
				case MouseEventType.CLICK:
                    if (gameObject.name != "natural_numbers" && !MainInterface.ownsGame)
                    {
                        OnCategoryClick?.Invoke(gameObject.name);
                        return;
                    }
					// The new checked state is derived from the checkmark's current visibility.
					// This keeps the field and the visual in step even if the checkmark was
					// toggled elsewhere.
					_isChecked = !_checkmark.activeSelf;

					_checkmark.SetActive(_isChecked);
					break;

                case MouseEventType.OVER:
                    // Hover highlighting applies only to owned, non-"natural_numbers" tiles. The
                    // "natural_numbers" tile never swaps visuals.
                    if (MainInterface.ownsGame && gameObject.name != "natural_numbers")
                    {
                        ToggleGameObjectState(_normalState, false);
                        ToggleGameObjectState(_highlightState, true);
                    }
                    break;

                case MouseEventType.EXIT:
                    if (MainInterface.ownsGame && gameObject.name != "natural_numbers")
                    {
                        ToggleGameObjectState(_normalState, true);
                        ToggleGameObjectState(_highlightState, false);
                    }
                    break;

            }
		}

        /// <summary>
        /// The parameter hides the component's own gameObject. A null target, or one already in the
        /// requested state, is left untouched.
        /// </summary>
        private void ToggleGameObjectState(GameObject gameObject, bool state)
        {
            if (gameObject != null && gameObject.activeSelf != state)
            {
                gameObject.SetActive(state);
            }
        }
    }
}
