using System.Collections.Generic;
using UnityEngine;

//Player 3 of a battle: the enemy deck (testDeckData, set by CombatInitializer from the combat's enemy deck).
//It deploys its units in deck order as soon as its resources and cost limit allow, into the lanes where the
//player dropped units, and fires its general's abilities at the player's unit nearest to its general.
public class SimpleAILogic : BasePlayerLogic
{
    public DeckData testDeckData;
    public GameObject meteorPrefab;             //effect of an enemy unit coming down onto the field

    //AOE buffs that an enemy unit is running now: other enemy units do not cast the same buff on top of it
    public static List<string> aiUnitBuffActiveList = new List<string>();
    //x positions where the player deployed units, oldest first
    public static List<float> playerXDropPos = new List<float>();

    public override void initialize_player_logic()
    {
        base.initialize_player_logic();

        aiUnitBuffActiveList.Clear();
        playerXDropPos.Clear();

        fill_deck(testDeckData);
        playerGeneral.initialized_script(generalUnit);
    }

    public override void run_player_logic()
    {
        base.run_player_logic();

        update_buff_list();
        use_general_ability();
        deploy_unit();
    }

    void update_buff_list()
    {
        aiUnitBuffActiveList.Clear();

        List<CharacterBaseBehavior> aiUnits = combatScript.Player3List;
        for (int i = 0; i < aiUnits.Count; i++)
        {
            if (aiUnits[i] != null && aiUnits[i].runAbility && aiUnits[i].unitAbility != null
                && aiUnits[i].unitAbility.GetComponent<AOEBuffAbilityEffect>() != null)
            {
                aiUnitBuffActiveList.Add(aiUnits[i].unitAbility.abilityID);
            }
        }
    }

    void use_general_ability()
    {
        CharacterBaseBehavior target = get_nearest_player_unit();
        if (target == null || !AIAbilityUse.ability_condition_met(generalUnit, generalUnit.abilityCondition))
        {
            return;
        }

        for (int i = 0; i < generalUnit.generalAbilities.Count; i++)
        {
            if (generalUnit.ability_use_ready(i) && resource >= generalUnit.get_ability_cd(i))
            {
                Vector3 targetPos = target.transform.position;

                modify_resource((int)generalUnit.get_ability_cd(i));
                generalUnit.activate_aim_circle(i);
                generalUnit.aim_target(targetPos, i);
                generalUnit.end_aim_target(targetPos, i);
                return;
            }
        }
    }

    //the player's unit closest to the enemy general: the biggest threat
    CharacterBaseBehavior get_nearest_player_unit()
    {
        CharacterBaseBehavior nearestUnit = null;
        float nearestDis = float.MaxValue;

        IList<CharacterBaseBehavior> playerUnits = combatScript.Player1List;
        for (int i = 0; i < playerUnits.Count; i++)
        {
            if (playerUnits[i] != null && playerUnits[i].combatData.hp > 0)
            {
                float dis = (playerUnits[i].transform.position - generalUnit.transform.position).magnitude;
                if (dis < nearestDis)
                {
                    nearestDis = dis;
                    nearestUnit = playerUnits[i];
                }
            }
        }

        return nearestUnit;
    }

    void deploy_unit()
    {
        if (deckList.Count == 0)
        {
            return;
        }

        GameObject unitObj = deckList[0];
        CharacterBaseBehavior unit = unitObj.GetComponent<CharacterBaseBehavior>();

        if (unit_placeable(unit.cost, unit.unitData.myData.rarity))
        {
            modify_resource(unit.cost);
            deckList.RemoveAt(0);

            Vector3 dropPt = spawnPt.get_actual_spawn_pt(new Vector3(get_drop_x(), spawnPt.transform.position.y, spawnPt.transform.position.z));

            GameObject meteor = Instantiate(meteorPrefab, dropPt, meteorPrefab.transform.rotation);
            meteor.transform.SetParent(CombatInitializer.combatSceneObj.transform);
            spawnPt.spawn_unit(unitObj, dropPt);
        }
    }

    //answers the player's oldest unanswered drop lane, else a random point of its deployment area
    float get_drop_x()
    {
        if (playerXDropPos.Count > 0)
        {
            float dropX = playerXDropPos[0];
            playerXDropPos.RemoveAt(0);
            return dropX;
        }

        return spawnPt.transform.position.x + Random.Range(-spawnPt.spawnWidth / 2f, spawnPt.spawnWidth / 2f);
    }
}
