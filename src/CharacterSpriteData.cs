/*
 * Holds four sprite slots for one character, with an enum naming those same four image kinds.
 */
using UnityEngine;
 
public class CharacterSpriteData : MonoBehaviour
{
    public Sprite armyImage;
    public Sprite smallImage;
    public Sprite medImage;
    public Sprite largeImage;
    public enum ImageType
            {
    ARMY, SMALL, MEDIUM, LARGE
}
}
