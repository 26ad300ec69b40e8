using UnityEngine;

public class BaseStatModifier {

	private CharacterBaseBehavior myCharacter;

	public struct BaseStatModifierData
	{
		private float duration, frequency;
		private UnitData.TankCombatData modifyStat;
	}

    
	// Use this to initialize stat modifier
	public virtual void initialize_modifier(CharacterBaseBehavior effectedUnit, BaseStatModifierData modifyData)
	{
		this.myCharacter = effectedUnit;

	}

    // Add action on what to do per frame
	public virtual bool run_modifier()
	{
		return true;
	}

    // Remove the modifier
	public virtual void remove_modifier()
	{
		
	}
}
