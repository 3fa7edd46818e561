using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one-shot effects from reused copies of their prefabs. A copy shows for lifetime seconds,
/// then it is hidden and waits for the next effect of its prefab.
/// </summary>
public class ParticlePool : MonoBehaviour
{
    private static ParticlePool instance;

    /// <summary>
    /// The one in the scene; one is made when there is none.
    /// </summary>
    public static ParticlePool Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<ParticlePool>();
                if (!instance)
                {
                    instance = new GameObject(nameof(ParticlePool)).AddComponent<ParticlePool>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Seconds an effect shows before its copy goes back to the pool.
    /// </summary>
    public float lifetime = 2f;

    private readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    /// <summary>
    /// Shows a copy of the prefab at that place: a hidden copy if one is free, else a new one.
    /// </summary>
    public GameObject CreateFx(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (prefab == null)
        {
            return null;
        }
        if (!pools.TryGetValue(prefab, out var copies))
        {
            copies = new List<GameObject>();
            pools.Add(prefab, copies);
        }
        copies.RemoveAll(copy => !copy);

        var fx = copies.Find(copy => !copy.activeSelf);
        if (fx == null)
        {
            fx = Instantiate(prefab, position, rotation);
            copies.Add(fx);
        }
        else
        {
            fx.transform.position = position;
            fx.transform.rotation = rotation;
        }
        fx.SetActive(true);
        StartCoroutine(Recycle(fx));
        return fx;
    }

    private IEnumerator Recycle(GameObject fx)
    {
        yield return new WaitForSeconds(lifetime);
        if (fx)
        {
            fx.SetActive(false);
        }
    }
}
