/*
 * Keeps a stat modifier on each unit of one owner type while it touches this sphere, for the
 * duration given in the mod data. initialize_modifier_field must run before any collision, since
 * it creates the lists the collision handlers use. Units that enter and match get the modifier and
 * are tracked in appliedList. Units that leave have it removed. Destruction happens when the
 * duration ends and strips the modifier from any unit still tracked.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * 이 스크립트는 오직 상시 버프용 오브젝트의 생성에만 쓰이는 것
 * 
 * 한시적 스탯 버프는 웬만해선 UserData.cs에 정리해두고
 * Coroutine나 Update 함수를 활용해서 처리해주길 바람
 */
[RequireComponent(typeof(SphereCollider), typeof(Rigidbody))]
public class AOEStatModifier : MonoBehaviour
{
    string abilityName;
    PassiveAbility.StatModData modDataStore;
    float duration;
    int targetRef;
    List<GameObject> blastChecker;
    List<CharacterBaseBehavior> appliedList;

    public void initialize_modifier_field(PassiveAbility.StatModData inputModData,
        int targetRefInput)
    {
        modDataStore = inputModData;
        targetRef = targetRefInput;
        duration = inputModData.abilityDuration;
        // Records colliders already handled; entries are never removed on exit, so a unit that
        // leaves and comes back is not buffed again.
        blastChecker = new List<GameObject>();
        appliedList = new List<CharacterBaseBehavior>();
    }

    private void OnCollisionEnter(Collision myCollision)
    {
        for (int i = 0; i < myCollision.contacts.Length; i++)
        {
            if (!blastChecker.Contains(myCollision.contacts[i].otherCollider.gameObject))
            {
                blastChecker.Add(myCollision.contacts[i].otherCollider.gameObject);
                CharacterBaseBehavior unitHit = myCollision.contacts[i].otherCollider.gameObject.GetComponent<CharacterBaseBehavior>();
                //사용하는 Action Type Tag에 해당하는 값이 targetRefInput인 유닛타입과 일치하는지만 체크.
                //일치하면 유닛 전체에 버프를 씌워줌
                if (unitHit != null && unitHit.playerOwner == targetRef)
                {
                    appliedList.Add(unitHit);
                    // Assumes every matching unit carries a DamageCalculator.
                    unitHit.gameObject.GetComponent<DamageCalculator>().apply_stat_modifier(modDataStore);
                } else if (unitHit != null)
                {
                    Debug.Log("Applying buff to " + unitHit.playerOwner + " checking against " + targetRef);
                }
            }
        }
    }

    private void OnCollisionExit(Collision collisionInfo)
    {
        CharacterBaseBehavior unitExit = collisionInfo.gameObject.GetComponent<CharacterBaseBehavior>();
        if (unitExit != null)
        {
            // Runs for any unit that leaves, tracked or not, and looks up the modifier by name and
            // ID.
            unitExit.gameObject.GetComponent<DamageCalculator>().remove_stat_modifier(
                abilityName, modDataStore.abilityID);
            appliedList.Remove(unitExit);
        }
    }

    void OnDestroy()
    {
        //Before destruction, we make sure to remove the buff
        for (int i = 0; i < appliedList.Count; i++)
        {
            // Skips units that were destroyed while inside the field.
            if (appliedList[i] != null)
            {
                Debug.Log("Remove buff from " + appliedList[i]);
                appliedList[i].gameObject.GetComponent<DamageCalculator>().remove_stat_modifier(
                    modDataStore.abilityName, modDataStore.abilityID);
            }
        }
    }

    private void Update()
    {
        // Destroying on expiry is what triggers the cleanup in OnDestroy.
        duration -= Time.deltaTime;
        if (duration <= 0f)
        {
            Destroy(gameObject);
        }
    }
}
