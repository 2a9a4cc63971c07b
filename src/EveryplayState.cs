using UnityEngine;



/// <summary>
/// Every handler here is empty.
/// </summary>
public class EveryplayState : MonoBehaviour 
{
	void OnReadyForRecording(bool ready)
	{}
	
	// Use this for initialization
	void Start()
	{}
	
	// Update is called once per frame
	void Update()
	{}
}
