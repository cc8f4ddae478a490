using UnityEngine;

using UnityEngine.UI;

public class UIManager : MonoBehaviour {

    public Text text;
    public Text finalScore;
	
	// Update is called once per frame
	void Update () {
        // Refreshed every frame from the static score.
        text.text = "" + ScoreManager.satisfactionLevel;
    }
}
