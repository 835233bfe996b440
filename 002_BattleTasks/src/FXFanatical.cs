/*
 * Applies the skill once to each attackable entity within DamageRadius of the effect when the
 * normal animation phase begins. In preview mode it also keeps the effect on its owner during the
 * begin and normal phases. Start creates the hit list and reads the radius, and
 * OnNormalAnimUpdateStart then scans Entity.AllEntities, recording each hit so the same entity is
 * not hit twice by this effect.
 */
using Protocols;
using System.Collections.Generic ;
using UnityEngine ;
using UnityEngine.Events ;

public class FXFanatical : FXBase
{
    List<Entity> AttackedEntitys ;

    float Radius ;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
    public FXFanatical()
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
    private void Start()
    {
        AttackedEntitys = new List<Entity>();
        // Compared directly against squared distance, with no halving: a DamageRadius of 40
        // reaches entities closer than 40 units.
        Radius = skillConfig.DamageRadius ;
        
        gameObject.name = "FXFanatical";
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
    protected override void OnNormalAnimUpdateStart()
    {
        base.OnNormalAnimUpdateStart() ;
        // Hits are gathered first, and Apply runs after the scan over AllEntities is done.
        List<Entity> toAdd = new List<Entity>();
        foreach( Entity item in Entity.AllEntities )
        {
            Vector3 dis = ( item.transform.position - transform.position) ;
            float temp = dis.sqrMagnitude ;
            // The test is strict, so an entity exactly at Radius is not hit.
            if( !( temp < Radius * Radius ) )
            {
                continue ;
            }

            if(AttackedEntitys.Contains(item))
            {
                continue ;
            }
            if(!item.IsAttackableBy(owner,true,false))
            {
                continue;
            }
            AttackedEntitys.Add(item);
            toAdd.Add(item);
        }

        foreach( Entity item in toAdd )
        {
            Apply(item);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
    protected override void NormalUpdate(float progress, float relativeProgress)
    {
        base.NormalUpdate(progress,relativeProgress);
        // Outside preview mode the position is not changed here.
        if (GameInfo.PreviewMode)
        {
            base.transform.position = owner.transform.position;
        }       
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
    protected override void BeginAnimUpdate(float progress, float relativeProgress)
    {
        base. BeginAnimUpdate(progress,relativeProgress);
        if (GameInfo.PreviewMode)
        {
            base.transform.position = owner.transform.position;
        }       
    }
}
