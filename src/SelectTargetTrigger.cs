/*
 * Lets the player drag from a unit to pick an enemy for it to attack. initialize_selection_circle
 * must run first, because it creates the range ring and the target marker once and reuses them
 * later. While the left button is held, run_selection_circle tracks the mouse.
 * release_selection_circle hides both objects and hands any chosen enemy to the unit's attackNode.
 */
using UnityEngine;

public class SelectTargetTrigger : MonoBehaviour
{
    public GameObject selectionCirclePrefab;
    public GameObject targetCirclePrefab;

    private GameObject selectionCircle;
    private GameObject targetCircle;
    private GameObject arrowPointer;

    private CharacterBaseBehavior characterBehavior;
    private CharacterBaseBehavior enemySelectedCharacter;

    public void initialize_selection_circle()
    {
        if (selectionCircle == null)
        {
            characterBehavior = gameObject.GetComponent<CharacterBaseBehavior>();
            selectionCircle = Instantiate(selectionCirclePrefab);
            // Multiplying the prefab's scale by range makes the ring grow with the unit's reach;
            // for example, range 5 makes it five times larger.
            selectionCircle.transform.localScale *= characterBehavior.combatData.range;
            // Parenting the ring and zeroing its local position keeps it centred on the unit as
            // the unit moves.
            selectionCircle.transform.parent = characterBehavior.transform;
            selectionCircle.transform.localPosition = Vector3.zero;

            // The marker is left unparented because it is moved onto whichever enemy is hovered.
            targetCircle = Instantiate(targetCirclePrefab);
        }

        selectionCircle.SetActive(true);
        targetCircle.SetActive(false);
    }

    public void run_selection_circle()
    {
        if (Input.GetMouseButton(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            //Check if drag object is a valid enemy
            if (Physics.Raycast(ray, out hit))
            {
                CharacterBaseBehavior selectedCharacter = hit.collider.gameObject.GetComponent<CharacterBaseBehavior>();

                // Hovering outside the range ring or over another owner clears the selection, so
                // only the last valid hover survives.
                if (selectedCharacter != null && selectedCharacter.playerOwner == 3 && GameData.get_actual_dis(selectedCharacter.gameObject, gameObject) <= characterBehavior.combatData.range) //3 is the Rebel owner
                {
                    enemySelectedCharacter = selectedCharacter;
                    targetCircle.SetActive(true);
                    targetCircle.transform.position = selectedCharacter.transform.position;
                }
                else
                {
                    targetCircle.SetActive(false);
                    enemySelectedCharacter = null;
                }
            }
            else
            {
                targetCircle.SetActive(false);
                enemySelectedCharacter = null;
            }
        }
    }

    public void release_selection_circle()
    {
        selectionCircle.SetActive(false);
        targetCircle.SetActive(false);

        // Releasing over nothing leaves the attack node's current target unchanged.
        if (enemySelectedCharacter != null)
        {
            characterBehavior.attackNode.assign_new_target(enemySelectedCharacter);
        }

        enemySelectedCharacter = null;
    }
}
