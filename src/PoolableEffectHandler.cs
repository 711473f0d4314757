/*
 * Plays pooled PoolableEffect instances. Instantiation must run first: it stores the id, creates
 * the queue and prepares the pool with _capacity prefabs. Each Play pops an item, positions and
 * plays it, and adds it to the queue. When any item raises OnReady, the front container is
 * unsubscribed and removed whichever item fired, so the queue stays correct only if effects finish
 * in the order they started. Pause, Stop and the counters act on every queued container.
 */
using UnityEngine;
using System.Collections.Generic;
using WelbeVel.Effects.Impl;
using WelbeVel.Effects.Api;
using WelbeVel.Pool.Api;
using WelbeVel.Pool.Impl;

public class PoolableEffectHandler : EffectHandlerBase
{
    [SerializeField]
    private PoolBase _pool;

    [SerializeField]
    private PoolableEffect _prefab;
    
    [SerializeField]
    private int _capacity;

    [SerializeField]
    private bool _resizable;

    private Queue<Container> _queue;
    private bool _isPlaying;

    public override int ID
    {
        get { return _id; }
    }

    public override bool IsPlaying
    {
        get
        {
            // Reflects only the oldest queued effect's IsAlive. The queue must already exist, so
            // Instantiation has to run before this is read.
            bool ret = false;
            if (_queue.Count > 0)
            {
                ret = _queue.Peek().Effect.IsAlive;
            }
            return ret;
        }
    }

    public override int CountAlive
    {
        get
        {
            int ret = 0;
            if (_queue != null)
            {
                foreach (Container container in _queue)
                {
                    if (container.Effect.IsAlive)
                    {
                        ret++;
                    }
                }
            }
            return ret;
        }
    }

    public override void Instantiation(int id)
    {
        _id = id;
        _queue = new Queue<Container>();
        _pool.Instantiation(_prefab, _capacity, _resizable);
    }
    
    public override void Play()
    {
        Play(Vector3.zero, Quaternion.identity);
    }

    public override void Play(Vector3 position)
    {
        Play(position, Quaternion.identity);
    }

    public override void Play(Vector3 position, Quaternion rotation)
    {
        // Every queued effect is told to play again before the new one starts, so paused effects
        // resume. Example: three paused effects plus one Play call leaves four playing.
        if (_queue.Count > 0)
        {
            foreach (Container container in _queue)
            {
                if (container.Effect != null)
                {
                    container.Effect.Play();
                }
            }
        }

        Container newContainer = new Container();
        newContainer.PoolableItem = _pool.Pop(true);
        newContainer.PoolableItem.OnReady += Effect_OnReady;

        // An item without an IEffect component is still queued, but it is not moved or played.
        newContainer.Effect = newContainer.PoolableItem.GameObject.GetComponent<IEffect>();
        if (newContainer.Effect != null)
        {
            newContainer.Effect.Transform.position = position;
            newContainer.Effect.Transform.rotation = rotation;
            newContainer.Effect.Play();
        }
        _queue.Enqueue(newContainer);
    }

    public override void Pause()
    {
        foreach (Container container in _queue)
        {
            if (container.Effect != null)
            {
                container.Effect.Pause();
            }
        }
    }

    public override void Stop()
    {
        foreach (Container container in _queue)
        {
            if (container.Effect != null)
            {
                container.Effect.Stop();
            }
        }
    }

    void Effect_OnReady()
    {
        Container container = _queue.Peek();
        container.PoolableItem.OnReady -= Effect_OnReady;
        _queue.Dequeue();
    }

    public class Container
    {
        public IEffect Effect;
        public IPoolableItem PoolableItem;
    }
}
