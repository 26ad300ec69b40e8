/*
 * Shows a floating status display for one combat unit. After initialize_hp_bar binds an owner and
 * the UI camera, Update runs each frame while the owner is alive and active. It places the display
 * above the owner's collider by projecting through the main camera into the UI camera. It also
 * shows the hp bar only below max hp, plays pooled damage numbers and one-shot buff texts,
 * rebuilds buff icons when the owner's tracker asks, and sizes the energy bar. It reads and then
 * resets event fields on the owner (damageTaken, critActive and the buff flags), so each value is
 * shown once. It destroys itself when the owner's hp reaches 0.
 */
using UnityEngine;

public class HPBar : MonoBehaviour {

    /// <summary>
    /// Outline colour plus top and bottom gradient colours for a damage text; one set is used for
    /// misses and one for hits.
    /// </summary>
    [System.Serializable]
    public struct EasyFontTextColor {
        public Color outlineColor;
        public Color topColor;
        public Color bottomColor;
    }

    private CharacterBaseBehavior owner;
    private Camera uiCam;
    private Transform hpBarHolder;
    private Transform energyBarHolder;
    /// <summary>
    /// Starts true and is cleared when the owner has no ability, or when its owner is neither
    /// player 0 nor player 1; no code in this class sets it back.
    /// </summary>
    private bool energyBarActive = true;
    private SpriteRenderer energyBarFrame;
    private SpriteRenderer barFrame;
    /// <summary>
    /// Set when the ability's object carries a TimeBasedAbility, which enables a second bar showing
    /// the remaining active time.
    /// </summary>
    private bool isBuffAbility;
    private TimeBasedAbility buffAbility;
    private Transform buffAbilityBar;
    
    public GameObject detailedData;
    public SpriteRenderer tankTypeDisplay;
    /// <summary>
    /// Indexed by the tank type's enum value, so its order must match that enum.
    /// </summary>
    public Sprite[] tankTypeIcons;
    public TMPro.TextMeshPro levelNameDisplay;

    public EasyFontTextColor missColor;
    public EasyFontTextColor damageColor;
    /// <summary>
    /// Pool of damage texts used in turn; damagePoppers must have the same length and order, one
    /// popper per text.
    /// </summary>
    public EasyFontTextMesh[] damageText;
    public ObjectScalePopper[] damagePoppers;

    /// <summary>
    /// Next pool slot; it wraps to 0 just before use once it reaches the pool size.
    /// </summary>
    private int currentDamageText;

    public GameObject buffDisplayIconPrefab;
    public Transform iconHolder;
    public float iconOffset;
    public Sprite[] buffIcons;

    public EasyFontTextMesh[] buffText;
    /// <summary>
    /// A buff text can show again only after its previous text is inactive and the owner's flag for
    /// that buff is clear.
    /// </summary>
    private bool defReady = true;
    private bool atkReady = true;
    private bool spdReady = true;

	/// <summary>
	/// Expects child 0 to be the hp bar and child 1 to carry the energy frame SpriteRenderer, with
	/// the energy bar as its child 0 and the buff-time bar as its child 1.
	/// </summary>
	public void initialize_hp_bar(CharacterBaseBehavior setOwner, Camera setUICam)
    {
        barFrame = GetComponent<SpriteRenderer>();
        hpBarHolder = transform.GetChild(0);
        energyBarHolder = transform.GetChild(1).GetChild(0);
        energyBarFrame = energyBarHolder.parent.gameObject.GetComponent<SpriteRenderer>();
        owner = setOwner;
        // A unit without an ability has its energy bar and frame hidden for the rest of the
        // display's life.
        if (owner.unitAbility == null)
        {
            energyBarHolder.gameObject.SetActive(false);
            energyBarActive = false;
            energyBarFrame.enabled = false;
        }
        else
        {
            buffAbility = owner.unitAbility.gameObject.GetComponent<TimeBasedAbility>();
            if (buffAbility != null)
            {
                isBuffAbility = true;
                buffAbilityBar = transform.GetChild(1).GetChild(1);
                buffAbilityBar.gameObject.SetActive(true);
            }
        }

        if(owner.unitData != null)
        {
            tankTypeDisplay.sprite = tankTypeIcons[(int)owner.unitData.myData.tankType];
            // For example, a level 3 unit gets "Lv. 3 " followed by its unit name.
            levelNameDisplay.text = "Lv. " + owner.myLevel + " " + owner.unitData.myData.unitName;
        }

        // Units with unit data show the detail panel; stationary turrets without unit data show it
        // too, but hide the tank type icon and take their name from the turret.
        if (UserData.detailedData && owner.unitData != null)
        {
            detailedData.SetActive(true);
        }
        else if(UserData.detailedData && owner.gameObject.GetComponent<StationaryTurret>() != null)
        {
            detailedData.SetActive(true);
            tankTypeDisplay.gameObject.SetActive(false);
            levelNameDisplay.text = "Lv. " + owner.myLevel + " " + owner.gameObject.GetComponent<StationaryTurret>().unitName;
        }

        uiCam = setUICam;
	}

    /// <summary>
    /// Maps the collider centre from main-camera screen space into UI-camera world space, then
    /// moves the bar 8 units up along its own axes. Nothing happens when no main camera exists.
    /// </summary>
    public void update_position()
    {
        if(Camera.main != null)
        {
            Vector3 targetPos = Camera.main.WorldToScreenPoint(owner.GetComponent<Collider>().bounds.center);
            Vector3 translatePos = uiCam.ScreenToWorldPoint(targetPos);
            transform.position = translatePos;
            transform.Translate(new Vector3(0f, 8f, 0f));

            if (UserData.detailedData)
            {
                // The detail panel uses the unshifted point, offset by 1 on its own x and y axes.
                detailedData.transform.position = translatePos;
                detailedData.transform.Translate(new Vector3(1f, 1f, 0f));
            }

        }
    }

    /// <summary>
    /// A damageTaken of -1 is shown as "Miss", and any other non-zero value is shown as the number.
    /// Both branches clear the owner's damage and crit fields and advance the pool index.
    /// </summary>
    public void display_damage_taken()
    {
       if (owner.damageTaken == -1)
        {
            // The index wraps before use: with 4 texts, index 4 resets to 0, so slots cycle 0, 1,
            // 2, 3, 0.
            if (currentDamageText >= damageText.Length)
            {
                currentDamageText = 0;
            }
            damageText[currentDamageText].Text = "Miss";
            damageText[currentDamageText].OutlineColor = missColor.outlineColor;
            damageText[currentDamageText].FontColorTop = missColor.topColor;
            damageText[currentDamageText].FontColorBottom = missColor.bottomColor;
            damageText[currentDamageText].transform.position = transform.position;
            damageText[currentDamageText].transform.rotation = transform.rotation;
            damagePoppers[currentDamageText].start_pop(damagePoppers[currentDamageText].gameObject, new Vector3(1f, 1f, 1f), 2f, 0.3f);
            damageText[currentDamageText].GetComponent<EasyFontTextAlphaFader>().initialize_fade();
            owner.critActive = false;
            owner.damageTaken = 0;
            currentDamageText++;
        }   
        else if (owner.damageTaken != 0)
        {
            if (currentDamageText >= damageText.Length)
            {
                currentDamageText = 0;
            }
            damageText[currentDamageText].Text = owner.damageTaken.ToString();
            damageText[currentDamageText].OutlineColor = damageColor.outlineColor;
            damageText[currentDamageText].FontColorTop = damageColor.topColor;
            damageText[currentDamageText].FontColorBottom = damageColor.bottomColor;
            // A crit scales the text's parent to 1.8 and appends "!", so 120 shows as "120!". A
            // non-crit resets the scale to 1, because pooled texts keep their last scale.
            if (owner.critActive)
            {
                damageText[currentDamageText].transform.parent.localScale = new Vector3(1.8f, 1.8f, 1.8f);
                damageText[currentDamageText].Text += "!";
            }
            else
            {
                damageText[currentDamageText].transform.parent.localScale = new Vector3(1f, 1f, 1f);
            }
            damageText[currentDamageText].transform.position = transform.position;
            damageText[currentDamageText].transform.rotation = transform.rotation;
            damagePoppers[currentDamageText].start_pop(damagePoppers[currentDamageText].gameObject, new Vector3(1f, 1f, 1f), 2f, 0.3f);
            damageText[currentDamageText].GetComponent<EasyFontTextAlphaFader>().initialize_fade();
            owner.critActive = false;
            owner.damageTaken = 0;
            currentDamageText++;
        }
    }

    /// <summary>
    /// Rebuilds the icons from scratch: destroys every current icon, then adds one for each tracked
    /// ability that has at least one stat modifier.
    /// </summary>
    public void update_buff_state()
    {
        // Destroy All icons
        for (int i = 0; i < iconHolder.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount and the child indices
            // stay stable during this loop.
            Destroy(iconHolder.GetChild(i).gameObject);
        }

        // Create new icons
        Vector3 holderPos = iconHolder.transform.position;
        for (int i = 0; i < owner.statModifiedTracker.abilityTracker.Count; i++)
        {
            // Check if there is any active stat modifier
            if (owner.statModifiedTracker.abilityTracker[i].statModData.Count > 0)
            {
                // Null check
                if (buffDisplayIconPrefab != null && iconHolder != null && iconHolder != null)
                {
                    GameObject curIconGen = Instantiate(buffDisplayIconPrefab, holderPos, iconHolder.rotation);
                    curIconGen.transform.parent = iconHolder;
                    curIconGen.GetComponent<SpriteRenderer>().sprite = owner.statModifiedTracker.abilityTracker[i].spriteDisplay;
                    // Each new icon sits iconOffset further along world -z; an offset of 0.5
                    // places icons at z, z-0.5, z-1.
                    holderPos.z -= iconOffset;
                }
            }
        }
    }

    public void display_buffs_recieved()
    {
        // Reset buff readiness if there are currently no active text
        if (!buffText[0].gameObject.activeSelf && !owner.statModifiedTracker.defBuff)
            defReady = true;
        if (!buffText[1].gameObject.activeSelf && !owner.statModifiedTracker.atkBuff)
            atkReady = true;
        if (!buffText[2].gameObject.activeSelf && !owner.statModifiedTracker.spdBuff)
            spdReady = true;

        // Set Buff
        if (owner.statModifiedTracker.defBuff && defReady)
        {
            create_buff_text(0);
            defReady = false;
            owner.statModifiedTracker.defBuff = false;
        }
        if (owner.statModifiedTracker.atkBuff && atkReady)
        {
            create_buff_text(1);
            atkReady = false;
            owner.statModifiedTracker.atkBuff = false;
        }
        if (owner.statModifiedTracker.spdBuff && spdReady)
        {
            create_buff_text(2);
            spdReady = false;
            owner.statModifiedTracker.spdBuff = false;
        }
    }

    /// <summary>
    /// Puts the text back at its parent's origin, with scale 1 and the bar's rotation, before
    /// starting its fade.
    /// </summary>
    private void create_buff_text(int type)
    {
        buffText[type].gameObject.SetActive(true);
        buffText[type].transform.localPosition = Vector3.zero;
        buffText[type].transform.parent.localScale = new Vector3(1f, 1f, 1f);
        buffText[type].transform.rotation = transform.rotation;
        buffText[type].GetComponent<EasyFontTextAlphaFader>().initialize_fade();
    }

    public void update_hp_bar()
    {
        // Sets the holder's x scale to hp divided by maxHp, keeps y and sets z to 1; for example,
        // 30 of 120 hp gives 0.25.
        hpBarHolder.transform.localScale = new Vector3((float)owner.combatData.hp / (float)owner.combatData.maxHp, hpBarHolder.transform.localScale.y, 1f);
    }

    /// <summary>
    /// Only called while energyBarActive is true, which is never the case for an owner without an
    /// ability, so unitAbility is non-null here.
    /// </summary>
    public void update_energy_bar()
    {
        Vector3 temp = energyBarHolder.localScale;
        temp.x = owner.unitAbility.get_cooldown_ratio();
        energyBarHolder.localScale = temp;

        if (isBuffAbility)
        {
            // The buff-time bar is shown and sized while runAbility is set, and hidden otherwise.
            if (owner.runAbility)
            {
                if (!buffAbilityBar.gameObject.activeInHierarchy)
                {
                    buffAbilityBar.gameObject.SetActive(true);
                }
                temp = buffAbilityBar.localScale;
                temp.x = buffAbility.get_remaining_ratio();
                buffAbilityBar.localScale = temp;
            }
            else
            {
                if (buffAbilityBar.gameObject.activeInHierarchy)
                {
                    buffAbilityBar.gameObject.SetActive(false);
                }
            }
        }
    }

    void Update()
    {
        // A full update runs only for an active owner with hp above 0. An owner at 0 hp or below
        // destroys this display, and an inactive owner moves it to (1000, 1000).
        if(owner != null && owner.gameObject.activeInHierarchy && owner.combatData.hp > 0)
        {
            // The global detail toggle is checked every frame, so switching it mid-battle takes
            // effect at once.
            if (UserData.detailedData)
            {
                if (!detailedData.activeInHierarchy)
                {
                    detailedData.SetActive(true);
                }
            }
            else
            {
                if (detailedData.activeInHierarchy)
                {
                    detailedData.SetActive(false);
                }
            }

            {
                // Owners other than players 0 and 1 lose the energy bar; clearing energyBarActive
                // keeps this block from running again.
                if (owner.playerOwner != 0 && owner.playerOwner != 1)
                {
                    // Do not show energy bar if not enemy or allied with player
                    if (energyBarActive)
                    {
                        energyBarHolder.gameObject.SetActive(false);
                        energyBarActive = false;
                        energyBarFrame.enabled = false;

                        energyBarActive = false;
                        if (isBuffAbility)
                        {
                            buffAbilityBar.gameObject.SetActive(false);
                        }
                    }
                }

                update_position();

                // A unit at full health shows neither the hp bar nor its frame.
                if (owner.combatData.hp != owner.combatData.maxHp)
                {
                    if (!hpBarHolder.gameObject.activeInHierarchy)
                    {
                        hpBarHolder.gameObject.SetActive(true);
                    }
                    barFrame.enabled = true;
                    update_hp_bar();
                }
                else
                {
                    barFrame.enabled = false;
                    if (hpBarHolder.gameObject.activeInHierarchy)
                    {
                        hpBarHolder.gameObject.SetActive(false);
                    }
                }

                display_damage_taken();

                if (energyBarActive)
                {
                    update_energy_bar();
                }

                if (owner.statModifiedTracker != null)
                {
                    display_buffs_recieved();
                    // Icons are rebuilt only while the tracker's requiresUpdate is set; this class
                    // does not reset that flag.
                    if (owner.statModifiedTracker.requiresUpdate)
                    {

                        update_buff_state();
                    }
                }

            }
        }
        else if(owner.combatData.hp <= 0)
        {
            Destroy(gameObject);
        }
        else
        {
            transform.position = new Vector3(1000, 1000);
        }
    }
}
