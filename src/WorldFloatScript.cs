using UnityEngine;

public class WorldFloatScript : MonoBehaviour
{
	private float offset;

	public float Freq = 1f;
	public float Amount = 0.5f;
	public float SmoothSpeed = 2f;


	void Awake ()
	{
		// A random phase keeps several floating objects from bobbing together.
		offset = Random.Range (0f, Mathf.PI);
	}

	void Update ()
	{
		Vector3 pos = transform.transform.position;
		if (GameStateMachine.Instance.StateName == "FarmSelectState") {
			// Bobs on the farm-select screen only; elsewhere the object eases back to y = 0.
			pos.y = Mathf.Lerp (pos.y, Mathf.Sin (offset + Time.time * Freq) * Amount, (Time.deltaTime * SmoothSpeed));
		} else {
			// Once within 0.01 of zero the height snaps to 0, so the lerp does not creep on
			// forever.
			if (Mathf.Abs (pos.y) > 0.01f) { //basically once we show its effectively 0 we dont have to lerp anymore. more efficient
				pos.y = Mathf.Lerp (pos.y, 0, Time.deltaTime * SmoothSpeed);
			} else {
				pos.y = 0f;
			}
		}

		transform.transform.position = pos;
	}
}
