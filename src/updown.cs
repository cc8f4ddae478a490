/*
 * Bobs the object around world height 0 on a sine wave of Height amplitude.
 */
using UnityEngine;
public class updown : MonoBehaviour {
    public float Speed;
    public float Height;
    public bool Impatient = false;

    private void Start() {
        Speed = 3f;
        Height = 0.5f;
    }

    void FixedUpdate() {
        Vector3 temp_pos = transform.position;
        float sin = Mathf.Sin(Time.time * Speed);
        transform.position = new Vector3(temp_pos.x, (sin) * Height, temp_pos.z);
        // Once Impatient is set, the bob switches to faster, higher values: 10 and 1.5.
        if (Impatient) {
            Speed = 10f;
            Height = 1.5f;
        }
    }
}
