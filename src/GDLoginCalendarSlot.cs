/*
 * Shows one calendar day's cleared state: a true flag adds a scaling component that pops the icon
 * in, and a false flag hides it. SetClearMostRecent first spawns a particle at the icon, then
 * marks it cleared.
 */
using UnityEngine;

public class GDLoginCalendarSlot : MonoBehaviour {

    public GameObject clearIcon;

    public GameObject clearParticle;

    public void SetClearFlag(bool value)
    {
        if (value) {
            // Each true call adds another TargetScaleModifier to the icon.
            clearIcon.AddComponent<TargetScaleModifier>().toggle_popup();
        }
        else {
            clearIcon.SetActive(value);
        }
    }

    public void SetClearMostRecent()
    {
        GameObject particle = Instantiate(clearParticle, clearIcon.transform.position, Quaternion.identity);
        particle.transform.localScale = new Vector3(1f, 1f, 1f);

        SetClearFlag(true);
    }
}
