/*
 * Keeps a floating status panel over one character. The panel follows the character on screen,
 * pooled text objects pop up damage, misses and buffs, and a bar shows health.
 * initialize_general_info_display must be called first; it stores the owner and the UI camera and
 * enables the component. Each frame, Update moves the panel, reads and clears the owner's pending
 * damage, checks its buff flags and refreshes the bar. It destroys the panel once the owner is
 * gone.
 */
using UnityEngine;

public class GeneralCombatInfo : MonoBehaviour {

    

    private CharacterBaseBehavior owner;
    private Camera uiCam;

    public BarProgress hpDisplay;
    public TextMesh nameLevelDisplay;
    /// <summary>
    /// Used in turn: currentDamageText advances after each popup and wraps to 0 once it runs past
    /// the end.
    /// </summary>
    public EasyFontTextMesh[] damageText;
    private int currentDamageText;
    public EasyFontTextMesh[] buffText;
    private int currentBuffText;

    [System.Serializable]
    public struct EasyFontTextColor{
        public Color outlineColor, topColor, bottomColor;
    }


    public EasyFontTextColor missColor, damageColor;


    /// <summary>
    /// Projects the centre of the owner's collider to screen space through the main camera, then
    /// back into world space through the UI camera. This places the panel in the UI camera's view,
    /// over the character.
    /// </summary>
    public void update_position(){
        if (Camera.main != null && owner != null){
            Vector3 screenPos = Camera.main.WorldToScreenPoint(owner.GetComponent<Collider>().bounds.center);


            Vector3 worldResult = uiCam.ScreenToWorldPoint(screenPos);
            this.transform.position = worldResult; 
            this.transform.Translate(new Vector3(0,0,0));
        }
        else{
            if (Camera.main == null){
                Debug.Log("Main Camera is null!");
            }

            if (owner == null){
                Debug.Log("Owner is null!");
            }
        }
    }


    private bool defReady, atkReady, spdReady;
    /// <summary>
    /// Index 0 is defence, 1 is attack and 2 is speed. A ready flag is re-armed only when its buff
    /// is off and its text is hidden, so each buff pops up once each time it turns on. Only one
    /// popup shows per call. If defence and attack turn on in the same frame, defence shows now and
    /// attack shows on the next frame, because atkReady stays true.
    /// </summary>
    public void display_buffs_recieved(){
        if (!owner.statModifiedTracker.defBuff && !buffText[0].gameObject.activeSelf){
            defReady = true;
        }

        if (!owner.statModifiedTracker.atkBuff && !buffText[1].gameObject.activeSelf){
            atkReady = true;
        }

        if (!owner.statModifiedTracker.spdBuff && !buffText[2].gameObject.activeSelf){
            spdReady = true;
        }



        if (owner.statModifiedTracker.defBuff && defReady){
            buffText[0].gameObject.SetActive(true);
            buffText[0].transform.parent.localScale = new Vector3(1,1,1);
            buffText[0].transform.rotation = this.transform.rotation;
            buffText[0].GetComponent<EasyFontTextAlphaFader>().initialize_fade();
            defReady = false;
        }
        else if (owner.statModifiedTracker.atkBuff && atkReady){
            buffText[1].gameObject.SetActive(true);
            buffText[1].transform.parent.localScale = new Vector3(1,1,1);
            buffText[1].transform.rotation = this.transform.rotation;
            buffText[1].GetComponent<EasyFontTextAlphaFader>().initialize_fade();
            atkReady = false;
        }
        else if (owner.statModifiedTracker.spdBuff && spdReady){
            buffText[2].gameObject.SetActive(true);
            buffText[2].transform.parent.localScale = new Vector3(1,1,1);
            buffText[2].transform.rotation = this.transform.rotation;
            buffText[2].GetComponent<EasyFontTextAlphaFader>().initialize_fade();
            spdReady = false;
        }
    }

    /// <summary>
    /// A damageTaken of -1 means a miss and shows "Miss". Any other non-zero value shows the
    /// number, scaled 1.8 times with "!" added on a critical hit. Both cases clear damageTaken and
    /// critActive on the owner, so each hit is shown once, and zero shows nothing.
    /// </summary>
    public void display_damage_taken(){
        if (owner.damageTaken == -1){
            // The pool index wraps before it is used.
            if (currentDamageText >= damageText.Length){
                currentDamageText = 0;
            }

            damageText[currentDamageText].Text = "Miss";

            damageText[currentDamageText].OutlineColor = missColor.outlineColor;
            damageText[currentDamageText].FontColorTop = missColor.topColor;
            damageText[currentDamageText].FontColorBottom = missColor.bottomColor;

            damageText[currentDamageText].transform.position = this.transform.position;
            damageText[currentDamageText].transform.rotation = this.transform.rotation;
            damageText[currentDamageText].GetComponent<EasyFontTextAlphaFader>().initialize_fade();

            owner.critActive = false;
            owner.damageTaken = 0;
            currentDamageText ++;
        }
        else if (owner.damageTaken != 0){
            if (currentDamageText >= damageText.Length){
                currentDamageText = 0;
            }

            damageText[currentDamageText].Text = owner.damageTaken.ToString();

            damageText[currentDamageText].OutlineColor = damageColor.outlineColor;
            damageText[currentDamageText].FontColorTop = damageColor.topColor;
            damageText[currentDamageText].FontColorBottom = damageColor.bottomColor;


    
            if (owner.critActive){
                damageText[currentDamageText].transform.parent.localScale = new Vector3(1.8f, 1.8f, 1.8f);
                damageText[currentDamageText].Text += "!";
            }
            else{
                damageText[currentDamageText].transform.parent.localScale = new Vector3(1, 1, 1);
            }
            
            damageText[currentDamageText].transform.position = this.transform.position;
            damageText[currentDamageText].transform.rotation = this.transform.rotation;
            damageText[currentDamageText].GetComponent<EasyFontTextAlphaFader>().initialize_fade();

            owner.critActive = false;
            owner.damageTaken = 0;
            currentDamageText ++;
        }
    }

    // Use this for initialization
    public void initialize_general_info_display (CharacterBaseBehavior ownerInput, Camera uiCamInput){
        // The component is enabled only here, after owner is set. An enabled panel that has no
        // owner destroys itself in Update.
        owner = ownerInput;
        uiCam = uiCamInput;
        nameLevelDisplay.text = "Lv. " + owner.myLevel + " " + owner.GetComponent<BaseGeneral>().generalName;
        this.enabled = true;
    }

    // Update is called once per frame
    void Update () {
        if (owner != null){
            update_position();

            display_damage_taken();
            display_buffs_recieved();

            // Both values are converted to float before dividing, so an hp of 30 out of a maxHp of
            // 120 fills a quarter of the bar.
            hpDisplay.update_bar((float)owner.combatData.hp/(float)owner.combatData.maxHp);
        }
        else{
            // A missing owner removes the whole panel.
            Destroy(this.gameObject);
        }
    }
}
