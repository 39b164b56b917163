/*
 * From Start, forwards every Unity log message to LogFileSingleton. Once a minute while the
 * application is playing, it posts the collected logs to the hardware-error endpoint if any are
 * stored. postLogsToServ can also be called directly; its callback runs after the post succeeds,
 * fails, or throws while starting.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

public class LogsManager : AutoCleanupSingleton<LogsManager>
{
    bool processFinished;
    Action onPostDone;

    private void Start()
    {
        Application.logMessageReceived += LogFileSingleton.Instance.saveLogMessage;
        postLogsRepeat();
    }


    private async void postLogsRepeat()
    {
        if (!Application.isPlaying) return;

        // The repeating post passes no callback and a timeout of 50 to HttpHelper.PostData.
        if (LogFileSingleton.Instance.LogsData.Count > 0) postLogsToServ(null, 50);

        // Waits 60 seconds before the next round; the loop ends once Application.isPlaying is
        // false.
        await Task.Delay(60000);
        postLogsRepeat();
    }

    public void postLogsToServ(Action finishedCallBack = null, int timeout = 0)
    {
        try
        {
            StartCoroutine(HttpHelper.PostData(NetworkFileSingleton.Instance.LinkPostHardwareError, LogFileSingleton.Instance.getJsonError(), (string response) =>
            {
                // Stored logs are deleted after a successful post only in non-debug builds; debug
                // builds keep them.
                if (!Debug.isDebugBuild)
                {
                    LogFileSingleton.Instance.deleteFile();
                }

                finishedCallBack?.Invoke();
            },
            (string error) =>
            {
                finishedCallBack?.Invoke();
            }, timeout));
        }
        catch
        {
            finishedCallBack?.Invoke();
        }
    }
}
