/*
 * Spawner that uses the pool on the same object. It plays the audio prefab at its own position
 * forever, one copy every spawnInterval seconds with a random pitch. If musicPrefab is set, it
 * also runs one fixed sequence of music spawns.
 */
using System.Collections;
using PathologicalGames;
using UnityEngine;

public class ReallySimpleAudioSpawner : MonoBehaviour
{
    public AudioSource prefab;
    public AudioSource musicPrefab;
    public float spawnInterval = 2;

    private SpawnPool pool;

    private void Start()
    {
        // The SpawnPool must be on this same GameObject.
        pool = GetComponent<SpawnPool>();
        StartCoroutine(Spawner());
        if(musicPrefab != null)
        {
            StartCoroutine(MusicSpawner());
        }
    }

    private IEnumerator MusicSpawner()
    {
        AudioSource music = pool.Spawn(musicPrefab);
        yield return new WaitForSeconds(2);
        // Only the first music copy is despawned. The second and third are just stopped and stay
        // spawned.
        pool.Despawn(music.transform);
        yield return new WaitForSeconds(1);
        music = pool.Spawn(musicPrefab);
        yield return new WaitForSeconds(2);
        music.Stop();
        yield return new WaitForSeconds(1);
        music = pool.Spawn(musicPrefab);
        yield return new WaitForSeconds(2);
        music.Stop();
    }

    private IEnumerator Spawner()
    {
        while (true)
        {
            AudioSource _audio = pool.Spawn(prefab, transform.position, transform.rotation);
            // Each copy gets a pitch between 0.7 and 1.4.
            _audio.pitch = Random.Range(0.7f, 1.4f);
            yield return new WaitForSeconds(spawnInterval);
        }
    }
}
