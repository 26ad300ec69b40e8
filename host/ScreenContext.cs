// What the overworld's screen switch (host/Screens.cs) hands each screen builder (CardScreens, FactoryScreens,
// OnlineScreens, the scouting and battle builders): a builder fills its template root (kept inactive;
// UIScreenSwapper clones it on each visit).
using UnityEngine;

namespace ArmorBlitz.Host
{
    // What a screen builder gets from the overworld scene.
    public class ScreenContext
    {
        public GameObject screen;                     // the screen's template root (or the overworld for the overworld's own parts)
        public GameObject canvas;                     // the scene's canvas (popups, windows above the screens)
        public GameObject overworld;                  // the overworld screen root
        public GameObject services;                   // dictionaries and managers (UnitDictionary, ItemDictionary, ...)
        public SceneObjectSwapperAccScript swapper;   // the switch methods (back buttons: swapper.switch_to_ov_screen)
    }
}
