using UnityEngine;

namespace WelbeVel.Effects.Impl
{
    /// <summary>
    /// Plays one kind of effect for an effects manager, which gives each handler its id.
    /// </summary>
    public abstract class EffectHandlerBase : MonoBehaviour
    {
        protected int _id;

        public abstract int ID { get; }
        public abstract bool IsPlaying { get; }
        public abstract int CountAlive { get; }

        public abstract void Instantiation(int id);

        public abstract void Play();
        public abstract void Play(Vector3 position);
        public abstract void Play(Vector3 position, Quaternion rotation);
        public abstract void Pause();
        public abstract void Stop();
    }
}
