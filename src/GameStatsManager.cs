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
            // This check uses a substring match on the whole path, while the routine lists files
            // with the prefix followed by "*.json".
            if (Directory.EnumerateFiles(PathHelper.GetPath("")).Any(f => f.Contains(PersistanceData.PREFIX_GAMESTAT)))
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
                    callBack =>
                    {
                        //file had been sent, delete it
                        File.Delete(files[i]);
                    },
                    error =>
                    {
                        // Stopping here ends the batch, so the remaining files and the final
                        // callback are skipped.
                        if (coroutineSendPost != null)
                        {
                            StopCoroutine(coroutineSendPost);
                        }
                    }, timeout
                )
            );
        }

        coroutineSendPost = null;
        callback?.Invoke();
    }
}
