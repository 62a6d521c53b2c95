using UnityEngine;
using IxsaTia;
using LanriMex;
using Zenmevel.AIW2.External;

public class ObjectRotator : MonoBehaviour {
    public float xSpeed = 0;
    public float ySpeed = 0;
    public float zSpeed = 0;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
    void Update()
    {
        // Speeds are degrees per second on each axis. smoothDeltaTime evens out single-frame
        // spikes.
        transform.Rotate(new Vector3(xSpeed, ySpeed, zSpeed) * Time.smoothDeltaTime);
    }
}
