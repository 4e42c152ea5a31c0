/*
 * Spins an Image to a random angle on start, then fades its alpha each physics step and destroys
 * the object once fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChocolateVignette : MonoBehaviour
{
    private Image Img;
    // Start is called before the first frame update
    void Start()
    {
        transform.localRotation = Quaternion.Euler(Vector3.forward * Random.Range(0f, 360f));
        Img = GetComponent<Image>();
    }
    float Fade = 1;
    void FixedUpdate()
    {
        Img.color = new Color(1,1,1, Fade);
        // Fade starts at 1, so roughly 100 fixed steps pass before destruction.
        Fade -= 0.01f;
        if (Fade <= 0)
        {
            Destroy(gameObject);
        }
    }
}
