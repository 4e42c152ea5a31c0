using UnityEngine;

public class SplitScreenAListener : MonoBehaviour
{
    Transform Camera1;
    Transform Camera2;
    // Start is called before the first frame update
    void Start()
    {
        // Needs two enabled cameras at Start; the listener sits at their midpoint.
        Camera1 = Camera.allCameras[0].transform;
        Camera2 = Camera.allCameras[1].transform;
    }
    private void FixedUpdate()
    {
        transform.position = ((Camera1.position + Camera2.position) /2);
    }
}
