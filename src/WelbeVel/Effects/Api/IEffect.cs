/*
 * Contract for a playable effect that can be paused, stopped and checked for being alive.
 */
using UnityEngine;

namespace WelbeVel.Effects.Api
{
    public interface IEffect
    {
        bool IsAlive { get; }
        Transform Transform { get; }

        void Play();
        void Pause();
        void Stop();
    }
}
