/*
 * Slides an icon toward a target. update_unit_position stops any running move and starts a
 * coroutine that steps 1000 units per second along world +x until the starting distance is used
 * up, then snaps to the target. The step direction is fixed to +x whatever the target's direction;
 * only the final snap lands exactly on it.
 */
using UnityEngine;
using System.Collections;

public class UIUnitIconAnimation : MonoBehaviour {

    public static bool disableAnimation = false;
    private bool bottomReached;
    public bool BottomReached
    {
        get
        {
            return bottomReached;
        }
    }

    private bool positionSet;
    public bool PositionSet
    {
        get
        {
            return positionSet;
        }
    }

    private DragHandler dragHandler;
    public void activate_motion()
    {
        positionSet = false;
    }

    public void update_unit_position(Vector3 positionToMove)
    {
        // Stopping first keeps two moves from running at once when a new target arrives mid-slide.
        StopAllCoroutines();
        StartCoroutine(move_to_pos(transform.position, positionToMove));
    }

    private IEnumerator move_to_pos(Vector3 curPos, Vector3 positionToMove)
    {
        float distCalculation = (curPos - positionToMove).magnitude;

        // For example, a 50-unit distance at 60 fps takes three steps of about 16.7 units before
        // the snap.
        while (distCalculation > 0)
        {
            Vector3 moveVec = Vector3.right * Time.deltaTime * 1000f;
            transform.position += moveVec;
            distCalculation -= moveVec.magnitude;
            yield return null;
        }

        transform.position = positionToMove;
    }
}
