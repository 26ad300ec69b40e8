/*
 * Fills one row of a drop list. It shows either a name with a rarity sprite and a color chosen by
 * type, or a plain text line with the rarity image hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DropDisplayRow : MonoBehaviour
{
    public TextMeshProUGUI tankName; 
    public Image rarityDisplay;

    public Sprite[] rarityOptions;
    
    public void initialize_entry(string name, int rarity, int type)
    {
        tankName.text = name;
        // rarity indexes rarityOptions directly, so it must lie within that array.
        rarityDisplay.sprite = rarityOptions[rarity];

        // Types 0 to 4 each pick a color. Any other value, such as -1, gets a faded gray.
        if (type == 0)
            tankName.color = new Color(0, 100f, 200f);
        else if (type == 1)
            tankName.color = Color.green;
        else if (type == 2)
            tankName.color = new Color(220f, 155f, 0f);
        else if (type == 3)
            tankName.color = new Color(255f, 0, 0);
        else if (type == 4)
            tankName.color = new Color(221f, 0, 60f);
        else
            tankName.color = new Color(100f, 100f, 100f, .3f);
    }

    public void initialize_entry(string name)
    {
        tankName.text = name;
        rarityDisplay.gameObject.SetActive(false);
    }
}
