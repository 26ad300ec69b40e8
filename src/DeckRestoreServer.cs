/*
 * Defines a component with a public restore_deck method whose body is empty.
 */
using UnityEngine;

public class DeckRestoreServer : MonoBehaviour {
    public void restore_deck(){
    }
}
