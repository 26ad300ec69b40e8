using System.Collections;
using UnityEngine;
using UnityEngine.UI;

//A speech bubble of the secretary (SecretaryDialogueSystem.add_message): removes itself after displayDuration seconds.
public class SecretaryTextMessage : MonoBehaviour
{
    [HideInInspector]
    public SecretaryDialogueSystem dialogueSystem;

    public float displayDuration = 4f;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(displayDuration);
        dialogueSystem.remove_message(GetComponent<Text>());
    }
}
