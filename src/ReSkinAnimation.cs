using UnityEngine;

public class ReSkinAnimation : MonoBehaviour {

	public string newSprite;

	// Runs after the animation happens to change the sprites of the children
	void LateUpdate () {
		// Runs every frame after the Animator, so this sprite overrides any sprite the animation
		// sets. An unmatched name changes nothing.
		if (newSprite != null) {
			ReSkinSprite(newSprite);
		}
	}

	// Run to change sprites
	public void ReSkinSprite(string newSprite) {
		// loops through sprite list to find right instance
		for (int i = 0; i < TownSceneManager.I.characters.Length; i++){
			if( TownSceneManager.I.characters[i].name == newSprite) {
				// changed all children sprites
				foreach(SpriteRenderer o in transform.GetComponentsInChildren<SpriteRenderer> ()){
					o.sprite = TownSceneManager.I.characters[i];
				}
				return;
			}
		}
	}
	// sets the value to new Sprite
	public void changeSprite(string Sprite){
		newSprite = Sprite;
	}
}
