using UnityEngine;

public class pulsate : MonoBehaviour
{
    Vector3 vec;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Sin ranges from -1 to 1, so the scale swings between 0 and 2 on every axis, with a
        // period of about 2.1 seconds (2π / 3).
        vec = new Vector3((Mathf.Sin(Time.time * 3))+1.0f, (Mathf.Sin(Time.time * 3)) + 1.0f, (Mathf.Sin(Time.time * 3)) + 1.0f);
        transform.localScale = vec;
    }
}
