/*
 * First tutorial step. The conveyors stop, hands are cleared, three random wastes from the pick
 * list are spawned and the bins are shown. Each destroyed waste lowers the count, and when it
 * reaches zero the mode finishes and ModeTutoSansFleche follows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ModeTuto : Mode
{
    int launchWasteCount = 3;
    public override void play()
    {
        if (wasteOnMode <= 0)
        {
            modeFinished();
        }

    }

    public override void stopAndNext()
    {
        stop();
        ModeManager.Instance.setMode(new ModeTutoSansFleche());
    }
    public override void init()
    {
        Debug.Log("Mode Tuto");
        //setting conveyor to 0
        setSpeedRadialConveyor(0);
        setSpeedLinearConveyor(0);

        wasteOnMode = launchWasteCount;

        List<Waste> list = new List<Waste>();
        for (int i = 0; i < launchWasteCount; i++)
        {
            list.Add(SpawnerManager.Instance.getRandomWasteInPickList());
        }

        if (list.Count < launchWasteCount)
        {
            wasteOnMode = list.Count;
        }

        RaycastManager.Instance.clearHands();
        SpawnerManager.Instance.spawnListWaste(3.1f, list, true, false);
        GarbageGameManager.Instance.DisplayGarbages(true);   

        ModeUIManager.Instance.showScreen(this);

        base.init();
    }

    public override string ToString()
    {
        return "Tutoriel";
    }
}
