using UnityEngine;

/// <summary>
/// Follows the waiter at a fixed offset, but only after Setup has run.
/// </summary>
public class CameraMotion : MonoBehaviour
{
    public GameObject Player; //Public variable to store a reference to the player game object


    private Vector3 offset;   //Private variable to store the offset distance between the player and camera
    int x;
    bool setup;

    public float smoothSpeed = 0.125f;
    public void Setup() {
        // Relies on the spawned waiter's instance name; if the name differs, Player stays null and
        // Update throws.
        Player = GameObject.Find("waiter(Clone)");
        Debug.Log("Camera:" + transform.position);
        offset = new Vector3(20f, 25.5f, 10f);
        setup = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Update runs before the waiter exists, so it does nothing until Setup.
        if (!setup) {
            return;
        }
       
        Vector3 desiredPosition = Player.transform.position + offset;
        // The factor is smoothSpeed * deltaTime, about 0.002 at 60 fps, so the camera closes a
        // small share of the gap each frame.
        Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition, smoothSpeed * Time.deltaTime);
        transform.position = smoothedPosition;
    }
}
