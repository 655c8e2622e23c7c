using UnityEngine;

namespace UnityStandardAssets.Effects
{
    public class ParticleSystemMultiplier : MonoBehaviour
    {
        // a simple script to scale the size, speed and lifetime of a particle system

        public float multiplier = 1;

        private void Start()
        {
            ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem system in systems)
            {
                // Size and speed scale fully but lifetime uses the halfway blend, so a multiplier
                // of 0.5 gives lifetime ×0.75.
                system.startSize *= multiplier;
                system.startSpeed *= multiplier;
                // particle system is too slowed by multiplier alone, blend halfway towards 1 to arrive to a more balanced value
                system.startLifetime *= Mathf.Lerp(multiplier, 1 , 0.5f);
                // Clearing and restarting drops particles already emitted with the unscaled
                // values.
                system.Clear();
                system.Play();
            }
        }
    }
}
