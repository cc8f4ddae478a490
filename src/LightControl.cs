using UnityEngine;

public class LightControl : MonoBehaviour {
    private float nRand = 0.0f;
	
	// Update is called once per frame
	void Update () {
        // A new random intensity from 4 to 5 each frame gives a flicker.
        nRand = UnityEngine.Random.RandomRange(4f, 5f);
        
         Light light = transform.GetComponent<Light>();
         light.intensity = nRand;

    }
}
