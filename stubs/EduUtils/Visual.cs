// Stand-in for the maker's EduUtils visual parts (bars, number displays, effects, fade screen),
// written from the game's calls to it. Nothing is drawn: each part keeps the state it would show.
using System;
using System.Collections;
using EduUtils.Events;
using UnityEngine;
using UnityEngine.Events;

namespace EduUtils.Visual
{
    /// <summary>
    /// A bar filled to precentage (0..100) by scaling its transform's x.
    /// </summary>
    public class ScalingBar : MonoBehaviour
    {
        private float _precentage;

        public float precentage
        {
            get => _precentage;
            set
            {
                _precentage = value;
                transform.localScale = new Vector3(value / 100f, transform.localScale.y, transform.localScale.z);
            }
        }
    }

    /// <summary>
    /// Shows a whole number.
    /// </summary>
    public class ObjectSequenceNumberDisplay : MonoBehaviour
    {
        public int currentNumber;

        public void setNumber(int number)
        {
            currentNumber = number;
        }
    }

    /// <summary>
    /// Marks an object drawn in grayscale.
    /// </summary>
    public class EDUGrayscale : MonoBehaviour
    {
    }

    /// <summary>
    /// Shows a serialized field read-only in the inspector.
    /// </summary>
    public class ReadOnlyAttribute : Attribute
    {
    }

    /// <summary>
    /// A particle effect: after its lifetime it raises ParticleSystemDone and destroys its object.
    /// </summary>
    public class ParticleSystemCleaner : MonoBehaviour
    {
        [SerializeField] private float _lifetime = 1f;

        public event UnityAction<ParticleSystemEvent> ParticleSystemDone;

        private IEnumerator Start()
        {
            yield return new WaitForSeconds(_lifetime);
            ParticleSystemDone?.Invoke(new ParticleSystemEvent());
            Destroy(gameObject);
        }
    }
}

namespace EduUtils.Visual.FadeScreen
{
    public enum FadeState
    {
        VISIBLE,
        INVISIBLE
    }

    /// <summary>
    /// A cover over the whole screen that fades in and out, raising FadeEvent at each end.
    /// </summary>
    public class FadeScreen : MonoBehaviour
    {
        public event UnityAction<FadeScreen, FadeState> FadeEvent;

        /// <summary>
        /// The starting state and the layer are what the renderer would draw, so they are not kept.
        /// </summary>
        public static FadeScreen CreateFadeScreen(FadeState state, string layer)
        {
            return new GameObject("fadeScreen").AddComponent<FadeScreen>();
        }

        public void FadeInOut(float fadeTime, float holdTime)
        {
            StartCoroutine(FadeInOutCoroutine(fadeTime, holdTime));
        }

        private IEnumerator FadeInOutCoroutine(float fadeTime, float holdTime)
        {
            yield return new WaitForSeconds(fadeTime);
            FadeEvent?.Invoke(this, FadeState.VISIBLE);
            yield return new WaitForSeconds(holdTime + fadeTime);
            FadeEvent?.Invoke(this, FadeState.INVISIBLE);
        }
    }
}
