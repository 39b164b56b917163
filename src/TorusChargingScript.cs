/*
 * Draws the combo progression on a torus material, like TorusCharging but as a standalone
 * component. It subscribes to StrikeData events in Start. A strike change starts a half-second
 * lerp of "_LoadingProgression" from actualProgression toward the new target, and a checkpoint
 * change recolours the material and plays the particles. The particles object must carry a
 * ParticleSystem.
 */
using UnityEngine;
public class TorusChargingScript : MonoBehaviour
{
    private Material torusCharging;
    private float lerpDuration = 0.5f;
    private float time;
    private float progressionToReach;
    private float actualProgression;
    private bool isCharging;
    public GameObject particles;

    // Start is called before the first frame update
    void Start()
    {
        torusCharging = GetComponent<MeshRenderer>().material;
        StrikeData.onStrikeChange += handleStrikeChange;
        StrikeData.onCheckPointStrikeChange += handleCheckPointStrikeChange;
    }

    private void OnDestroy() {
        StrikeData.onStrikeChange -= handleStrikeChange;
        StrikeData.onCheckPointStrikeChange -= handleCheckPointStrikeChange;
    }

    private void handleCheckPointStrikeChange(StrikeData strikeData){
        playParticles(strikeData.CurrentDifficultyColor);
        torusCharging.SetColor("_LoadedColor", strikeData.CurrentDifficultyColor);
        // The next lerp starts from an empty torus in the new tier.
        actualProgression = 0;
    }

    private void playParticles(Color color)
    {
        ParticleSystem.MainModule particlesMain = particles.GetComponent<ParticleSystem>().main;
        particlesMain.startColor = color;
        particles.GetComponent<ParticleSystem>().Play();
    }

    private void handleStrikeChange(StrikeData strikeData)
    {
        isCharging = true;
        // A new target restarts the lerp from actualProgression, the last finished target, not
        // from the value currently drawn.
        progressionToReach = strikeData.ToProgression;
        time = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (isCharging) {
            if (time < lerpDuration)
            {
                // time / lerpDuration runs from 0 to 1 over 0.5 s, about 30 frames at 60 fps.
                torusCharging.SetFloat("_LoadingProgression", Mathf.Lerp(actualProgression, progressionToReach, time / lerpDuration));
                time += Time.deltaTime;
            }
            else
            {
                // This branch only stores the target; the last value drawn is from the final frame
                // before time reached lerpDuration.
                actualProgression = progressionToReach;
                isCharging = false;
            }   
        }
    }
}
