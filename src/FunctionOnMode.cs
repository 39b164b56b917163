/*
 * Invokes UnityEvents configured in the inspector when a Mode starts or finishes. An entry fires
 * on start if invokeOnStart is set and on finish otherwise. It fires only for a mode whose
 * ToString equals invokeOnMode.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using System;


public class FunctionOnMode : MonoBehaviour
{
    /// <summary>
    /// One entry per event. invokeOnMode is compared with exact, case-sensitive string equality.
    /// </summary>
    [Serializable]
    public class FunctionSettings
    {
        public bool invokeOnStart;
        public string invokeOnMode;
        public UnityEvent toInvoke;
    }

    [SerializeField] private List<FunctionSettings> functionSettings;

    private void Start()
    {
        Mode.onModeStarted += onModeStarted;
        Mode.onModeIsFinish += onModeFinished;
    }

    private void OnDestroy()
    {
        Mode.onModeStarted -= onModeStarted;
        Mode.onModeIsFinish -= onModeFinished;
    }

    private void onModeStarted(Mode mode) {
        for (int i = 0; i < functionSettings.Count; i++) {
            if (functionSettings[i].invokeOnStart && mode.ToString().Equals(functionSettings[i].invokeOnMode)) {
                functionSettings[i].toInvoke.Invoke();
            }
        }
    }

    private void onModeFinished(Mode mode) {
        for (int i = 0; i < functionSettings.Count; i++) {
            if (!functionSettings[i].invokeOnStart && mode.ToString().Equals(functionSettings[i].invokeOnMode)) {
                functionSettings[i].toInvoke.Invoke();
            }
        }
    }
}
