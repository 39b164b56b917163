using UnityEngine;
using System.Collections;
using System.IO;
using System.Linq;

/// <summary>
/// Uploads saved game-statistic files and deletes each one once it has been posted.
/// </summary>
public class GameStatsManager : AutoCleanupSingleton<GameStatsManager> {

    private Coroutine coroutineSendPost;

    void Start()
    {
        sendGameStatisticFiles();
    }

    public void sendGameStatisticFiles(System.Action callback = null, int timeout = 0)
    {
        // When an upload is already running, the code falls through to the log and callback
        // straight away; it does not wait for that upload to finish.
        if (coroutineSendPost == null)
        {
            // The same files as the routine lists, so the routine always has one to post.
            if (Directory.EnumerateFiles(PathHelper.GetPath(""), PersistanceData.PREFIX_GAMESTAT + "*.json").Any())
            {
                coroutineSendPost = StartCoroutine(sendGameStatisticFilesRoutine(callback, timeout));
                return;
            }
        }

        Debug.Log("Il n'y a pas eu de parties");
        callback?.Invoke();
    }

    IEnumerator sendGameStatisticFilesRoutine(System.Action callback = null, int timeout = 0) 
    {
        string[] files = Directory.GetFiles(PathHelper.GetPath(""), PersistanceData.PREFIX_GAMESTAT + "*.json");
        // Files are posted one at a time; each post is awaited before the next starts.
        for (int i = 0; i < files.Length; i++)
        {
            // An unreadable file is still posted, as an empty JSON object.
            JSONObject data = new JSONObject();
            try
            {
                data = new JSONObject(File.ReadAllText(files[i]));
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
            // post game data
            yield return StartCoroutine(
                HttpHelper.PostData(
                    NetworkFileSingleton.Instance.LinkPostGameStatistic,
                    data,
                    response =>
                    {
                        //file had been sent, delete it
                        File.Delete(files[i]);
                    },
                    error =>
                    {
                        // Stopping here ends the batch, so the remaining files are skipped; the
                        // next call may upload again, and the callback still runs.
                        if (coroutineSendPost != null)
                        {
                            StopCoroutine(coroutineSendPost);
                            coroutineSendPost = null;
                        }
                        callback?.Invoke();
                    }, timeout
                )
            );
        }

        coroutineSendPost = null;
        callback?.Invoke();
    }
}
