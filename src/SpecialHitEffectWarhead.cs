/*
 * On touching an enemy-side character, the warhead spawns a copy of its custom hit effect, passes
 * it the hit data with that character filled in, and destroys itself. If it drops to ground level
 * without such a hit, it spawns the miss effect when one is set and is destroyed.
 */
using UnityEngine;

public class SpecialHitEffectWarhead : BaseWarhead 
{
	public BaseHitEffect customHitEffect;

	public override void OnCollisionEnter(Collision curCollision)
	{
		CharacterBaseBehavior tempChar = curCollision.collider.gameObject.GetComponent<CharacterBaseBehavior>();

		if(tempChar != null)
		{
			if (tempChar.playerOwner == (int)CombatGameGlobals.UnitType.ENEMY)
			{
                hitData.targetRef = (int)CombatGameGlobals.UnitType.ENEMY;
                hitData.target = tempChar;

                // The field is overwritten with the spawned instance, so later reads get the copy
                // and not the prefab.
                customHitEffect = Instantiate(customHitEffect.gameObject, transform.position, Quaternion.identity).GetComponent<BaseHitEffect>();
                customHitEffect.initialize_special_effect(hitData);
              

                Destroy(gameObject);
			}
		}
	}

	private void Update()
	{
		if (transform.position.y <= 0.1f)
		{
            Debug.Log(missEffect);
			if (missEffect != null)
			{
				Instantiate(missEffect, transform.position, Quaternion.identity);
			}
            Debug.Log("Miss effect created!");
            Destroy(gameObject);
		}
	}
}
