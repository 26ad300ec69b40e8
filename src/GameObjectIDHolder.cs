/*
 * Builds a string ID from a type character followed by the number's digits in reverse order,
 * zero-padded in front to four digits.
 */
using UnityEngine;

public class GameObjectIDHolder : MonoBehaviour {
    public string gameObjectID;

    private int get_num_of_digits(int num) {
        int numOfDigits = 0;
        while (num != 0) {
            num = num / 10;
            numOfDigits++;
        }

        return numOfDigits;
    }

    public void set_game_object_ID(char objectType, int idRef) {
        string objID = objectType.ToString();

        int idDigits = get_num_of_digits(idRef);
        // For example, 'U' with 123 gets one pad zero and then 3, 2, 1, giving U0321; an idRef of
        // 0 gives U0000.
        for (int i = idDigits; i < 4; i++) {
            objID = objID + "0";
        }

        //Next transcribe the idRef so that the last 4 would be in reverse pos
        for (; idRef != 0; idRef /= 10) {
            objID = objID + (idRef % 10);
        }
        gameObjectID = objID;
    }
}
