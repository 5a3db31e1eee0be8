using UnityEngine;

namespace Norvonor.LPEngine.MVC
{
    /// <summary>
    /// Plays a context's menu sounds.
    /// </summary>
    public class ContextSoundPlayer : MonoBehaviour
    {
        public enum SoundKey
        {
            Move,
            Select,
            Cancel
        }

        [SerializeField]
        private AudioSource _audioSource;

        /// <summary>
        /// One clip per SoundKey, in the order of the enum.
        /// </summary>
        [SerializeField]
        private AudioClip[] _clips;

        public void PlaySound(SoundKey key)
        {
            _audioSource.PlayOneShot(_clips[(int)key]);
        }
    }
}
