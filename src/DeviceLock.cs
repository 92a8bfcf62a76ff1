/*
 * Deactivates its GameObject on Awake unless the assigned device lock filter reports Passed.
 */
using UnityEngine;
using UnityEngine.iOS;

public class DeviceLock : MonoBehaviour
{
    public DeviceLockFilter LockFilter;
    void Awake()
    {
        if (!LockFilter.Passed)
        {
            gameObject.SetActive(false);
        }
    }
}
