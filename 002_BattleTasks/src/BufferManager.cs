/*
 * Keeps the list of timed buffers on one unit, ticks them each frame, and builds them either from
 * configs or from direct calls. CreateBuffer reads a BuffConfig, converts its millisecond times to
 * seconds, scales duration and value by skill level, and picks a buffer class through a static
 * property table shared by all managers. Each creation method takes its index from one counter,
 * and each path that stores a buffer first removes any buffer with the same ID, then adds it and
 * calls Init. Every removal path calls Destroy before dropping a buffer from the list.
 */
using System.Collections.Generic;
using UnityEngine;
using Configs;
using System.Linq;
using System.Runtime.CompilerServices;

public class BufferManager {

    private Unit owner;
    /// <summary>
    /// Incremented by every create method, including CreateBuffer calls that end up storing no
    /// buffer.
    /// </summary>
    private int uniqueBufferIndex;
    private List<BaseBuffer> buffers = new List<BaseBuffer>();

    /// <summary>
    /// Maps a skill ID to one pending hit sound path, which is consumed on its first read.
    /// </summary>
    private Dictionary<int, string> hitSounds = new Dictionary<int, string>();

    public BufferManager(Unit owner) {
        this.owner = owner;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update() {
        // Walks backwards so that RemoveAt does not shift an unvisited element into the current
        // slot.
        for (int i = buffers.Count - 1; i >= 0; i--) {
            // A true result from the buffer's own Update ends it, so it is destroyed and dropped
            // in the same pass.
            if (buffers[i].Update(Time.deltaTime)) {
                buffers[i].Destroy();
                buffers.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Static and built lazily, so all managers share one table mapping a property name to a buffer
    /// kind.
    /// </summary>
    private static Dictionary<string, int> attrDic;
    /// <summary> 
    /// 加一个buffer到指定 
    /// </summary> 
    /// <param name="applier">作用于自己或者敌人</param>
    ///  <param name="skillLevel">技能等级</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int CreateBuffer(string bufferId, Unit applier, string skillId, int skillLevel, int skillIndex) {
        BuffConfig config = ConfigManager.GetBuffConfig(bufferId);
        BufferData newData = new BufferData();
        newData.ID = bufferId;
        newData.index = uniqueBufferIndex++;
        newData.propertyName = config.Property;
        newData.interval = config.Interval / 1000f;
        newData.applier = applier;
        newData.skillID = skillId;
        newData.skillIndex = skillIndex;
        newData.owner = owner;
        BaseBuffer newBuffer = null;
        //计算buff的真实值和持续时间
        if (config.Duration > 0) {
            // Scales by level and converts to seconds, for example (2000 + 500 * 2) / 1000 gives 3
            // seconds. A duration of zero or less is kept unchanged.
            newData.duration = (config.Duration + config.DurationDelta * skillLevel) / 1000f;
        }
        else {
            newData.duration = config.Duration;
        }
        if (config.Property == "state") {
            newData.state = config.Value;
        }
        else {
            // A "|" after the first character marks a percent value, and only the text before it
            // is parsed. ValueDelta is expected to contain a "|" as well.
            int valueIndex = config.Value.IndexOf("|");
            if (valueIndex > 0) {
                // For example, Value "10|x" and ValueDelta "5|y" at level 2 give (10 + 5 * 2) /
                // 100 = 0.2.
                newData.addPercent = (float.Parse(config.Value.Remove(valueIndex)) +
                    float.Parse(config.ValueDelta.Remove(config.ValueDelta.IndexOf("|"))) * skillLevel) / 100f;
                newData.addNum = 0;
            }
            else {
                // For example, Value "30" and ValueDelta "5" at level 3 give 45 as a flat amount.
                newData.addNum = int.Parse(config.Value) + int.Parse(config.ValueDelta) * skillLevel;
                newData.addPercent = 0f;
            }
        }
        string stateName = config.Property;
        if (stateName != null && attrDic == null) {
            attrDic = new Dictionary<string, int>(10);
            attrDic.Add("moveSpeed", 0);
            attrDic.Add("critChance", 0);
            attrDic.Add("dodgeChance", 0);
            attrDic.Add("state", 1);
            attrDic.Add("ATK", 2);
            attrDic.Add("CRIT", 2);
            attrDic.Add("DEF", 2);
            attrDic.Add("SPEED", 2);
            attrDic.Add("HIT", 2);
            attrDic.Add("HP", 3);
        }

        int bufferType;
        // A missing table entry or a null property falls through to -1, which only logs an error.
        if (stateName == null || !attrDic.TryGetValue(stateName, out bufferType)) {
            bufferType = -1;
        }

        switch (bufferType) {
            case 0:
                newBuffer = new AttrTimeBuffer(newData);
                break;
            case 1:
                newBuffer = new StateTimeBuffer(newData);
                break;
            case 2:
                newBuffer = new DynamicAttrBuffer(newData);
                break;
            case 3:
                // HP stores no buffer. On an Aircraft owner it calls RemoveSkill twice, and on any
                // other owner it does nothing.
                Aircraft aircraft = owner as Aircraft;
                if (aircraft != null) {
                    aircraft.RemoveSkill();
                    aircraft.RemoveSkill();
                }
                break;
            default:
                Debug.LogError("Unsupport Buffer Property: " + config.Property);
                break;
        }

        if (newBuffer != null) {
            // Replaces the first existing buffer with the same ID, so a reapplied buffer restarts
            // instead of stacking.
            RemoveBufferById(bufferId);
            buffers.Add(newBuffer);
            // Init runs after the buffer is added to the list, so the buffer is already present
            // when its setup runs.
            newBuffer.Init();
        }
        return newData.index;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CreateSpeedUpBuffer(string name, float percent, float duration) {
        BufferData newData = new BufferData();
        // The caller's name is part of the ID, so each name keeps at most one speed buffer through
        // the removal below.
        newData.ID = "SPEED_UP" + name;

        newData.index = uniqueBufferIndex++;
        newData.propertyName = "moveSpeed";
        // The interval is set equal to the duration.
        newData.interval = duration;
        newData.applier = null;
        newData.skillID = "SPEED_UP" + name;
        newData.skillIndex = -1;

        newData.owner = owner;
        newData.duration = duration;
        newData.state = "StateBuffer";
        newData.addPercent = percent;
        newData.addNum = 0;

        AttrTimeBuffer buffer = new AttrTimeBuffer(newData);
        RemoveBufferById(newData.ID);
        buffers.Add(buffer);
        buffer.Init();
    }
    /// <summary>
    /// 创造一个状态前置的buffer
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CreateStateBuffer(BufferState state, float duration) {
        BufferData newData = new BufferData();
        StateTimeBuffer newBuffer = null;
        // Each BufferState gets a fixed ID, so creating it again replaces the earlier buffer for
        // that state.
        newData.ID = "STATE_BUFFER_" + state.ToString();

        newData.index = uniqueBufferIndex++;
        newData.propertyName = "state";
        newData.interval = 0f;
        newData.applier = null;
        newData.skillID = "STATE_BUFFER_" + state.ToString();
        newData.skillIndex = -1;
        newData.owner = owner;
        newData.duration = duration;
        newData.state = "StateBuffer";

        newBuffer = new StateTimeBuffer(newData, state);

        if (newBuffer != null) {
            RemoveBufferById(newData.ID);
            buffers.Add(newBuffer);
            newBuffer.Init();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveStateBuffer(BufferState state) {
        int mIndex = 0;
        while (mIndex < buffers.Count) {
            StateTimeBuffer sBuffer = buffers[mIndex] as StateTimeBuffer;
            // Only the first matching state buffer is removed, and Destroy is called on it first.
            if (sBuffer != null && sBuffer.bufferState == state) {
                sBuffer.Destroy();
                buffers.RemoveAt(mIndex);
                break;
            }
            else {
                mIndex++;
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveBufferById(string id) {
        var index = FindBufferIndexById(id);
        if (index != -1) {
            buffers[index].Destroy();
            buffers.RemoveAt(index);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveBufferByIndex(int index) {
        for (int i = 0; i < buffers.Count; i++) {
            // Every buffer whose buffIndex matches is removed. Stepping i back re-checks the
            // element that shifted into the freed slot.
            if (buffers[i].buffIndex == index) {
                buffers[i].Destroy();
                buffers.RemoveAt(i);
                i--;
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveAllBuffer() {
        foreach (var buff in buffers) {
            buff.Destroy();
        }
        // Clearing happens after every buffer has had Destroy called.
        buffers.Clear();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private int FindBufferIndexById(string id) {
        int l = buffers.Count;
        for (int i = 0; i < l; i++) {
            // Uses ordinal string equality and returns the first match, or -1 when there is none.
            if (buffers[i].buffId == id) return i;
        }
        return -1;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddSkillHitSoundPath(int skillID, string soundPath) {
        // The first path stored for a skill wins, and later paths are ignored until that one has
        // been read.
        if (hitSounds.ContainsKey(skillID)) {
            return;
        }
        hitSounds.Add(skillID, soundPath);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetSkillHitSoundPath(int skillID) {
        string str = "";
        // A hit removes the entry, so each stored path is returned once. On a miss, TryGetValue
        // sets str to null, and null is returned.
        if (hitSounds.TryGetValue(skillID, out str)) {
            hitSounds.Remove(skillID);
        }
        return str;
    }
}
