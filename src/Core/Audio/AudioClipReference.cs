using UnityEngine;

namespace Core.Audio
{
    /// <summary>
    /// One of the clips the AudioManager holds, by its place in the manager's list.
    /// </summary>
    public class AudioClipReference
    {
        public readonly int index;
        public readonly AudioClip clip;

        public AudioClipReference(int index, AudioClip clip)
        {
            this.index = index;
            this.clip = clip;
        }
    }
}
