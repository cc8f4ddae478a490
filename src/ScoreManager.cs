using UnityEngine;

public class ScoreManager : MonoBehaviour {
    /// <summary>
    /// Static totals shared across the game; GameManager resets them at each session start.
    /// </summary>
    public static int satisfactionLevel = 0;
    public static int dissatisfactionLevel = 0;
	// Use this for initialization
	void Start () {
        satisfactionLevel = 0;
        dissatisfactionLevel = 0;
	}
	
	// Update is called once per frame
	void Update () {

    }
}
