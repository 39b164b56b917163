/*
 * Plays sound effects and scene music. One-shot clips play on audioSource in answer to static
 * Garbage and Waste events: a right or wrong bin entry, and a waste being spawned, destroyed,
 * selected or released. On each scene load, the ambiance and background sources start or stop
 * depending on the scene name. Start subscribes the handlers and OnDestroy removes them, so the
 * static events stop calling into this object once it is gone.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoundManager : MonoBehaviour
{
    public AudioClip perdu;
    public AudioClip victoire;
    public AudioClip spawnDechet, removeDechet, selectDechet, releasedDechet;
    public AudioSource audioSource;

    public AudioSource backgroundSource;
    public AudioSource ambianceSource;

    // Start is called before the first frame update
    void Start()
    {
        Garbage.onGoodWasteEnter += playYouWin;
        Garbage.onWrongWasteEnter += playYouLoose;
        Waste.onWasteSpawnEvent += playSpawnDechet;
        Waste.onWasteDestroyEvent += playRemoveDechet;
        Waste.onSelectDechetEvent += playSelectDechet;
        Waste.onReleasedDechetEvent += playReleasedDechet;

        //Ecouteur sur un changement de scene pour definir la musique d'ambiance
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += loadAmbianceSong;
    }

    void OnDestroy()
    {
        Garbage.onGoodWasteEnter -= playYouWin;
        Garbage.onWrongWasteEnter -= playYouLoose;
        Waste.onWasteSpawnEvent -= playSpawnDechet;
        Waste.onWasteDestroyEvent -= playRemoveDechet;
        Waste.onSelectDechetEvent -= playSelectDechet;
        Waste.onReleasedDechetEvent -= playReleasedDechet;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= loadAmbianceSong;
    }

    /// <summary>
    /// Music plays in every scene except the two main scenes and the download manager scene, where
    /// both sources are stopped.
    /// </summary>
    private void loadAmbianceSong(Scene scene, LoadSceneMode loadScene)
    {
        if (scene.name != SceneManager.SCENE_MAIN_TABLE && scene.name != SceneManager.SCENE_MAIN_VR)
        {
            if (scene.name != SceneManager.SCENE_DOWNLOAD_MANAGER)
            {
                ambianceSource.Play();
                backgroundSource.Play();
            }
            else
            {
                ambianceSource.Stop();
                backgroundSource.Stop();
            }
        }
        else
        {
            ambianceSource.Stop();
            backgroundSource.Stop();
        }
    }

    /// <summary>
    /// The parameters are unused but must match the event signature.
    /// </summary>
    private void playYouLoose(Garbage garbage, Waste waste)
    {
        audioSource.PlayOneShot(perdu);
    }
    private void playYouWin(Garbage garbage, Waste waste)
    {
        audioSource.PlayOneShot(victoire);
    }

    private void playSpawnDechet(Waste waste)
    {
        audioSource.PlayOneShot(spawnDechet);
    }

    private void playRemoveDechet(Waste waste)
    {
        audioSource.PlayOneShot(removeDechet);
    }

    private void playSelectDechet()
    {
        audioSource.PlayOneShot(selectDechet);
    }

    private void playReleasedDechet()
    {
        // The release clip is skipped while any clip is still playing on audioSource, so it does
        // not overlap, for example, the select sound.
        if (audioSource.isPlaying)
        {
            return;
        }
        audioSource.PlayOneShot(releasedDechet);
    }
}
