/*
 * A pickup that spins and bobs in place and reports when it is collected. Start picks the owner:
 * an AdditionalBonus on the same object, otherwise a BonusManager, or failing that a
 * BonusManagerLocal. Deactivate reports to whichever one was found.
 */
using UnityEngine;

public class ObtainableBonus : MonoBehaviour
{
    BonusManager bonusManager;
    BonusManagerLocal bonusManagerLocal;
    AdditionalBonus additionalBonus;

    float RotateSpeed = 50;
    float FloatSlow = 10;

    Vector3 StartPosition;

    // Start is called before the first frame update
    void Start()
    {
        StartPosition = transform.position;
        if (!TryGetComponent(out additionalBonus))
        {
            bonusManager = FindObjectOfType<BonusManager>();
            if (bonusManager == null)
                bonusManagerLocal = FindObjectOfType<BonusManagerLocal>();
        }
    }

    void FixedUpdate()
    {
        AnimateObject();
    }

    void AnimateObject()
    {
        // Turns 50 degrees per second about the vertical axis.
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + Vector3.up * Time.deltaTime * RotateSpeed);
        // Bob height is sin(yaw in degrees / 10) times the step time. At 0.02 s steps it stays
        // within 0.02 units of StartPosition.
        transform.position = StartPosition + Vector3.up * Mathf.Sin(transform.rotation.eulerAngles.y / FloatSlow) * Time.deltaTime;
    }

    public void Deactivate()
    {
        if (additionalBonus == null)
        {
            if (bonusManager != null)
            {
                // The index is parsed from the name, e.g. "Bonus7" gives 7.
                bonusManager.DeactivateBonus(int.Parse(name.Replace("Bonus", "")));
            }
            else
            {
                bonusManagerLocal.DeactivateBonus(int.Parse(name.Replace("Bonus", "")));
            }
        }
        else
        {
            additionalBonus.DeleteBonus();
        }
    }
}
