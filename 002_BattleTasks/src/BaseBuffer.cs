/*
 * Common base for buff behaviours. The constructor copies the owner, ids and timing from
 * BufferData. Init plays an optional looping sound and then applies the effect through AddBuffer,
 * and Destroy stops that sound and then undoes the effect through RemoveBuffer. Subclasses decide
 * expiry in Update.
 */
using UnityEngine;

// 技能buffer 行为器 是 技能buffer里的一部分
abstract public class BaseBuffer
{

    protected Unit owner; //buffer的所有者。
    public string buffId;
    public int buffIndex;
    public string skillID;
    protected string propertyName;
    protected float interval = 0;
    protected float duration = 0;
    protected int skillIndex = -1;
    public Unit applier = null;
    public float createTime = 0;
    /// <summary>
    /// -1 means no sound is playing; Destroy only stops ids above 0.
    /// </summary>
    private int mSoundRntID = -1;

    protected BaseBuffer(BufferData data)
    {
        owner = data.owner;
        buffId = data.ID;
        buffIndex = data.index;
        skillID = data.skillID;
        skillIndex = data.skillIndex;
        applier = data.applier;
        propertyName = data.propertyName;
        interval = data.interval;
        duration = data.duration;
        createTime = Time.time;
    }

    /// <summary>
    /// buff刷新. 基础类，只刷新duration，不执行buff具体逻辑，返回true表示buff失效
    /// </summary>
    abstract public bool Update(float delta);

    //加载魔法特效 声音
    public void Init()
    {
        string soundPath = null;
        // Sound is only looked up for buffs with a non-zero duration; -1 also counts, so endless
        // buffs get it too.
        if (this.duration != 0)
        {
            soundPath = owner.bufferManager.GetSkillHitSoundPath(skillIndex);
            if (soundPath != null)
            {
                this.mSoundRntID = owner.PlaySound(soundPath, true);
            }
        }
        AddBuffer();
    }

    public void Destroy()
    {
        if (this.mSoundRntID > 0)
        {
            owner.StopSound(this.mSoundRntID);
        }
        RemoveBuffer();
    }

    /// <summary>
    /// 创建buff执行buff的内容，如d型只执行一次的buff(eg:伤害)，或者需初始化加算到单位属性里的buff。
    /// </summary>
    virtual public void AddBuffer() { }

    /// <summary>
    /// 移除buff；如d形buff赋予的额外属性，或者从owner.attr移除自己的属性。
    /// </summary>
    virtual public void RemoveBuffer() { }
}
