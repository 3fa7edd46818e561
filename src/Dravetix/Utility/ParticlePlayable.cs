/*
 * Drives every particle system on this object and its children, inactive ones included, through
 * the playable commands; each call looks the systems up again, so systems added later are covered.
 */
using UnityEngine;

namespace Dravetix.Utility
{
    /// <summary>
    /// Plays the particle systems on this object and below it.
    /// </summary>
    public class ParticlePlayable : MonoBehaviour, IDravetixPlayable
    {
        public void Play()
        {
            foreach (var particle in GetComponentsInChildren<ParticleSystem>(true))
            {
                particle.Play();
            }
        }

        public void Stop()
        {
            foreach (var particle in GetComponentsInChildren<ParticleSystem>(true))
            {
                particle.Stop();
            }
        }

        public void Pause()
        {
            foreach (var particle in GetComponentsInChildren<ParticleSystem>(true))
            {
                particle.Pause();
            }
        }

        /// <summary>
        /// Resuming is the same as playing: Play continues a paused system from where it stopped.
        /// </summary>
        public void Resume()
        {
            Play();
        }
    }
}
