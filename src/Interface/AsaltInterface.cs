/*
 * Main menu screen built on MainInterface, with category selection, a results button and a
 * test-generation button. When the game is not owned, the category controls open the buy box, and
 * only the first category keeps its colour. Generating a test collects the checked categories into
 * the static Filters and loads "TestScene". If none are checked, a toast slides in and slides out
 * again after a delay.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Interface;
using EduUtils.Interface.Navigation;
using Scripts.Asalt.UI;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Scripts.Asalt.Interface
{
    public class AsaltInterface : MainInterface
    {
        [Space]
        [Header("Asalt")]
        [SerializeField] private UIResultsScreen _resultsScreen;

        [SerializeField] private ClickableCategory[] _clickableCategoryes;
        [SerializeField] private GameObject _checkmarkPrefab;

        [SerializeField] private GameObject _resultsButton;
        [SerializeField] private GameObject _testGenerateButton;
        [SerializeField] private RectTransform _toastr;

        /// <summary>
        /// Static, so the selected category values survive the scene load into TestScene.
        /// </summary>
        public static int[] Filters;
        /// <summary>
        /// The toast's two tweens are kept so that a later click can kill or rewind them before
        /// starting new ones.
        /// </summary>
        private Tween _toastrIn;
        private Tween _toastrOut;

        private void Start()
        {
            base.Start();

            _resultsButton.AddComponent<MouseEventSystem>().MouseEvent += ShowResultsScreen;
            _testGenerateButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += GenerateTest;

            // In this case only index 0 gets SetState(true). SetState(false) adds a grayscale
            // effect to every other category.
            if (!ownsGame)
            {
                for (int i = 0; i < _clickableCategoryes.Length; i++)
                {
                    var category = _clickableCategoryes[i];
                    category.OnCategoryClick += HandleCategoryClick;
                    category.SetState(i == 0);
                }
            } 
        }

        /// <summary>
        /// Any locked category click opens the buy box. The category name is not used.
        /// </summary>
        private void HandleCategoryClick(string targetName)
        {
            showBuyBox(null, MouseEventType.CLICK);
        }

        private void GenerateTest(GameObject target, MouseEventType type)
        {
            switch (type)
            {
                case MouseEventType.CLICK:

                    if (Navigator.getInstance().isLoading)
                        return;

                    List<int> selectedCategories = new List<int>();

                    foreach (var clickableCategory in _clickableCategoryes)
                    {
                        if (clickableCategory.IsChecked)
                        {
                            // The Category enum value is stored as its integer.
                            selectedCategories.Add((int)clickableCategory.Category);
                        }
                    }

                    if (selectedCategories.Count > 0)
                    {
                        Filters = selectedCategories.ToArray();

                        // Stops any toast animation still running before the scene changes.
                        _toastrIn?.Kill();
                        _toastrOut?.Kill();

                        var sb = new StringBuilder();

                        foreach (var category in selectedCategories)
                        {
                            sb.Append((Category)category);
                            sb.Append(", ");
                        }

                        // Drops the trailing ", " so two categories log as "A, B" rather than "A,
                        // B, ".
                        if (sb.Length > 0)
                            sb.Length -= 2;

                        Debug.Log("Selected: " + sb.ToString());
                        Navigator.getInstance().LoadLevel("TestScene");
                    }
                    else
                    {
                        // Rewinding before killing puts the toast back at the in-tween's start
                        // position. Repeated clicks then restart the slide cleanly.
                        _toastrIn?.Rewind();
                        _toastrIn?.Kill();
                        _toastrOut?.Kill();

                        _toastr.gameObject.SetActive(true);
                        // Slides the toast to y = -100 over 0.25 s. Separately, the out-tween
                        // waits 3 s, moves it to y = 80 over 0.25 s, and then deactivates it.
                        _toastrIn = _toastr.DOAnchorPosY(-100, .25f).SetEase(Ease.OutExpo);

                        _toastrOut = _toastr.DOAnchorPosY(80, .25f).SetEase(Ease.InOutExpo).SetDelay(3)
                            .OnComplete(() => _toastr.gameObject.SetActive(false));
                    }

                    break;
            }
        }

        private void ShowResultsScreen(GameObject target, MouseEventType type)
        {
            switch (type)
            {
                case MouseEventType.CLICK:
                    // Ignored during a level load or when the results screen is already open.
                    if (Navigator.getInstance().isLoading || !_resultsScreen.IsHidden)
                        return;

                    _resultsScreen.Show();
                    break;
            }
        }
    }
}
