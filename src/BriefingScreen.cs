using UnityEngine;

//The briefing screen shown before a PvP battle (PvPTileData.briefingScreen).
public class BriefingScreen : MonoBehaviour
{
}
