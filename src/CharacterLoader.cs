/*
 * Loads the current model prefab from Resources, parents it to the main camera, and attaches a
 * Character that then sets up its hair.
 */
using UnityEngine;

public class CharacterLoader : MonoBehaviour {
    void Start() {
        GameObject character = (GameObject)Instantiate(Resources.Load("Characters/" + SharedGameState.Instance.currentModel, typeof(GameObject)));
        character.transform.parent = Camera.main.transform;
        Character c = this.gameObject.AddComponent<Character>();
        c.characterGameObject = character;
        c.characterHairs.SetupHair(c);
    }
}
