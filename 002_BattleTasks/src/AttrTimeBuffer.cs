/*
 * Buffers that change one property of their owner while a timed buff lasts. AttrTimeBuffer adds
 * flat and percentage bonuses through the owner's effect totals in AddBuffer, and subtracts its
 * running totals in RemoveBuffer. DynamicAttrBuffer works differently: it reads the current HP,
 * energy, shield or speed of an Aircraft owner, applies the flat change and then the percent
 * change, and writes the result straight back. Its change is not undone on removal, except for the
 * shield-clearing case.
 */
using UnityEngine;

//属性持续型buffer行为器,属性持续类法术攻击，ROW效果就是根据Proportion和Value对Row对应属性进行加成
public class AttrTimeBuffer : TimeBuffer
{

    public float addPercent;
    public int addNum;

    /// <summary>
    /// Running sums of what AddBuffer has applied; RemoveBuffer subtracts these, so removal cancels
    /// the bonus passed in.
    /// </summary>
    public float totalPercent;
    public int totalNum;
    public bool destroyClear; // 销毁清空

    public AttrTimeBuffer(BufferData data)
        : base(data)
    {
        addPercent = data.addPercent;
        addNum = data.addNum;
    }

    /// <summary>
    /// 添加buff内容执行
    /// </summary>
    override public void AddBuffer()
    {
        if (addNum != 0)
        {
            // The running total, not the single step, is passed on; with addNum 5 and one call, 5
            // is added and RemoveBuffer later adds -5.
            totalNum += addNum;
            owner.AddEffectProNum(propertyName, totalNum);
        }

        if (addPercent != 0)
        {
            totalPercent += addPercent;
            owner.AddEffectProPercent(propertyName, totalPercent);
        }
    }


    // 移除buff效果
    override public void RemoveBuffer()
    {
        // 直接减一遍
        if (addNum != 0) owner.AddEffectProNum(propertyName, -totalNum);
        if (addPercent != 0) owner.AddEffectProPercent(propertyName, -totalPercent);
    }
}


// 改变某个属性值，可持续一段时间，类似药剂瓶
public class DynamicAttrBuffer : AttrTimeBuffer
{
    public DynamicAttrBuffer(BufferData data)
        : base(data)
    {
    }

    override public void AddBuffer()
    {
        // In PVP, HP, energy and shield changes are skipped entirely.
        if (GameInfo.gameType == GameType.PVP)
        {
            if (propertyName == Configs.Language.ReadEnergy || propertyName == Configs.Language.ReadShield || propertyName == Configs.Language.ReadHp)
            {
                return;
            }
        }

        Aircraft owner = this.owner as Aircraft;
        // Only an Aircraft owner has the properties read below; other units get no effect.
        if (!owner)
        {
            return;
        }
        // 每次执行前重置一下generalValue   
        float generalValue = 0;
        if (propertyName == Configs.Language.ReadHp)
        {
            if (owner != null)
            {
                generalValue = owner.HP;
            }
        }
        else if (propertyName == Configs.Language.ReadEnergy)
        {
            if (owner != null)
            {
                generalValue = owner.Energy;
            }
        }
        else if (propertyName == Configs.Language.ReadShield)
        {
            if (owner != null)
            {
                generalValue = owner.Shield;
            }
        }
        else if (propertyName == Configs.Language.ReadSpeed)
        {
            if (owner != null)
            {
                generalValue = owner.Speed;
            }
        }
        else if (propertyName == Configs.Language.Ignored)
        {
            return;
        }
        else
        {
            // An unrecognised name is logged, but processing continues with a base value of 0.
            UnityEngine.Debug.LogError(Configs.Language.UnknownPropertyLog + propertyName);
        }

        // 执行时的实际值
        if (addNum != 0) generalValue += addNum;
        // The flat bonus comes first, then the percent: HP 100, addNum 20 and addPercent 0.1 give
        // (100 + 20) * 1.1 = 132.
        if (addPercent != 0) generalValue *= (1 + addPercent);
        if (propertyName == Configs.Language.WriteHp)
        {
            if (owner != null)
            {
                owner.HP = generalValue;
            }
        }
        else if (propertyName == Configs.Language.WriteEnergy)
        {
            if (owner != null)
            {
                owner.Energy = generalValue;
            }
        }
        else if (propertyName == Configs.Language.WriteShield)
        {
            if (owner != null)
            {
                owner.Shield = generalValue;
            }
        }
        else if (propertyName == Configs.Language.WriteSpeed)
        {
            if (owner != null)
            {
                owner.Speed = generalValue;
            }
        }
    }

    /// <summary>
    /// 执行移除
    /// </summary>
    override public void RemoveBuffer()
    {
        Aircraft owner = this.owner as Aircraft;
        // Only this property is reverted on removal; other changes made by AddBuffer stay.
        if (propertyName == Configs.Language.ClearShieldOnRemove)
        {
            if (owner)
            {
                owner.Shield = 0;
            }
        }
    }
}
