/*
 * Routes a card press to one sibling component chosen by the stored buttonType of 0, 1 or 2; other
 * values do nothing.
 */
using UnityEngine;

public class SmallCardButtonBehavior : MonoBehaviour
{
    int buttonType;

    public void initialize_button_behavior(int input)
    {
        buttonType = input;
    }

    public void button_press_action()
    {
        if(buttonType == 0)
        {
            GetComponent<SmallCardAction>().run_button_actions();
        }else if (buttonType == 1)
        {
            GetComponent<RecycleCard>().select_card();
        }
        else if (buttonType == 2)
        {
            GetComponent<ScoutingCardAction>().run_button_action();
        }
    }
}
