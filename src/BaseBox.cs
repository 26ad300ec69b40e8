/*
 * Subclasses override apply_box_effect to act on given units; the base does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseBox : MonoBehaviour {

    public virtual void apply_box_effect(IList<CharacterBaseBehavior> unitApply)
    {

    }
}
