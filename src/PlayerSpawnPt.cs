using UnityEngine;

//Deployment zone of one side of the battle map (CombatBaseScript.p1SpawnZone / p3SpawnZone, BasePlayerLogic.spawnPt).
//Units dropped by a player land inside this area, facing the way the zone faces (towards the enemy base).
public class PlayerSpawnPt : MonoBehaviour
{
    public CombatBaseScript combatScript;   //the map this zone belongs to

    public float spawnWidth = 40f;          //size of the deployment area along x (across the battlefield)
    public float spawnDepth = 0f;           //size of the deployment area along z (0 = units land on the zone's line)

    Vector3 minSpawnPt;
    Vector3 maxSpawnPt;

    public void initialize_spawn_pt()
    {
        Vector3 halfArea = new Vector3(spawnWidth / 2f, 0, spawnDepth / 2f);

        minSpawnPt = transform.position - halfArea;
        maxSpawnPt = transform.position + halfArea;
    }

    //where a unit dropped at dropPt actually appears: the nearest point inside the deployment area
    public Vector3 get_actual_spawn_pt(Vector3 dropPt)
    {
        return new Vector3(Mathf.Clamp(dropPt.x, minSpawnPt.x, maxSpawnPt.x),
                           transform.position.y,
                           Mathf.Clamp(dropPt.z, minSpawnPt.z, maxSpawnPt.z));
    }

    //card deployment: the unit lands in the deployment area (the card's own spawn particle was the effect)
    public void spawn_unit(GameObject unitObj, Vector3 dropPt)
    {
        spawn_unit(unitObj, get_actual_spawn_pt(dropPt), false);
    }

    //puts the unit exactly at spawnPos (drop pods land anywhere in their drop zone) and hands it to the battle
    public void spawn_unit(GameObject unitObj, Vector3 spawnPos, bool showUnitSpawn)
    {
        unitObj.transform.position = spawnPos;
        unitObj.transform.rotation = transform.rotation;
        unitObj.SetActive(true);

        combatScript.spawn_unit(unitObj.GetComponent<CharacterBaseBehavior>(), this, showUnitSpawn);
    }
}
