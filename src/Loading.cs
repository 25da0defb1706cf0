/*
 * Waits delay seconds, then loads the "title" scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
	public float delay = 0.1f;

	void Start()
	{
		
	}
	
	void Update()
	{
		if (delay <= 0)
			SceneManager.LoadScene("title");
		delay -= Time.deltaTime;
	}
}
