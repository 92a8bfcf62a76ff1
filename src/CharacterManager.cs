using UnityEngine;
using System;

[Serializable]
public class CharacterManager : SubComponent {
	public Character defaultCharacterToLoad;
	static public Character characterToLoadPrefab = null;
	static public CharacterVariation characterVariationToLoad;
	public Transform characterSpawnTransform;

	public Character characterInstance;

	static public bool IsDebugLoadingCharacter = false;

	/// <summary>
	/// The variation is applied only to a prefab handed over from character select, never to the
	/// default fallback.
	/// </summary>
	public override void Setup ()
	{
		// Store if we need to setupVariations
		bool variationSet = true;

		// Check if there is anything loaded in from the character select screen
		if(characterToLoadPrefab == null) {
			// Writing the static here also makes this default the prefab that later reads of
			// characterToLoadPrefab will see.
			characterToLoadPrefab = defaultCharacterToLoad;
			variationSet = false;
		}

		// Spawned at the spawn transform's pose, then parented to it so it follows that transform.
		GameObject character = (GameObject)UnityEngine.Object.Instantiate(characterToLoadPrefab.gameObject, characterSpawnTransform.position, characterSpawnTransform.rotation);

		characterInstance = character.GetComponent<Character>();
		characterInstance.transform.parent = characterSpawnTransform;

		// Setup variations based on the saved variations from the user
		if(variationSet && characterVariationToLoad != null) {
			// Store the variation values, and use it to setup the character hair values
			characterInstance.hairVariation = characterVariationToLoad.hairVariation;
			characterInstance.animationVariation = characterVariationToLoad.animationVariation;
			characterInstance.voiceVariation = characterVariationToLoad.voiceVariation;
		}
	}

	/// <summary>
	/// Loads the character from Resources.
	/// </summary>
	/// <param name="id">Identifier.</param>
	private void ResourcesLoadCharacter(string id) {
		// The path is built from SharedGameState's current model.
		UnityEngine.GameObject character = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Characters/" + SharedGameState.Instance.currentModel, typeof(GameObject)));

		// Assign character as child of camera, not sure if needed
		character.transform.parent = Camera.main.transform;
		
		// Add the character controller
		Character ch = character.AddComponent<Character>();
		characterInstance = ch;

		// Make sure to assign character root properly
		ch.characterGameObject = character;

		// Runs last because SetupHair receives characterInstance, which must already have its root
		// object assigned.
		ch.characterHairs.SetupHair(characterInstance);
	}
}
