using UnityEngine;

//When an AI-controlled unit or general uses its ability. The conditions are set per deck entry in DeckData
//(DeckEntry.abilityUse, generalAbilityUse) and copied to CharacterBaseBehavior.abilityCondition.
//All conditions must be met; no conditions means "use the ability as soon as it is ready".
public class AIAbilityUse
{
    public enum ConditionType
    {
        HP_BELOW_PERCENT,   //own hp is at or below conditionValue % of max hp
        TARGET_COUNT        //at least conditionValue enemies are targeted / in sight
    }

    [System.Serializable]
    public struct AbilityCondition
    {
        public ConditionType conditionType;
        public float conditionValue;
    }

    public static bool ability_condition_met(CharacterBaseBehavior unit, AbilityCondition[] conditions)
    {
        if (conditions == null || conditions.Length == 0)
        {
            return true;
        }

        for (int i = 0; i < conditions.Length; i++)
        {
            if (!single_condition_met(unit, conditions[i]))
            {
                return false;
            }
        }

        return true;
    }

    static bool single_condition_met(CharacterBaseBehavior unit, AbilityCondition condition)
    {
        switch (condition.conditionType)
        {
            case ConditionType.HP_BELOW_PERCENT:
                return unit.combatData.maxHp > 0 && unit.combatData.hp * 100f <= unit.combatData.maxHp * condition.conditionValue;

            case ConditionType.TARGET_COUNT:
                int targetCount = unit.targetQueue != null ? unit.targetQueue.Count : 0;
                if (unit.targetLockedOn != null)
                {
                    targetCount++;
                }
                return targetCount >= condition.conditionValue;
        }

        return true;
    }
}
