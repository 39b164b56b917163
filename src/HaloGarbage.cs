/*
 * Pulses a coloured halo: the object is shrunk to zero scale with alpha 0, then restored to the
 * scale captured in init, faded in over 0.3 s and out over 0.3 s, and hidden again. init must run
 * first, since it fetches the renderer and records the scale, and OnWasteSucess restarts the pulse
 * from transparent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HaloGarbage : MonoBehaviour
{
    private Renderer _renderer;
    private Color _colorHalo;

    private float _timeIn;
    private float _timeOut;

    private Vector3 _scale; // La scale actuellement

    public void init(Color color)
    {
        _colorHalo = color;
        _scale = transform.localScale;
        _timeIn = 0.3f;
        _timeOut = 0.3f;

        _renderer = GetComponent<Renderer>();
        _renderer.material.color = _colorHalo;
        _renderer.material.SetColor("_Color", _colorHalo);
        setTransparent();

        StartCoroutine(fadeIn(_timeIn, _timeOut));
    }

    void setTransparent()
    {
        _colorHalo.a = 0;
        _renderer.material.color = _colorHalo;
        _renderer.material.SetColor("_Color", _colorHalo);
        // Zero scale hides the halo fully between pulses; fadeIn restores the saved scale.
        transform.localScale = new Vector3(0, 0, 0);
    }

    public void OnWasteSucess()
    {

        setTransparent();
        StopAllCoroutines();

        StartCoroutine(fadeIn(_timeIn, _timeOut));
    }

    IEnumerator fadeIn(float timeIn, float timeOut)
    {
        
        transform.localScale = _scale;
        float elapsedTime = 0f;
        // Effet d'apparition
        while (elapsedTime < timeIn)
        {
            _colorHalo.a = Mathf.Lerp(0, 1, (elapsedTime / timeIn));

            _renderer.material.color = _colorHalo;
            elapsedTime += Time.deltaTime;

            yield return null;
        }
        // fadeOut is started only after fadeIn ends, so StopAllCoroutines in OnWasteSucess cancels
        // either phase.
        StartCoroutine(fadeOut(timeOut));
    }

    IEnumerator fadeOut(float time)
    {
        
        float elapsedTime = 0f;
        while (elapsedTime < time)
        {
            _colorHalo.a = Mathf.Lerp(1, 0, (elapsedTime / time));
            _renderer.material.color = _colorHalo;

            elapsedTime += Time.deltaTime;
            yield return null;
        }
        setTransparent();
        StopAllCoroutines();
    }    

}
