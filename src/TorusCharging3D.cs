/*
 * Draws the combo progression on a 3D torus by setting floats and colours on its renderer's
 * material. On a tier change it can also play a particle burst in the new colour. The shared lerp
 * and event handling come from TorusCharging.
 */
using UnityEngine;
public class TorusCharging3D : TorusCharging
{
    private Material torusCharging;
    public ParticleSystem particles;

    protected override void Awake()
    {
        base.Awake();
        // Renderer.material returns this renderer's own material instance, so changes affect only
        // this torus.
        torusCharging = GetComponent<MeshRenderer>().material;
    }

    private void playParticles(Color color)
    {
        // Particles are optional; without them only the material colour changes.
        if (particles != null) {
            ParticleSystem.MainModule particlesMain = particles.main;
            particlesMain.startColor = color;
            particles.Play();
        }
    }

    protected override void setProgression(float progression)
    {
        torusCharging.SetFloat("_LoadingProgression", progression);
    }

    protected override void setColor(Color color)
    {
        playParticles(color);
        torusCharging.SetColor("_LoadedColor", color);
    }
}
