using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
//Attacher ce script à l'objet sur lequel on souhaite voir les FPS
public class DisplayFPS : MonoBehaviour
{

    //Le Last frame observé
    public int FramesPerSec {get; protected set;}
    //Intervalle entre deux mesures (en secondes)
    public float frequency = 0.5f;

    // Utilisez les fonctions d'un canva unity pour gérer le positionnement
    public Text displaytxt;


    
    void Start(){
         StartCoroutine(FPS());
    }

    /// <summary>
    /// Endless loop that samples the frame count and real time across each interval. It stops only
    /// when the coroutine or its object is stopped.
    /// </summary>
    private IEnumerator FPS()
    {
    	for(;;){
    		int lastFrameCount = Time.frameCount;
    		float lastTime= Time.realtimeSinceStartup;
    		// Real time is used for the elapsed span, so the rate stays correct when
    		// Time.timeScale changes. Example: 30 frames in 0.5 s gives 60 FPS.
    		yield return new WaitForSecondsRealtime(frequency);
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            // On stocke la valeur à la dernière frame
		    FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
            displaytxt.text = FramesPerSec.ToString();
    	}
    }
}
