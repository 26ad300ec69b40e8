// The joints between the overworld's screen switch (host/Screens.cs) and each screen's content, one file per group:
// a screen builder fills its template root (kept inactive; UIScreenSwapper clones it on each visit).
using UnityEngine;

namespace ArmorBlitz.Host
{
    // What a screen builder gets from the overworld scene.
    public class ScreenContext
    {
        public GameObject screen;                     // the screen's template root (or the overworld for the overworld hooks)
        public GameObject canvas;                     // the scene's canvas (popups, windows above the screens)
        public GameObject overworld;                  // the overworld screen root
        public GameObject services;                   // dictionaries and managers (UnitDictionary, ItemDictionary, ...)
        public SceneObjectSwapperAccScript swapper;   // the switch methods (back buttons: swapper.switch_to_ov_screen)
    }

    public static partial class Scenes
    {
        // screens (issue 6: army, collection, upgrade, recycle; 7: factory, shop; 8: combat; 9: scouting;
        // 10: friends, research)
        static partial void BuildArmyScreen(ScreenContext ctx);
        static partial void BuildCollectionScreen(ScreenContext ctx);
        static partial void BuildUpgradeScreen(ScreenContext ctx);
        static partial void BuildRecycleScreen(ScreenContext ctx);
        static partial void BuildFactoryScreen(ScreenContext ctx);
        static partial void BuildShopScreen(ScreenContext ctx);
        static partial void BuildCombatScreen(ScreenContext ctx);
        static partial void BuildScoutingScreen(ScreenContext ctx);
        static partial void BuildFriendScreen(ScreenContext ctx);
        static partial void BuildResearchScreen(ScreenContext ctx);

        // the overworld's own parts (7: booster packs, resource wells; 8: map tiles and battle prep;
        // 10: mailbox, leaderboard, calendar, events, achievements, announcements)
        static partial void BuildOverworldShop(ScreenContext ctx);
        static partial void BuildOverworldMap(ScreenContext ctx);
        static partial void BuildOverworldOnline(ScreenContext ctx);
    }
}
