/*
 * Runs one battle between player 1 and player 3. initialize_combat_script must run first: it
 * builds the unit lists, initializes both player logics and spawns each side's turrets through
 * spawn_unit. spawn_unit files each unit into its side's list and initializes it against the
 * opposing side's list and general. Update then steps a state machine. COMBAT_PREP runs player 1's
 * logic until its hand is complete, and COMBAT updates both logics, every listed unit and both
 * generals while pruning removed units. COMBAT_END plays cheer or death clips. A coroutine counts
 * the static battleTimer down and, at zero, sets player 1's general hp to 0, which the next COMBAT
 * frame treats as a loss.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CombatBaseScript : MonoBehaviour {
    /// <summary>
    /// Assigned only when the result screen is opened in end_battle_delay_trigger.
    /// </summary>
    public static CombatBaseScript instance;

    // base reference s
    public static GameObject combatObj;

    // media data
    public string environmentName;

    // player related variables
    public BasePlayerLogic p1Logic;
    IList<CharacterBaseBehavior> player1List;	// list of player 1 units
    public PlayerSpawnPt p1SpawnZone;

    [HideInInspector] public CharacterBaseBehavior p1General;
    public Color p1Color;

    List<CharacterBaseBehavior> player2List;    // list of player 2 units
    public PlayerSpawnPt p2SpawnZone;

    public BasePlayerLogic p3Logic;
    
    public List<CharacterBaseBehavior> player3List;	// list of player 3 units
    public PlayerSpawnPt p3SpawnZone;

    [HideInInspector] public CharacterBaseBehavior p3General;
    public Color p3Color;

    // battle timer
    public static float battleTimer = 300;

    // ui references
    public GameObject combatStatusUICam;
    public GameObject combatUI;
    public CombatResultScreen combatResultUI;
    public GameObject spawnEffect;
    /// <summary>
    /// Prefab cloned for each spawned unit while GameData.rangeDisplayActive is set; its scale is
    /// multiplied by that unit's range.
    /// </summary>
    [HideInInspector] public GameObject rangeFinder;

    /// <summary>
    /// DIALOGUE does no work in Update. COMBAT_PREP moves to COMBAT once player 1's hand is
    /// complete, and COMBAT moves to COMBAT_END when either general's hp is 0 or less.
    /// </summary>
    public enum GameState { DIALOGUE, COMBAT_PREP, COMBAT, COMBAT_END };
    public GameState currentGameState;

    public CombatFieldData myCurCombatField;
    public GameObject p1TurretHolder;
    public GameObject p3TurretHolder;
    [HideInInspector]
    public Combat1Tutorial tutorialSystem;

    /// <summary>
    /// While false, no listed unit is updated, player 3's logic is skipped and the battle timer
    /// stops counting.
    /// </summary>
    [HideInInspector]
    public bool unitUpdateEnabled = true;
    /// <summary>
    /// While false, player 3's logic is skipped; during COMBAT it is switched back on as soon as
    /// player 1 has any unit in its list.
    /// </summary>
    [HideInInspector]
    public bool aiBehaviorEnabled = true;
    /// <summary>
    /// Ensures defeat_battle_trigger is started only on the first COMBAT frame.
    /// </summary>
    bool timerStarted = false;
    /// <summary>
    /// Latches after the out-of-cards check, so the timer is cut to 5 at most once.
    /// </summary>
    bool playerDefeated = false;
    /// <summary>
    /// Makes clean_up_combat destroy objects on its first call only.
    /// </summary>
    bool combatCleaned = false;
    
    public IList<CharacterBaseBehavior> Player1List
    {
        get { return player1List; }
    }

    public List<CharacterBaseBehavior> Player2List
    {
        get { return player2List; }
    }
    
    public List<CharacterBaseBehavior> Player3List
    {
        get { return player3List; }
    }

    /// <summary>
    /// Needs initialize_combat_script to have created both lists first.
    /// </summary>
    public void display_all_range()
    {
        for( int ctr = 0; ctr < player1List.Count; ctr++ )
        {
            player1List[ctr].initialize_range_display();
        }
        for (int ctr = 0; ctr < player3List.Count; ctr++)
        {
            player3List[ctr].initialize_range_display();
        }
    }

	// player index should be number - 1
    public void spawn_unit(CharacterBaseBehavior character, int playerRef, bool showUnitSpawn )
    {
        // playerRef 1 maps to player 1's zone and 2 to player 3's zone; any other value spawns
        // nothing.
        if (playerRef == 1)
        {
            spawn_unit(character, p1SpawnZone, showUnitSpawn);
        }
        else if (playerRef == 2)
        {
            spawn_unit(character, p3SpawnZone, showUnitSpawn);
        }
    }

    /// <summary>
    /// The zone passed in picks the side. p1SpawnZone and p2SpawnZone are matched by reference, and
    /// any other zone, including null, is treated as player 3's.
    /// </summary>
    public void spawn_unit( CharacterBaseBehavior character, PlayerSpawnPt playerSpawnZone, bool showUnitSpawn )
    {
	if( showUnitSpawn )
	{
	   Instantiate(spawnEffect, character.transform.position, spawnEffect.transform.rotation);
	}
        // Half this object's collider width plus 4, so every unit gets the same value; e.g. a
        // collider 20 wide gives extents.x 10 and a value of 14.
        character.generalRangeFinder = GetComponent<Collider>().bounds.extents.x + 4;

        // Stays at new Color(), all channels 0, when no effect_glowplane child is found, and the
        // range display is then tinted with that value.
        Color colorOwner = new Color();
        if ( playerSpawnZone == p1SpawnZone )
        {
            player1List.Add( character );
            // Player 1 units target player 3's list, with p1Logic as their own logic and p3Logic
            // as the enemy's.
            character.initialize_unit(this, player3List, p1Logic, p3Logic);
            character.transform.LookAt(new Vector3(character.transform.position.x, p3SpawnZone.transform.position.y, character.transform.position.z));
            // Each unit is pointed at the opposing general, so p3General must already be set for
            // player 1 units to get a real reference.
            character.generalUnit = p3General;

            if (character.transform.FindChild( "effect_glowplane" ) != null)
            {
                Renderer effect = character.transform.FindChild("effect_glowplane").GetComponent<Renderer>();
                effect.material.SetColor("_TintColor", p1Color);
                colorOwner = p1Color;
            }

            character.playerOwner = 1;
            character.isPlayerUnit = true;
        }
        else if ( playerSpawnZone == p2SpawnZone )
        {
            // Player 2 units are only added to the list: they are not initialized, tinted or given
            // an owner.
            player2List.Add(character);
        }
        else
        {
            player3List.Add( character );
            character.initialize_unit(this, player1List, p3Logic, p1Logic);
            character.transform.LookAt(new Vector3(character.transform.position.x, p1SpawnZone.transform.position.y, character.transform.position.z));
            character.generalUnit = p1General;
            if (character.transform.FindChild("effect_glowplane") != null)
            {
                Renderer effect = character.transform.FindChild("effect_glowplane").GetComponent<Renderer>();
                effect.material.SetColor("_TintColor", p3Color);
                colorOwner = p3Color;
            }

            character.playerOwner = 3;
            character.isPlayerUnit = false;

        }

        // range display
        if (GameData.rangeDisplayActive)
        {
            GameObject rangeDisplay = Instantiate(rangeFinder, character.transform.position, Quaternion.identity);
            // The owner's RGB is kept but alpha is forced to 0 before the tint is applied.
            colorOwner.a = 0;
            rangeDisplay.GetComponent<Renderer>().material.SetColor("_TintColor", colorOwner);
            // Worked example: a unit with combatData.range 3 gets three times the prefab's scale.
            rangeDisplay.transform.localScale *= character.combatData.range;
            rangeDisplay.transform.parent = character.transform;
            character.rangeDisplay = rangeDisplay.GetComponent<TextureAlphaModifier>();
        }

        // additional set-ups
        character.GetComponent<CharacterController>().enabled = true;
        // The component is disabled once setup ends; listed units are still advanced by this
        // script calling update_unit.
        character.enabled = false;
    }

    /// <summary>
    /// Any zone other than p1SpawnZone or p3SpawnZone leaves the general unassigned. The general
    /// must have an effect_glowplane child, and it is reparented to this object's parent.
    /// </summary>
    public void set_general(BaseGeneral generalUnit, PlayerSpawnPt spawnZone )
    {
        if (spawnZone == p1SpawnZone )
        {
            p1General = generalUnit;
            generalUnit.playerOwner = 1;
            generalUnit.initialize_unit(this, player3List, p1Logic, p3Logic );
            Renderer effect = generalUnit.transform.FindChild("effect_glowplane").GetComponent<Renderer>();
            effect.material.SetColor("_TintColor", p1Color);
            generalUnit.gameObject.transform.SetParent( transform.parent );
        }
        else if (spawnZone == p3SpawnZone )
        {
            p3General = generalUnit;
            generalUnit.playerOwner = 3;
            generalUnit.initialize_unit(this, player1List, p3Logic, p1Logic);
            Renderer effect = generalUnit.transform.FindChild("effect_glowplane").GetComponent<Renderer>();
            effect.material.SetColor("_TintColor", p3Color);
            generalUnit.gameObject.transform.SetParent(transform.parent);
        }
    }

    /// <summary>
    /// Each child of the holder becomes a unit. A child without a CharacterBaseBehavior is read as
    /// a TurretPlacer, and the object returned by its initialize_turret_start supplies the unit.
    /// The unit copies its general's myLevel, is spawned without the spawn effect, is given an hp
    /// bar and is then detached from the holder.
    /// </summary>
    public void initialize_turret_data( GameObject turretHolder, BasePlayerLogic turretOwner )
    {
        // The loop counts down, so detaching a child at the end of a pass does not shift the index
        // of any child still to be visited.
        for( int tCtr = turretHolder.transform.childCount-1; tCtr>= 0; tCtr-- )
        {
            CharacterBaseBehavior turretObj = turretHolder.transform.GetChild( tCtr ).GetComponent<CharacterBaseBehavior>();
            if (turretObj == null)
            {
                // is catapult
                turretObj = turretHolder.transform.GetChild(tCtr).GetComponent<TurretPlacer>().initialize_turret_start().GetComponent<CharacterBaseBehavior>();
            }

            // spawn them
            if (turretOwner == p3Logic)
            {
                StationaryTurret turret = turretObj.gameObject.GetComponent<StationaryTurret>();
                MinePlacement mine = turretObj.gameObject.GetComponent<MinePlacement>();
                // Player 3 entries may carry either a StationaryTurret or a MinePlacement; either
                // one takes p3General's level.
                if (turret != null)
                {
                    turretObj.gameObject.GetComponent<StationaryTurret>().level = p3General.myLevel;
                }
                else
                {
                    mine.level = p3General.myLevel;
                }
                spawn_unit( turretObj, p3SpawnZone, false);
                p3Logic.set_hp_bar(turretObj.gameObject);
            }
            if (turretOwner == p1Logic)
            {
                // Every player 1 entry is expected to carry a StationaryTurret.
                turretObj.gameObject.GetComponent<StationaryTurret>().level = p1General.myLevel;
                spawn_unit( turretObj, p1SpawnZone, false );
                p1Logic.set_hp_bar( turretObj.gameObject );
            }
            turretObj.transform.parent = null;
        }
    }

    /// <summary>
    /// Resets the static timer to 300 and points combatObj at this object. The three lists are
    /// created before any turret is spawned, because spawn_unit adds to them. The turret setup
    /// reads p1General and p3General, so both must already be assigned. Player 1's logic and
    /// turrets are set up before player 3's, and the state ends in COMBAT_PREP with the game
    /// unpaused.
    /// </summary>
    public void initialize_combat_script()
    {
        battleTimer = 300f;
        combatObj = gameObject;

        player1List = new List<CharacterBaseBehavior>();
        player2List = new List<CharacterBaseBehavior>();
        player3List = new List<CharacterBaseBehavior>();
        
        p1Logic.initialize_player_logic();
        initialize_turret_data( p1TurretHolder, p1Logic );

        p3Logic.initialize_player_logic();
        initialize_turret_data( p3TurretHolder, p3Logic );

        currentGameState = GameState.COMBAT_PREP;
        UserData.gamePaused = false;

        int index = UserData.tileClearList.FindIndex(x => x.mapID == GameData.curTileID);

    }
    
    // Update is called once per frame
    void Update()
    {
        // active settings
        if (!UserData.gamePaused)
        {
            if (currentGameState == GameState.DIALOGUE)
            {
                // do nothing
            }
            else if (currentGameState == GameState.COMBAT_PREP)
            {
                // During COMBAT_PREP only player 1's logic runs; the state changes once
                // check_hand_complete returns true.
                p1Logic.run_player_logic();
                if (p1Logic.check_hand_complete() )
                {
                    currentGameState = GameState.COMBAT;
                }

            }
            else if (currentGameState == GameState.COMBAT)
            {
                // Starts the countdown once, on the first COMBAT frame.
                if (!timerStarted)
                {
                    timerStarted = true;
                    StartCoroutine(defeat_battle_trigger());
                }


                // Resource updates for both sides are switched on again on every COMBAT frame.
                p1Logic.resourceUpdateEnabled = true;
                p3Logic.resourceUpdateEnabled = true;

                p1Logic.run_player_logic();
                if ( player1List.Count>0 && !aiBehaviorEnabled )
                {
                    aiBehaviorEnabled = true;
                    p1Logic.resourceUpdateEnabled = true;
                    p3Logic.resourceUpdateEnabled = true;
                }
                if (unitUpdateEnabled && aiBehaviorEnabled)
                {
                    p3Logic.run_player_logic();
                }
                // player update
                for ( int pCtr = 0; pCtr < player1List.Count; pCtr++ )
                {
                    // Units flagged unitRemoveReady are dropped, and the index steps back so the
                    // next unit is not skipped. Example: removing slot 2 of 5 sets pCtr to 1, and
                    // the loop's increment then visits slot 2, which now holds the former slot 3.
                    if (!player1List[pCtr].unitRemoveReady && player1List[pCtr] != null )
                    {
                        // unit_update_ready lets a unit skip a frame while staying in the list.
                        if (unitUpdateEnabled && player1List[pCtr].unit_update_ready() )
                        {
                            player1List[pCtr].update_unit();
                        }
                    }
                    else
                    {
                        player1List.RemoveAt(pCtr);
                        pCtr--;
                    }
                }
                for (int p2Ctr = 0; p2Ctr < player2List.Count; p2Ctr++)
                { }
                // Same pruning and update pass as for player 1, applied to player 3's units.
                for (int p3Ctr = 0; p3Ctr < player3List.Count; p3Ctr++)
                {
                    if (!player3List[p3Ctr].unitRemoveReady && player3List[p3Ctr] != null )
                    {
                        if (unitUpdateEnabled && player3List[p3Ctr].unit_update_ready() )
                        {
                            player3List[p3Ctr].update_unit();
                        }
                    }
                    else
                    {
                        player3List.RemoveAt(p3Ctr);
                        p3Ctr--;
                    }
                }

                // Both generals are updated on every COMBAT frame, even while unitUpdateEnabled is
                // false.
                p1General.update_unit();
                p3General.update_unit();

                // Defeat by exhaustion: with CurDeckHand at 0 and no units left, the remaining
                // time is capped at 5. For example, 120 left becomes 5, while 3 left stays 3. The
                // timer coroutine then zeroes player 1's general hp.
                if (!playerDefeated)
                {
                    if (p1Logic.CurDeckHand == 0 && player1List.Count == 0)
                    {
                        playerDefeated = true;
                        if (battleTimer > 5)
                        {
                            battleTimer = 5;
                        }
                    }
                }

                // transition to end screen
                if ( p1General.combatData.hp <= 0 || p3General.combatData.hp <= 0)
                {
                    // If both generals reach 0 in the same frame, the player 3 check runs last, so
                    // the result is a win.
                    CombatResultScreen.CombatResultData combatResult = new CombatResultScreen.CombatResultData();
                    combatUI.SetActive(false);
                    combatStatusUICam.SetActive(false);
                    currentGameState = GameState.COMBAT_END;

                    // On a loss, every unit on both sides is stopped by disabling its component.
                    if (p1General.combatData.hp <= 0 )
                    {
                        p1General.GetComponent<Animation>().Play( "death" ); 
                        combatResult.win = false;
                        for( int ctr = 0; ctr<player3List.Count; ctr++ )
                        {
                             player3List[ctr].enabled = false;
                        }
                        for( int ctr = 0; ctr<player1List.Count; ctr++ )
                        {
                            player1List[ctr].enabled = false;
                        }
                    }
                    if (p3General.combatData.hp <= 0)
                    {
                        p3General.GetComponent<Animation>().Play("death");
                        combatResult.win = true;
                        for (int ctr = 0; ctr < player3List.Count; ctr++)
                        {
                            player3List[ctr].enabled = false;
                        }
                        for (int ctr = 0; ctr < player1List.Count; ctr++)
                        {
                            player1List[ctr].enabled = false;
                        }
                    }

                    // properly clean up everything
                    StopAllCoroutines();
                    // StopAllCoroutines above also ends this script's timer coroutine, and the
                    // result is handed on after a 2 s delay.
                    StartCoroutine(end_battle_delay_trigger(2f, combatResult));
                }


            }
            else if (currentGameState == GameState.COMBAT_END)
            {
                // Runs every frame after the battle ends. Winners play cheer and losers play
                // death, but only units whose Animation actually has that clip.
                if (p3General.combatData.hp <= 0)
                {
                    for (int ctr = 0; ctr < player1List.Count; ctr++)
                    {
                        if (player1List[ctr] != null && player1List[ctr].GetComponent<Animation>() != null && player1List[ctr].GetComponent<Animation>()["cheer"])
                        {
                            player1List[ctr].GetComponent<Animation>().Play("cheer");
                        }
                    }
                    for (int ctr = 0; ctr < player3List.Count; ctr++)
                    {
                        if (player3List[ctr] != null && player3List[ctr].GetComponent<Animation>() != null && player3List[ctr].GetComponent<Animation>()["death"])
                        {
                            player3List[ctr].GetComponent<Animation>().Play("death");
                        }
                    }
                }
                else if (p1General.combatData.hp <= 0)
                {
                    for (int ctr = 0; ctr < player3List.Count; ctr++)
                    {
                        if (player3List[ctr] != null && player3List[ctr].GetComponent<Animation>() != null && player3List[ctr].GetComponent<Animation>()["cheer"])
                        {
                            player3List[ctr].GetComponent<Animation>().Play("cheer");
                        }
                    }
                    for (int ctr = 0; ctr < player1List.Count; ctr++)
                    {
                        if (player1List[ctr] != null && player1List[ctr].GetComponent<Animation>() != null && player1List[ctr].GetComponent<Animation>()["death"])
                        {
                            player1List[ctr].GetComponent<Animation>().Play("death");
                            // Losing player 1 units are enabled again while their death clip
                            // plays.
                            player1List[ctr].enabled = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Subtracts scaled frame time only while the game is unpaused and unit updates are on;
    /// otherwise the outer loop waits one frame at a time. When the timer reaches 0, player 1's
    /// general hp is set to 0, so running out of time counts as a loss.
    /// </summary>
    IEnumerator defeat_battle_trigger()
    {
        while( battleTimer > 0 )
        {
            while (!UserData.gamePaused && unitUpdateEnabled && battleTimer > 0)
            {
                battleTimer -= Time.deltaTime;
                yield return null;
            }
            yield return null;
        }
        p1General.combatData.hp = 0;
    }
    /// <summary>
    /// In normal play this waits, then sets instance and opens the result screen with the result.
    /// In autoTestMode it skips the screen and tears the battle down at once.
    /// </summary>
    IEnumerator end_battle_delay_trigger( float timer, CombatResultScreen.CombatResultData combatResult)
    {
	if( !CombatInitializer.autoTestMode )
	{    
	    // Time.time is scaled, so at battle speed 2 the 2 s delay lasts about 1 s of real time.
	    float timeTracker = Time.time + timer;
	    while (timeTracker > Time.time)
	    {
		yield return null;
	    }

	    instance = this;
	    combatResultUI.combatBaseScript = this;
	    combatResultUI.gameObject.SetActive(true);
	    combatResultUI.receive_combat_result(combatResult);
	}
	else
	{
		// Destroy takes effect at the end of the frame, so clean_up_combat still finds live
		// objects.
		Destroy( transform.parent.gameObject );
	    	clean_up_combat();
	}
    }

    /// <summary>
    /// Destroys every listed unit, both generals, and every BaseWarhead and ParticleObjectIndicator
    /// in the scene. Null list entries are skipped, and any later call does nothing.
    /// </summary>
    public void clean_up_combat()
    {
        if ( !combatCleaned )
        {
            combatCleaned = true;
            for (int ctr = 0; ctr < player1List.Count; ctr++)
            {
                if (player1List[ctr] != null)
                {
                    Destroy(player1List[ctr].gameObject);
                }
            }
            for (int ctr = 0; ctr < player3List.Count; ctr++)
            {
                if (player3List[ctr] != null)
                {
                    Destroy(player3List[ctr].gameObject);
                }
            }
            Destroy(p1General.gameObject);
            Destroy(p3General.gameObject);

            // These types are searched across the whole scene, not just the objects under this
            // battle.
            BaseWarhead[] warheadlist = GameObject.FindObjectsOfType<BaseWarhead>();
            ParticleObjectIndicator[] particleFxList = GameObject.FindObjectsOfType<ParticleObjectIndicator>();
            for( int ctr = 0; ctr<warheadlist.Length; ctr++ )
            {
                Destroy(warheadlist[ctr].gameObject);
            }
            for (int ctr = 0; ctr < particleFxList.Length; ctr++)
            {
                Destroy(particleFxList[ctr].gameObject);
            }
            
        }
    }

    /// <summary>
    /// Pairs a drop object with its chance value.
    /// </summary>
    [Serializable]
    public struct Droppable
    {
        public GameObject dropBox;
        public int dropChance;
    };
}
