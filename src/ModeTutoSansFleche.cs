/*
 * Second tutorial step. Like ModeTuto, it stops the conveyors and spawns three random wastes, but
 * it passes 0 instead of 3.1 as the first spawn argument and false for both flags. It also neither
 * clears hands nor shows the bins again. Once every waste is destroyed the mode finishes and
 * ModeArcade starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ModeTutoSansFleche : Mode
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
        ModeManager.Instance.setMode(new ModeArcade());
    }

    public override void init()
    {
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

        SpawnerManager.Instance.spawnListWaste(0, list, false, false);
        ModeUIManager.Instance.showScreen(this);

        base.init();
    }
    public override string ToString()
    {
        return "Initiation";
    }
}
