using UnityEngine;

// The salon chair the character sits on: the character spawn point. It carries the character along the
// station strip with the main camera, so the character stays in view at every station, and leans the
// character toward where the chair moves. Character.LateTick calls LateTick after the animation pass and
// before the root position is cached; the chair hands itself to the character when the salon starts.
public class Chair : MonoBehaviour
{
	public float leanPerSpeed = 0.2f;

	private Transform _camera;
	private Character _character;
	private float _cameraOffsetX;

	void Start()
	{
		Game game = Game.Instance;
		_camera = game.cameraManager.mainCamera.transform;
		_cameraOffsetX = transform.position.x - _camera.position.x;
		_character = game.characterManager.characterInstance;
		_character.chair = this;
	}

	public void LateTick()
	{
		Vector3 position = transform.position;
		float x = _camera.position.x + _cameraOffsetX;
		if (Time.deltaTime > 0f)
		{
			_character.characterAnimation.Lean((x - position.x) / Time.deltaTime * leanPerSpeed);
		}
		position.x = x;
		transform.position = position;
	}
}
