/*
 * Plays one extinguish clip, picked at random, on this object's AudioSource at start.
 */
using UnityEngine;

namespace UnityStandardAssets.Effects
{
    public class SmokeParticles : MonoBehaviour
    {
        public AudioClip[] extinguishSounds;

        private void Start()
        { 
            // The integer Random.Range excludes its upper bound, so the index always lies within
            // the array.
            GetComponent<AudioSource>().clip = extinguishSounds[Random.Range(0, extinguishSounds.Length)];
            GetComponent<AudioSource>().Play();
        }
    }
}
