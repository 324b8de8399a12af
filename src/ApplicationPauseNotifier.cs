/*
 * Forwards Unity's OnApplicationPause callback to any subscribers of OnApplicationPauseStatus,
 * passing true when pausing and false when resuming.
 */
using System;
using UnityEngine;

public class ApplicationPauseNotifier : MonoBehaviour
{  
    public event Action<bool> OnApplicationPauseStatus;
    void OnApplicationPause(bool pauseStatus)
    {
        if (OnApplicationPauseStatus != null)
        {
            OnApplicationPauseStatus(pauseStatus);
        }
    }
}
