/*
 * Unity MonoBehaviour component whose Start and Update bodies are empty.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {

	void Start () {
	}

	void Update () {
    
	}
}
