/*
 * Base for scripts that animate parts of a terrain block. Unity's Start caches layer masks, the
 * Player-tagged object and the grandparent transform, then calls the subclass's StartDynamic.
 * Update forwards to UpdateDynamic only when the grandparent has a parent whose name starts with
 * Terrain Block. The static onMapEvent is shared by every instance.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public abstract class BaseDynamic : MonoBehaviour
{
    //-----------------------------------------------------------------------------
    // Public & Static
    
    public static MapEvent onMapEvent = new MapEvent();

    public class MapEvent : UnityEvent<GameObject, MapEventType>
    {
    }

    //-----------------------------------------------------------------------------
    // Protected / Private

    int m_CharacterLayerMask;
	int m_VehicleLayerMask;

    GameObject m_Player;
    Transform m_TerrainBlock;
    double m_ServerTimeDiff;
    bool m_Ready;

    protected int SolidLayerMask { get { return m_CharacterLayerMask; } }
    protected int VehicleLayerMask { get { return m_VehicleLayerMask; } }
    protected GameObject Player { get { return m_Player; } }
    protected Transform TerrainBlock { get { return m_TerrainBlock; }  }
    /// <summary>
    /// The stored offset is added to the local clock: Time.time 10 with an offset of 2.5 gives
    /// 12.5.
    /// </summary>
    protected double ServerTime { get { return Time.time + m_ServerTimeDiff; } }

    void Start()
    {
        m_CharacterLayerMask = LayerMask.GetMask("Solid");
        m_VehicleLayerMask = LayerMask.GetMask("Vehicles");

        m_Player = GameObject.FindWithTag("Player");
        // Precondition: this object has a parent that has a parent, since both are read without a
        // check.
        m_TerrainBlock = transform.parent.parent;
        
        //HACK
        m_Ready = m_TerrainBlock
            && m_TerrainBlock.parent
            && m_TerrainBlock.parent.name.StartsWith("Terrain Block");

        // StartDynamic runs even when not ready, so subclasses still set up, but their per-frame
        // updates stay off.
        StartDynamic();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_Ready == false)
        {
            return;
        }

        UpdateDynamic();
    }

    protected abstract void StartDynamic();
    protected abstract void UpdateDynamic();

    //-----------------------------------------------------------------------------
    // Public
    
    public static void SetServerTime(long time)
    {
    }
}
