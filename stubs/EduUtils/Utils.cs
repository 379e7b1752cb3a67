// Stand-in for the maker's EduUtils helpers (random draws, shuffles, sounds, encryption),
// written from the game's calls to it. No audio device is here: a sound that plays is logged.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace EduUtils.GameUtil
{
    /// <summary>
    /// The indices that a Randomizer has not drawn yet.
    /// </summary>
    public class RandomRule
    {
        internal readonly List<int> left = new List<int>();

        public bool hasNumbersLeft()
        {
            return left.Count > 0;
        }
    }

    /// <summary>
    /// Draws the indices of a set of items at random, each once; with refill it starts over when
    /// all are drawn.
    /// </summary>
    public class Randomizer
    {
        public readonly RandomRule randomRule = new RandomRule();
        private readonly int _count;
        private readonly bool _refill;

        public Randomizer(Array items, bool refill)
        {
            _count = items.Length;
            _refill = refill;
            Fill();
        }

        /// <summary>
        /// With putBack the index stays in the draw.
        /// </summary>
        public int getRandom(bool putBack)
        {
            if (!randomRule.hasNumbersLeft() && _refill)
                Fill();
            int draw = ArrayUtils.Random.Next(randomRule.left.Count);
            int index = randomRule.left[draw];
            if (!putBack)
                randomRule.left.RemoveAt(draw);
            return index;
        }

        private void Fill()
        {
            for (int i = 0; i < _count; i++)
            {
                randomRule.left.Add(i);
            }
        }
    }

    /// <summary>
    /// Shuffles arrays and lists in place.
    /// </summary>
    public static class ArrayUtils
    {
        internal static readonly System.Random Random = new System.Random();

        public static void randomize<T>(ref T[] items)
        {
            Random.Shuffle(items);
        }

        public static void randomizeList<T>(ref List<T> items)
        {
            var shuffled = items.ToArray();
            Random.Shuffle(shuffled);
            items = new List<T>(shuffled);
        }
    }
}

namespace EduUtils.Sound
{
    /// <summary>
    /// Holds the game's sounds by group.
    /// </summary>
    public class SoundManager
    {
        private static SoundManager _instance;

        public static void reset()
        {
            _instance = null;
        }

        public static SoundManager getInstance()
        {
            return _instance ?? (_instance = new SoundManager());
        }

        public SoundClip addSound(AudioClip clip, string group)
        {
            return new SoundClip(clip, group);
        }
    }

    /// <summary>
    /// A sound of a group; playing it logs the clip.
    /// </summary>
    public class SoundClip
    {
        private readonly AudioClip _clip;
        private readonly string _group;

        internal SoundClip(AudioClip clip, string group)
        {
            _clip = clip;
            _group = group;
        }

        public void Play()
        {
            Debug.Log("Sound " + _group + ": " + _clip.name);
        }
    }
}

namespace EduUtils.Data
{
    /// <summary>
    /// Encrypts text with AES under this class's own key, as Base64; the same text always gives
    /// the same result, so it can serve as a saved key.
    /// </summary>
    public class Crypto
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("Scripts.Asalt saved questions"));

        public string Encrypt(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), new byte[16]));
            }
        }
    }
}
