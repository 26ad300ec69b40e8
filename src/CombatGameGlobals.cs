//Global combat values. UnitType is compared with CharacterBaseBehavior.playerOwner (player 1 = ally, player 3 = enemy).
public class CombatGameGlobals
{
    public enum UnitType
    {
        ALLY = 1,
        ENEMY = 3
    }
}
