/*
 * Ground-targeted ability that shows an aim circle sized to the sibling PointGroundAttack's blast
 * radius and fires that attack where the circle ends up. Calls run in order:
 * activate_preinit_phase, then preinit_phase with each new aim point, then end_preinit_phase. If
 * no aim point arrived, the circle is still hidden and the ability is cancelled back to IDLE.
 */
using UnityEngine;

public class AimActivationAbility : BaseAbility 
{
    public GameObject aimCircle;

    public Sprite abilityIcon;
    public Texture abilityTexture;

    public int currencyReq;
    public int supplyReq;

    private PointGroundAttack attackScript;

    public override void install_ability(CharacterBaseBehavior baseCharIn)
    {
        base.install_ability(baseCharIn);

        attackScript = GetComponent<PointGroundAttack>();
        aimRadius = attackScript.blastRadius;

        aimCircle = Instantiate(aimCircle);
        aimCircle.transform.localScale = aimCircle.transform.localScale * aimRadius;
        // The circle is scaled by the radius, parented two levels above this object and kept
        // hidden until aiming.
        aimCircle.transform.SetParent(this.transform.parent.parent);
        aimCircle.SetActive(false);
    }

    public override void activate_preinit_phase(BaseAbility.PreactivationData customData)
    {
        aimCircle.transform.position = Vector3.zero;
        baseChar.modify_state(CharacterBaseBehavior.CharacterState.ABILITY_USE);
        baseChar.GetComponent<Animation>().Play("attackaim");
    }

    public void cancel_ability()
    {
        aimCircle.SetActive(false);
        baseChar.modify_state(CharacterBaseBehavior.CharacterState.IDLE);
    }

    public override void preinit_phase(BaseAbility.PreactivationData customData)
    {
        aimCircle.SetActive(true);
        aimCircle.transform.position = customData.position;
    }

    public override void end_preinit_phase(BaseAbility.PreactivationData customData)
    {
        if (aimCircle.activeInHierarchy)
        {
            attackScript.custom_initialization(aimCircle.transform.position);
        }
        else
        {
            cancel_ability();
        }
        // Hidden in both cases, so the next activation starts without a visible circle.
        aimCircle.SetActive(false);
    }
}
