/*
 * Declares a MonoBehaviour component with no fields or methods.
 */
using UnityEngine;
using TMPro;

public class TextLanguageDisplay : MonoBehaviour {
}
