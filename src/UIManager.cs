/*
 * Builds the overlay layers and swaps full-screen panels behind a fade. Awake instantiates four
 * overlay prefabs under one parent. It then shows the configuration panel by fading the transition
 * layer in, replacing the panel while the screen is covered, and fading back out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public GameObject pauseParent;
    public GameObject pauseMenu;

    public GameObject fullscreenUIParent;
    GameObject currentFSUI;
    public GameObject configPanel;
    public GameObject highScorePanel;

    public GameObject congratulationPanel;


    public GameObject overlayUIParent;
    public CanvasGroup gameOverlay;
    public CanvasGroup tooltipOverlay;

    public CanvasGroup garbageSwapingOverlay;
    public CanvasGroup generalOverlay;
    List<CanvasGroup> allOverlays = new List<CanvasGroup>();
    public CanvasGroup fadeTransistion;

    void Awake()
    {
        // Instantiation order sets sibling order, so later overlays draw over earlier ones.
        allOverlays.Add(Instantiate(gameOverlay, overlayUIParent.transform));
        allOverlays.Add(Instantiate(tooltipOverlay, overlayUIParent.transform));
        allOverlays.Add(Instantiate(garbageSwapingOverlay, overlayUIParent.transform));
        allOverlays.Add(Instantiate(generalOverlay, overlayUIParent.transform));
        setFSUIWithFade(configPanel);
    }

    private void setFSUI(GameObject fsUI)
    {
        // Destroy takes effect at the end of the frame, so the old and new panels exist together
        // for that frame, hidden under the opaque fade.
        if (currentFSUI != null) Destroy(currentFSUI);

        if (fsUI != null)
        {
            currentFSUI = Instantiate(fsUI, fullscreenUIParent.transform);
        }
        else
            currentFSUI = null;

    }

    void setFSUIWithFade(GameObject fsUI)
    {
        StartCoroutine(fadeIn(0.4f, () =>
        {
            setFSUI(fsUI);
            StartCoroutine(fadeOut(0.4f));
        }));
    }

    /// <summary>
    /// The duration is in seconds: alpha moves by deltaTime/duration per frame, so 0.4 takes about
    /// 0.4 s.
    /// </summary>
    IEnumerator fadeOut(float duration)
    {
        fadeTransistion.alpha = 1;
        while (fadeTransistion.alpha > 0f)
        {
            fadeTransistion.alpha -= Time.deltaTime * (1 / duration);
            yield return null;
        }
        fadeTransistion.alpha = 0f;
        fadeTransistion.gameObject.SetActive(false);
    }

    IEnumerator fadeIn(float duration, Action callback)
    {
        fadeTransistion.alpha = 0f;
        fadeTransistion.gameObject.SetActive(true);
        while (fadeTransistion.alpha < 1f)
        {
            // Scaled Time.deltaTime drives the fade. At 60 fps and 0.4 s, each frame adds about
            // 0.042, reaching 1 in about 24 frames; at a time scale of 0 the fade never finishes.
            fadeTransistion.alpha += Time.deltaTime * (1 / duration);
            yield return null;
        }
        // Alpha is pinned to exactly 1 before the callback swaps the panel.
        fadeTransistion.alpha = 1;
        callback();
    }
}
