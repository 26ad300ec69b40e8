using UnityEngine;
using UnityEngine.UI;
using TMPro;

    //Simple script to display a resource count and icon on the necessary screens.
    public class ResourceTypeDisplay : MonoBehaviour
    {
        public Sprite[] resourceIcons;

        public TextMeshProUGUI resourceDisplay;
        public Image iconDisplay;

        public void display_resource(UserData.ResourceType resType, int resourceCtr)
        {
            // resourceIcons must follow the ResourceType enum order, with one icon per value.
            iconDisplay.sprite = resourceIcons[(int)resType];
            resourceDisplay.text = resourceCtr.ToString();
        }
    }
