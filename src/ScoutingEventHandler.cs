using UnityEngine;

//Rolls what happens to a scouting tank, one event per minute of scouting (ScoutingUnitHandler.new_event).
//An event depends only on the tank type, the roll and the seed it is given: ScoutingUnitHandler draws both from
//generators seeded with the deployment time, so replaying the minutes since deployment gives the same journal.
public class ScoutingEventHandler : MonoBehaviour
{
    //Kinds of events, numbered as GameData.ScoutingEventType (the journal's colours and suffixes)
    public static class ScoutingEventTypes
    {
        public const int Oil = (int)GameData.ScoutingEventType.OIL;
        public const int Metal = (int)GameData.ScoutingEventType.METAL;
        public const int Currency = (int)GameData.ScoutingEventType.CURRENCY;
        public const int Cores = (int)GameData.ScoutingEventType.CORE;
        public const int Item = (int)GameData.ScoutingEventType.ITEM;
        public const int Damage = (int)GameData.ScoutingEventType.HURT; //amount: durability lost
        public const int Injured = (int)GameData.ScoutingEventType.PERMAHURT; //the tank can go no further
        public const int Percentage = (int)GameData.ScoutingEventType.DEADLY; //amount: percent of the total durability lost
        public const int Misc = 8; //talk only: the journal adds nothing to its text
    }

    public struct ScoutingEvent
    {
        public int eventType;
        public int amount;
        public string text;
    }

    //Rolls are drawn in [0, MAXROLL)
    public int MAXROLL = 100;

    //Chance (in rolls out of MAXROLL) of each kind of event per minute, by UnitData.TankTypes;
    //columns: oil, metal, currency, cores, item, damage, percentage. The remaining rolls are quiet minutes.
    static readonly int[][] eventChances = new int[][] {
        new int[] { 9,  8, 8, 1, 4, 10, 2 }, //LIGHT_TANK: goes further, finds more, gets hit more
        new int[] { 10, 10, 8, 1, 2, 8, 1 }, //MEDIUM_TANK
        new int[] { 8, 12, 6, 1, 2, 5, 1 },  //HEAVY_TANK: hauls metal, shrugs off hits
        new int[] { 8, 10, 10, 1, 2, 8, 1 }, //TANK_DESTROYER
        new int[] { 12, 8, 8, 1, 3, 9, 1 }   //ARTILLERY
    };

    static readonly int[] eventKinds = {
        ScoutingEventTypes.Oil, ScoutingEventTypes.Metal, ScoutingEventTypes.Currency, ScoutingEventTypes.Cores,
        ScoutingEventTypes.Item, ScoutingEventTypes.Damage, ScoutingEventTypes.Percentage
    };

    //Lowest and highest amount of each kind (same column order)
    static readonly int[] minAmount = { 5, 5, 10, 1, 1, 5, 10 };
    static readonly int[] maxAmount = { 25, 25, 60, 1, 1, 30, 30 };

    static readonly string[][] eventTexts = new string[][] {
        new string[] { "Found an abandoned fuel depot.", "Siphoned the tank of a wrecked truck.", "Came across a leaking oil well." },
        new string[] { "Salvaged plates from a burnt-out tank.", "Picked through a scrapyard.", "Stripped a collapsed bridge for steel." },
        new string[] { "Found a stash of supplies to sell.", "Traded with some travelling merchants.", "Recovered a lost payroll crate." },
        new string[] { "Dug a power core out of a destroyed mech!", "Found a core in an old research bunker!" },
        new string[] { "Found some equipment in the ruins.", "Picked up a crate dropped by a supply plane." },
        new string[] { "Ran into an enemy patrol!", "Drove over a landmine!", "Took sniper fire from a ridge!" },
        new string[] { "Ambushed by enemy artillery!", "Caught in a minefield!" }
    };

    public ScoutingEvent generate_event(int tankType, int roll, int seed)
    {
        System.Random eventRand = new System.Random(seed);
        int[] chances = eventChances[tankType];

        int threshold = 0;
        for (int kind = 0; kind < chances.Length; kind++)
        {
            threshold += chances[kind];
            if (roll < threshold)
            {
                return new ScoutingEvent()
                {
                    eventType = eventKinds[kind],
                    amount = eventRand.Next(minAmount[kind], maxAmount[kind] + 1),
                    text = eventTexts[kind][eventRand.Next(0, eventTexts[kind].Length)]
                };
            }
        }

        //Nothing happened this minute: the journal does not show an empty text
        return new ScoutingEvent() { eventType = ScoutingEventTypes.Misc, amount = 0, text = string.Empty };
    }

    public ScoutingEvent create_death_event()
    {
        return new ScoutingEvent()
        {
            eventType = ScoutingEventTypes.Injured,
            amount = 0,
            text = "I'm too badly damaged to go on. Please send someone to bring me back!"
        };
    }

    public ScoutingEvent create_return_event()
    {
        return new ScoutingEvent()
        {
            eventType = ScoutingEventTypes.Misc,
            amount = 0,
            text = "I'm back at base! Come and see what I found."
        };
    }
}
