using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps copies of one prefab for reuse: Instantiate hands out an inactive copy (making a new one
/// when all are out) and Destroy takes it back, at once or after a delay.
/// </summary>
public class InstancePool
{
    readonly GameObject m_prefab;
    readonly Stack<GameObject> m_free = new Stack<GameObject>();
    readonly HashSet<GameObject> m_used = new HashSet<GameObject>();
    readonly List<KeyValuePair<GameObject, float>> m_returning = new List<KeyValuePair<GameObject, float>>();

    public InstancePool(GameObject prefab, int count)
    {
        m_prefab = prefab;
        for (int i = 0; i < count; i++)
        {
            m_free.Push(Create());
        }
    }

    GameObject Create()
    {
        GameObject go = Object.Instantiate(m_prefab);
        go.SetActive(false);
        return go;
    }

    public GameObject Instantiate()
    {
        ReturnDue();
        GameObject go = null;
        while (go == null && m_free.Count > 0)
        {
            go = m_free.Pop();
        }
        if (go == null)
        {
            go = Create();
        }
        m_used.Add(go);
        go.SetActive(true);
        return go;
    }

    public GameObject Instantiate(Vector3 position, Quaternion rotation)
    {
        GameObject go = Instantiate();
        go.transform.position = position;
        go.transform.rotation = rotation;
        return go;
    }

    public void Destroy(GameObject go, float delay)
    {
        if (go == null || !m_used.Contains(go))
        {
            return;
        }
        if (delay > 0f)
        {
            m_returning.Add(new KeyValuePair<GameObject, float>(go, Time.time + delay));
            return;
        }
        m_used.Remove(go);
        go.SetActive(false);
        m_free.Push(go);
    }

    // Copies whose delay has run out are taken back before the next one is handed out.
    void ReturnDue()
    {
        for (int i = m_returning.Count - 1; i >= 0; i--)
        {
            if (Time.time >= m_returning[i].Value)
            {
                GameObject go = m_returning[i].Key;
                m_returning.RemoveAt(i);
                Destroy(go, 0f);
            }
        }
    }

    // Destroys the free copies, and with all also those still handed out.
    public void CleanUp(bool all)
    {
        foreach (GameObject go in m_free)
        {
            if (go != null)
                Object.Destroy(go);
        }
        m_free.Clear();
        if (!all)
        {
            return;
        }
        foreach (GameObject go in m_used)
        {
            if (go != null)
                Object.Destroy(go);
        }
        m_used.Clear();
        m_returning.Clear();
    }
}
