/*
 * Plays a pooled destruction effect wherever a waste object raises its destroy event. Start builds
 * five inactive copies of the prefab before subscribing. Each event takes the next copy in
 * round-robin order, moves it, tints it with the waste's first category colour and switches it off
 * after the prefab's duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleDestroyWaste : MonoBehaviour
{
    public GameObject particlesDestruction;
    private int taillePool = 5;
    GameObject[] poolParticlesDestruction;
    ParticleSystem particleSystemDestruction;
    int actualIndex = 0;
    float particleDestructionDuration;
    void Start()
    {
        poolParticlesDestruction = new GameObject[taillePool];
        particleSystemDestruction = particlesDestruction.GetComponent<ParticleSystem>();
        particleDestructionDuration = particleSystemDestruction.main.duration;
        initPool();
        Waste.onWasteDestroyParticlesEvent += showparticle;
    }

    void OnDestroy()
    {
        Waste.onWasteDestroyParticlesEvent -= showparticle;
    }

    void showparticle(Waste waste)
    {
        // The slot is actualIndex modulo 5, so the sixth event reuses slot 0. If that copy is
        // still showing, its earlier coroutine switches it off when that coroutine's own wait
        // ends.
        StartCoroutine(callParticleDestroy(actualIndex % taillePool, waste.transform.position, waste.WasteGameData.WasteCategories[0].getColor()));
        actualIndex++;
    }

    public void initPool()
    {
        Transform parentPool = transform;
        for (int i = 0; i < taillePool; i++)
        {
            poolParticlesDestruction[i] = Instantiate(particlesDestruction, parentPool);
            poolParticlesDestruction[i].SetActive(false);
        }
    }

    IEnumerator callParticleDestroy(int index, Vector3 position, Color color)
    {
        poolParticlesDestruction[index].transform.position = position;
        poolParticlesDestruction[index].SetActive(true);
        // MainModule is a handle onto this copy's particle system, so setting startColor on the
        // local variable changes the system itself.
        ParticleSystem.MainModule main = poolParticlesDestruction[index].GetComponent<ParticleSystem>().main;
        main.startColor = (color);
        yield return new WaitForSeconds(particleDestructionDuration);
        poolParticlesDestruction[index].SetActive(false);
        StopCoroutine(callParticleDestroy(index, position, color));
    }

}
